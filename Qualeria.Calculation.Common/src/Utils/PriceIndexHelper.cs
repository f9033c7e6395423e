/*
 * Keeps a process-wide, static cache of price index values, ordered newest month first, which
 * callers read through PriceIndices. Setup stores the two base URLs and a timeout, and Initialize
 * then fills the cache from one of two repositories: StatBank when CountryCode is "da", otherwise
 * SSB for the given source and index name, but only if an internet connection is reported. If that
 * leaves the cache empty, or the download throws, values come from an embedded text resource, with
 * a single built-in entry as a last resort. CurrentSource and CurrentName record what the cache
 * holds, so repeated requests for the same source skip the download.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Qualeria.Integration.Registers.Ssb;
using Qualeria.Integration.Registers.StatBank;
using Qualeria.Utilities;

namespace Qualeria.Calculation.Common.Utils
{
    public class PriceIndexHelper
    {
        #region Public Properties

        [SuppressMessage("Performance", "CA1822:Mark members as static", Justification = "<Pending>")]
        public static IList<IndexItem> PriceIndices
        {
            get { return _priceIndices; }
            set { _priceIndices = value; }
        }

        private static IList<IndexItem> _priceIndices;

        public static IndexSource CurrentSource { get; set; }

        public static string CurrentName { get; set; }

        public static int? SsbTimeout { get; set; }

        public static string SsbUrl { get; set; }

        public static string StatbankUrl { get; set; }

        public static string CountryCode { get; set; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Starting with an empty list keeps the Count checks in Initialize from running on null.
        /// SsbTimeout is still unset here, so it always becomes 5000 until Setup replaces it.
        /// </summary>
        static PriceIndexHelper()
        {
            PriceIndices = new List<IndexItem>();
            if (SsbTimeout is null)
                SsbTimeout = 5000;
        }

        public static void Setup(string ssBDatasetBaseUrl, string statBankDataBaseUrl, int timeout)
        {
            SsbUrl = ssBDatasetBaseUrl;
            StatbankUrl = statBankDataBaseUrl;
            SsbTimeout = timeout;
        }

        public static void Initialize(IndexSource? source, string indexName)
        {
            // A reload happens when the cache is empty, or when a non-null source has an Id
            // different from the current one. For example, if the cache holds Id 26944, a second
            // call with Id 26944 does nothing, and so does a call with a null source.
            if (PriceIndices.Count == 0 || source is object && CurrentSource?.Id != source?.Id)
            {
                try
                {
                    if (NetHelper.IsConnectedToInternet(false))
                    {
                        // StatBank data is not tied to an SSB source, so the source and indexName
                        // arguments are ignored and the current markers are cleared.
                        if (CountryCode == "da")
                        {
                            CurrentSource = null;
                            CurrentName = null;
                            var rep = new Qualeria.Integration.Registers.StatBank.PriceIndexRepository(StatbankUrl);
                            var dataToSave = rep.GetData(SsbTimeout ?? 5000);
                            if (dataToSave is object)
                            {
                                // Sorting by year and then month, both descending, puts the latest
                                // month at index 0.
                                PriceIndices = dataToSave.Indices.Select(i => new IndexItem(i.MonthAndYear, i.Index)).OrderByDescending(i => i.Year).ThenByDescending(i => i.Month).ToList();
                            }
                        }
                        else
                        {
                            var rep = new Qualeria.Integration.Registers.Ssb.PriceIndexRepository(SsbUrl);
                            var dataToSave = rep.GetData(source!, SsbTimeout ?? 5000);
                            if (dataToSave is object)
                            {
                                if (dataToSave.TryGetValue(indexName, out var data))
                                {
                                    SetCurrentIndices(data!, source!, true);
                                }
                                else
                                {
                                    // An unknown index name empties the cache, so the file
                                    // fallback below takes over.
                                    PriceIndices = new List<IndexItem>();
                                    CurrentSource = null;
                                    CurrentName = null;
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // The error is logged and swallowed, and the empty-cache check below still
                    // supplies values.
                    FileUtils.LogError(e, "Qualeria");
                }

                // This also covers the offline case, where nothing was fetched.
                if (PriceIndices.Count == 0)
                {
                    GetPriceIndicesFromFile();
                }
            }
        }

        public static void SetCurrentIndices(PriceIndexData index, IndexSource source, bool sendMessage = true)
        {
            // The rebuild is skipped only when the cache is non-empty and both the source Id and
            // the index name already match.
            if (!(PriceIndices?.Count > 0 && source is object && CurrentSource?.Id == source?.Id && index is object && index.Name == CurrentName))
            {
                // A null index leaves PriceIndices null rather than empty.
                PriceIndices = index is null ? null : index.Indices.Select(i => new IndexItem(i.MonthAndYear, i.Index)).OrderByDescending(i => i.Year).ThenByDescending(i => i.Month).ToList();
                CurrentSource = source;
                CurrentName = index?.Name;
            }
        }

        private static void GetPriceIndicesFromFile()
        {
            // Each resource line is expected as "yearMmonth;value". For example, "2015M08;100.5"
            // parses to year 2015, month 8 and index 100.5. Lines that do not parse are skipped,
            // and parsed items are appended to whatever the list already holds.
            using (Stream? stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Qualeria.Calculation.Common.Resources.indices.txt"))
            {
                if (stream is null)
                {
                    // With no resource, the single entry (month 8, year 2000, value 100.0) keeps
                    // the cache non-empty.
                    PriceIndices.Add(new IndexItem(8, 2000, 100.0));
                    PriceIndices = PriceIndices.Reverse().ToList();
                }
                else
                {
                    using var sr = new StreamReader(stream);
                    string? line;
                    while ((line = sr.ReadLine()) is object)
                    {
                        if (!String.IsNullOrWhiteSpace(line))
                        {
                            var indexRow = line.Split(';');
                            if (indexRow.Length >= 2)
                            {
                                var period = indexRow[0].Split('M');
                                // The invariant culture makes '.' the decimal separator whatever
                                // the machine locale is.
                                if (period.Length >= 2 && Int32.TryParse(period[0], out var year) && Int32.TryParse(period[1], out var month) && Double.TryParse(indexRow[1], NumberStyles.Any, CultureInfo.InvariantCulture, out var index))
                                {
                                    var info = new IndexItem(month, year, index);
                                    PriceIndices.Add(info);
                                }
                            }
                        }
                    }

                    if (PriceIndices.Count == 0)
                    {
                        PriceIndices.Add(new IndexItem(8, 2000, 100.0));
                    }

                    // Reversing the file order means a file listed oldest first ends up newest
                    // first, like the downloaded data.
                    PriceIndices = PriceIndices.Reverse().ToList();
                }
            }
        }

        /// <summary>
        /// Load and Save turn a PriceIndex to and from XML through XmlUtils.
        /// </summary>
        public static PriceIndex Load(XElement data)
        {
            return XmlUtils.DeSerializeXml<PriceIndex>(data);
        }

        public static XElement Save(PriceIndex priceIndex)
        {
            return XmlUtils.SerializeXml(priceIndex);
        }

        public static void InitializeDefault()
        {
            var id = 26944;
            var name = "Byggjekostnadsindeks for bustader i alt (2015=100) - I alt";

            // If the sources are null or none has this Id, source is null, and Initialize then
            // reloads only when the cache is empty.
            IndexSource? source = Qualeria.Integration.Registers.Ssb.PriceIndexRepository.GetSources()?.FirstOrDefault(i => i.Id == id);

            Initialize(source, name);
        }

        public static void Initialize(int id, string name)
        {
            // Unlike the other overload, this check compares only the Id, so a different name for
            // the same source does not trigger a reload.
            if (CurrentSource?.Id != id)
            {
                var source = Qualeria.Integration.Registers.Ssb.PriceIndexRepository.GetSources()?.FirstOrDefault(i => i.Id == id);

                Initialize(source, name);
            }
        }

        #endregion Public Methods
    }
}
