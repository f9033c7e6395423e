/*
 * Moved out of Class1.cs: loads a shared price index history. PriceIndex fills the static
 * PriceIndices list once per process in its static constructor. It uses the statistics repository
 * when online, then Resources\indices.txt beside the assembly, then a single fixed entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Qualeria.Utilities;
using System.ComponentModel;
using Qualeria.Integration.Registers.Ssb;

namespace Qualeria.Calculation.Common
{
    /// <summary>
    /// Holds a base and a current index with their months and years; every setter raises
    /// PropertyChanged for binding.
    /// </summary>
    [Serializable()]
    public class PriceIndex : INotifyPropertyChanged
    {
        private int _baseMonth;
        public int BaseMonth
        {
            get { return _baseMonth; }
            set { _baseMonth = value; SendPropertyChanged("BaseMonth"); }
        }
        private int _baseYear;
        public int BaseYear
        {
            get { return _baseYear; }
            set { _baseYear = value; SendPropertyChanged("BaseYear"); }
        }
        private double _baseIndex;
        public double BaseIndex
        {
            get { return _baseIndex; }
            set { _baseIndex = value; SendPropertyChanged("BaseIndex"); }
        }
        private int _currentMonth;
        public int CurrentMonth
        {
            get { return _currentMonth; }
            set { _currentMonth = value; SendPropertyChanged("CurrentMonth"); }
        }
        private int _currentYear;
        public int CurrentYear
        {
            get { return _currentYear; }
            set { _currentYear = value; SendPropertyChanged("CurrentYear"); }
        }
        private double _currentIndex;
        public double CurrentIndex
        {
            get { return _currentIndex; }
            set { _currentIndex = value; SendPropertyChanged("CurrentIndex"); }
        }


        /// <summary>
        /// Shared by all PriceIndex instances and filled once by the static constructor, newest
        /// entry first when it comes from the repository.
        /// </summary>
        public static IList<IndexItem> PriceIndices { get; set; }

        static PriceIndex()
        {
            PriceIndices = new List<IndexItem>();

            if (PriceIndices.Count == 0)
            {
                try
                {
                    // The repository is tried only when a connection is reported; any exception
                    // there is logged and the file fallback below takes over.
                    if (NetHelper.IsConnectedToInternet())
                    {
                        var repo = new PriceIndexRepository(Utils.PriceIndexHelper.SsbUrl);
                        var data = repo.GetData(PriceIndexRepository.GetSources()?.FirstOrDefault(i => i.Id == PriceIndexRepository.DefaultIndexId), 5000);
                        // Each value of the default index becomes an IndexItem from its period key
                        // and value, then the list is sorted by year and month descending.
                        if (data != null && data.TryGetValue(PriceIndexRepository.DefaultIndexName, out var index))
                            PriceIndices = new List<IndexItem>(index.Indices.Select(i => new IndexItem(i.MonthAndYear, i.Index)).OrderByDescending(i => i.Year).ThenByDescending(i => i.Month).ToList());
                    }
                }
                catch (Exception ex)
                {
                    FileUtils.LogError(ex);
                }

                // Also reached when the repository returned null, returned no rows or threw.
                if (PriceIndices.Count == 0)
                {
                    GetPriceIndicesFromFile();
                }
            }
        }
        /// <summary>
        /// Reads Resources\indices.txt, first next to the assembly Location and then next to its
        /// CodeBase, appends each entry to PriceIndices and finally reverses the whole list.
        /// </summary>
        private static void GetPriceIndicesFromFile()
        {
            string path = string.Empty;
            try
            {
                path = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetAssembly(typeof(PriceIndex)).Location), "Resources", "indices.txt");
            }
            catch
            {

            }

            if (!System.IO.File.Exists(path))
            {
                // CodeBase is a file URI, so the combined path is turned back into a local path
                // through Uri.LocalPath.
                path = System.Reflection.Assembly.GetAssembly(typeof(PriceIndex)).CodeBase;
                path = System.IO.Path.GetDirectoryName(path);
                path = System.IO.Path.Combine(path, "Resources", "indices.txt");
                path = new Uri(path).LocalPath;
            }

            if (System.IO.File.Exists(path))
            {
                foreach (var indeksLine in System.IO.File.ReadLines(path))
                {
                    // Each line is read as month, 'M', year, ';' and an invariant-culture index,
                    // so "3M2020;110.5" gives month 3, year 2020 and index 110.5; int.Parse or
                    // double.Parse throws on a line that does not fit this shape.
                    var array = indeksLine.Split(new[] { ';' });
                    var dato = array[0].Split(new[] { 'M' });
                    int mnd = int.Parse(dato[0]);
                    int aar = int.Parse(dato[1]);
                    double index = double.Parse(array[1], System.Globalization.CultureInfo.InvariantCulture);

                    IndexItem indexItem = new IndexItem(aar, mnd, index);

                    PriceIndices.Add(indexItem);
                }
            }
            else
            {
                // Without the file the list gets one entry, month 8 of year 2000 with index 100,
                // so it is never left empty.
                PriceIndices.Add(new IndexItem(8, 2000, 100d));
            }
            // Reverses the order in which the lines were read, so the last line of the file comes
            // first.
            PriceIndices = PriceIndices.Reverse().ToList();
        }

        public PriceIndex()
        {
        }
        public static PriceIndex Load(XElement data)
        {
            return XmlUtils.DeSerializeXml<PriceIndex>(data);
        }
        public static XElement Save(PriceIndex priceIndex)
        {
            return XmlUtils.SerializeXml<PriceIndex>(priceIndex);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when a handler is attached.
        /// </summary>
        public void SendPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
    }
}
