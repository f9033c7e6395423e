/*
 * Builds dotted item numbers from typed parts, orders number strings segment by segment, loads a
 * shared price index history and keeps numbered-name lists that notify bound views. NumberDetails
 * holds NumberPart values and renders them either in list order or in the order a NumberFormat
 * gives, padding numeric codes. PriceIndex fills the static PriceIndices list once per process in
 * its static constructor. It uses the statistics repository when online, then
 * Resources\indices.txt beside the assembly, then a single fixed entry. XmlNameElementList keys
 * its ObservableCollection on XmlNameElement.Number and refuses duplicates on every add path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Qualeria.Utilities;
using System.ComponentModel;
using Qualeria.Integration.Registers.Ssb;

namespace Qualeria.Calculation.Common
{
    [Serializable()]
    public class NumberDetails
    {
        public List<NumberPart> Parts { get; set; }

        public NumberDetails()
        {
            Parts = new List<NumberPart>();
        }

        public NumberDetails(IEnumerable<NumberPart> numberParts)
        {
            Parts = new List<NumberPart>(numberParts);
        }

        public XElement Save()
        {
            return XmlUtils.SerializeXml<NumberDetails>(this);
        }

        public static NumberDetails Load(XElement xml)
        {
            return XmlUtils.DeSerializeXml<NumberDetails>(xml);
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            IEnumerable<NumberPart> parts = Parts;
            // Parts are sorted by Index only when every part has a distinct Index; if any two
            // parts share one, they are written in list order instead.
            if (!Parts.Any(p => Parts.Any(i => i != p && i.Index == p.Index)))
            {
                parts = Parts.OrderBy(p => p.Index);
            }
            foreach (var part in parts)
            {
                if (sb.Length > 0)
                {
                    sb.Append(".");
                }
                int value;
                // Numeric codes are zero-padded, Series to three digits and every other type to
                // two, so Series "5" then SubSeries "3" gives "005.03"; non-numeric codes are
                // written as they are.
                if (int.TryParse(part.Code, out value))
                {
                    if (part.Type.Equals(NumberFormatType.Series))
                    {
                        sb.AppendFormat("{0:D3}", value);
                    }
                    else
                    {
                        sb.AppendFormat("{0:D2}", value);
                    }
                }
                else
                {
                    sb.AppendFormat("{0}", part.Code);
                }
            }
            return sb.ToString();
        }

        public string ToString(NumberFormat format)
        {
            StringBuilder sb = new StringBuilder();
            // Each part is ranked by the position of its type in format.Parts; parts whose type
            // the format lacks get 99 and so sort last, and the check below then leaves them out
            // of the result entirely.
            foreach (var part in Parts.OrderBy(p =>
            {
                var postNumberFormatPart = format.Parts.FirstOrDefault(i => i.Type == p.Type);
                return (postNumberFormatPart != null) ? format.Parts.IndexOf(postNumberFormatPart) : 99;
            }))
            {
                if (format.Parts.Any(i => i.Type == part.Type))
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(".");
                    }
                    int value;
                    if (int.TryParse(part.Code, out value))
                    {
                        if (part.Type.Equals(NumberFormatType.Series))
                        {
                            sb.AppendFormat("{0:D3}", value);
                        }
                        else
                        {
                            sb.AppendFormat("{0:D2}", value);
                        }
                    }
                    else
                    {
                        sb.AppendFormat("{0}", part.Code);
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Pads only numeric codes of the ZenvoriaMenuItemType, Series and SubSeries types, to the
        /// MaxLength of the matching format part; e.g. MaxLength 4 and code "12" give "0012". Any
        /// other case, including a type the format lacks, returns Code unchanged.
        /// </summary>
        public static string FormatPostNumberPart(NumberPart part,NumberFormat format)
        {
	        NumberFormatPart formatPart = format.Parts.FirstOrDefault(p => p.Type == part.Type);
	        if (formatPart != null)
	        {
		        if (formatPart.Type==NumberFormatType.ZenvoriaMenuItemType || formatPart.Type == NumberFormatType.Series || formatPart.Type == NumberFormatType.SubSeries)
		        {
			        if (int.TryParse(part.Code,out var value))
			        {
				        // The doubled braces produce a composite format such as "{0:D4}" for
				        // MaxLength 4.
				        var partFormat = $"{{0:D{formatPart.MaxLength}}}";
				        return string.Format(partFormat,value);
			        }
		        }
	        }
	        return part.Code;
        }
    }

    /// <summary>
    /// class that represents part of the complete number
    /// </summary>
    [Serializable()]
    public class NumberPart
    {
        /// <summary>
        /// Scratch target for the int.TryParse in CodeInt; it only holds the last parsed value.
        /// </summary>
        private int _codeString;
        public NumberFormatType Type { get; set; }
        public int Index { get; set; }
        public string Code { get; set; }
        /// <summary>
        /// Null when Code is empty or not an integer, so callers can tell a numeric code from a
        /// text one without parsing it themselves.
        /// </summary>
        public int? CodeInt
        {
	        get
	        {
		        if (string.IsNullOrEmpty(Code))
		        {
			        return null;
		        }
		        if (int.TryParse(Code,out _codeString))
		        {
			        return _codeString;
		        }
		        return null;
	        }
        }

        /// <summary>
        /// Two parts are equal when Type and Code match; Index is ignored, so the same part at
        /// another position compares equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            NumberPart p = obj as NumberPart;
            if (p == null)
            {
                return false;
            }
            return Type.Equals(p.Type) && Code.Equals(p.Code);
        }

        /// <summary>
        /// Hashes the same two fields Equals compares, so equal parts get equal hash codes.
        /// </summary>
        public override int GetHashCode()
        {
	        return Getter.GetCombinedHashCode(Type,Code);
        }
    }

    /// <summary>
    /// Compares dotted number strings after left-padding each segment to three characters with '0';
    /// e.g. "2.10" and "10.1" become "002.010" and "010.001", so "2.10" sorts first although plain
    /// text comparison would put it after "10.1".
    /// </summary>
    public class PostNumberComparer : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            // Nulls sort before any string, and two nulls are equal.
            if (x == null && y == null)
            {
                return 0;
            }
            if (x == null)
            {
                return -1;
            }
            if (y == null)
            {
                return 1;
            }
            var xString = PadNumber(x, '0');
            var yString = PadNumber(y, '0');
            // CompareTo is the culture-sensitive string comparison; segments longer than three
            // characters are not shortened, so they compare by their full text.
            return xString.CompareTo(yString);
        }

        private string PadNumber(string number, char padChar = '0')
        {
            // Empty segments, as in "1..2", pad to "000".
            var parts = number.Split('.');
            string p = null;
            for (int i = 0; i < parts.Length; i++)
            {
                var part = parts[i].PadLeft(3, padChar);
                if (string.IsNullOrEmpty(p))
                {
                    p = $"{part}";
                }
                else
                {
                    p = $"{p}.{part}";
                }
            }
            return p;
        }
    }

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
                        var repo = new PriceIndexRepository();
                        var data = repo.GetData(5000);
                        // Each row becomes an IndexItem from key[1] and values[0], parsed year
                        // first as in IndexItem(string, string), then the list is sorted by year
                        // and month descending.
                        if (data != null)
                            PriceIndices = new List<IndexItem>(data.data.Select(i => new IndexItem(i.key[1], i.values[0])).OrderByDescending(i => i.Year).ThenByDescending(i => i.Month).ToList());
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
                path = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetAssembly(typeof(PriceIndex)).Location), @"Resources\indices.txt");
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
                path = System.IO.Path.Combine(path, @"Resources\indices.txt");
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
    /// <summary>
    /// One index value for a month of a year, or for a whole year when Month is below 1.
    /// </summary>
    [Serializable()]
    public class IndexItem : INotifyPropertyChanged
    {
        private int _month;
        public int Month
        {
            get { return _month; }
            set
            {
                _month = value;
                SendPropertyChanged("Month");
                // IsMonthlyBased is derived from Month, so both notifications are raised.
                SendPropertyChanged("IsMonthlyBased");
            }
        }

        private int _year;
        public int Year
        {
            get { return _year; }
            set { _year = value; SendPropertyChanged("Year"); }
        }
        private double _index;
        public double Index
        {
            get { return _index; }
            set { _index = value; SendPropertyChanged("Index"); }
        }
        public bool IsMonthlyBased { get { return _month > 0; } }
        /// <summary>
        /// Parses a year-first key such as "2020M03" into Year 2020 and Month 3, and reads the
        /// value with invariant culture so "110.5" is 110.5 on any machine locale.
        /// </summary>
        public IndexItem(string datum, string value)
        {
            string[] d = datum.Split(new[] { 'M' });
            Month = int.Parse(d[1]);
            Year = int.Parse(d[0]);
            Index = double.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        public IndexItem(int year, double index)
        {
            // -1 marks a yearly entry, for which IsMonthlyBased returns false.
            Month = -1;
            Year = year;
            Index = index;
        }
        public IndexItem(int month, int year, double index)
        {
            Month = month;
            Year = year;
            Index = index;
        }
        public event PropertyChangedEventHandler PropertyChanged;
        public void SendPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
    }

    /// <summary>
    /// Common expand and select state for views; IsExpanded is written to XML as the "Expanded"
    /// attribute while IsSelected is never serialized.
    /// </summary>
    [Serializable()]
    public abstract class SelectableObject : INotifyPropertyChanged
    {
        private bool _isExpanded;
        [System.Xml.Serialization.XmlAttribute("Expanded")]
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set { _isExpanded = value; OnPropertyChanged("IsExpanded"); }
        }

        private bool _isSelected;
        [System.Xml.Serialization.XmlIgnore]
        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; OnPropertyChanged("IsSelected"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // Copying the handler first keeps a subscriber that detaches on another thread from
            // nulling it between the check and the call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }

    /// <summary>
    /// Basisklasse for objekter med nr og navn,
    /// Brukes blant annet for arbeidsbeskrivelser
    /// </summary>
    [Serializable()]
    public 	abstract class XmlNameElement : SelectableObject
    {
        #region Properties
        private string _name;
        [System.Xml.Serialization.XmlAttribute("Name")]
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }
        private string _number;
        [System.Xml.Serialization.XmlAttribute("Number")]
        public string Number
        {
            get
            {
                return _number;
            }
            set
            {
                _number = value;
                OnPropertyChanged("Number");
                // NumberTrimmed is derived from Number, so listeners are told about both.
                OnPropertyChanged("NumberTrimmed");
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public string NumberTrimmed
        {
            get
            {
                // Null or empty numbers are returned unchanged; otherwise StringUtils.TrimZeros
                // shapes the text.
                if (string.IsNullOrEmpty(Number))
                {
                    return Number;
                }
                return StringUtils.TrimZeros(Number);
            }
        }

        #endregion


        #region Constructors
        public XmlNameElement() { }

        public XmlNameElement(string name, string id)
            : this()
        {
            Name = name;
            Number = id;
        }
        #endregion

        /// <summary>
        /// Compares Number only and throws when val is null; it is an overload, not an override of
        /// Equals(object).
        /// </summary>
        public bool Equals(XmlNameElement val)
        {
            return Number == val.Number;
        }

        public override string ToString()
        {
            // Right-aligns Number in six characters, so number "12" and name "Wall" give "    12
            // Wall".
            return string.Format("{0,6} {1}", Number, Name);
        }
    }


    /// <summary>
    /// Basisklasse som tilbyr:
    /// - Ordnet liste av objekter
    /// - Hendelse for bruk med data-/tablebinding avhenging av denne klassen
    /// </summary>
    [Serializable()]
    public class XmlNameElementList<T> : INotifyPropertyChanged, IDisposable where T : XmlNameElement
    {
        /// <summary>
        /// Starts with an empty collection so the add and lookup methods work before Items is
        /// replaced from outside.
        /// </summary>
        public XmlNameElementList()
        {
            Items = new System.Collections.ObjectModel.ObservableCollection<T>();
        }

        /// <summary>
        /// Returns the number itself when no item has that Number, so callers always get text to
        /// show.
        /// </summary>
        public string GetNameFromNumber(string number)
        {
            string name = number;
            foreach (var element in Items)
            {
                if (element.Number == number)
                {
                    name = element.Name;
                    break;
                }
            }
            return name;
        }


        #region Collection-members
        private System.Collections.ObjectModel.ObservableCollection<T> _items;
        [System.Xml.Serialization.XmlIgnore]
        public T CurrentItem { get; set; }
        [System.Xml.Serialization.XmlIgnore]
        public System.Collections.ObjectModel.ObservableCollection<T> Items
        {
            get { return _items; }
            set
            {
                _items = value;
                OnPropertyChanged("Items");
            }
        }
     
        /// <summary>
        /// Returns false, leaving the list unchanged, when an item with the same Number is already
        /// present, whatever the index.
        /// </summary>
        public virtual bool Insert(int index, T item)
        {
            foreach (T rent in this.Items)
            {
                if (rent.Number == item.Number)
                {
                    return false;
                }
            }
            Items.Insert(index, item);
            return true;
        }

        /// <summary>
        /// Inserts at the count of existing numeric items whose value is at most the new one, which
        /// keeps an ascending numeric list ascending. A duplicate Number returns false, and a
        /// non-numeric number is appended at the end.
        /// </summary>
        public bool InsertInNumberedOrder(T item, bool extendedSorting = false)
        {
            int inOrderIndex = 0;
            int itemNumberValue = 0;
            bool itemNumberIsInt = int.TryParse(item.Number, out itemNumberValue);
            foreach (T rent in Items)
            {
                if (rent.Number == item.Number)
                {
                    return false;
                }
                int rentNumberValue = 0;
                if (itemNumberIsInt && int.TryParse(rent.Number, out rentNumberValue))
                {
                    // With extendedSorting, a value under 100 compared with one over 100 is
                    // multiplied by 10 on that side; e.g. inserting 150 into 12, 20 treats them as
                    // 120 and 200, so 150 lands between them instead of after 20.
                    var rentTotalVal = (extendedSorting && itemNumberValue > 100 && rentNumberValue < 100 && rentNumberValue != -1) ? rentNumberValue * 10 : rentNumberValue;
                    var itemTotalVal = (extendedSorting && itemNumberValue < 100 && rentNumberValue > 100 && itemNumberValue != -1) ? itemNumberValue * 10 : itemNumberValue;
                    if (itemTotalVal >= rentTotalVal)
                    {
                        inOrderIndex++;
                    }
                }
            }
            if (itemNumberIsInt && inOrderIndex <= Items.Count)
            {
                Items.Insert(inOrderIndex, item);
            }
            else
            {
                Items.Add(item);
            }

            return true;
        }

        /// <summary>
        /// Same duplicate rule as Insert: a matching Number returns false and leaves the list
        /// unchanged.
        /// </summary>
        public virtual bool Add(T item)
        {
            foreach (T rent in this.Items)
            {
                if (rent.Number == item.Number)
                {
                    return false;
                }
            }
            Items.Add(item);
            return true;
        }

        /// <summary>
        /// Matches by Number, not by reference, so a different instance with the same Number counts
        /// as contained.
        /// </summary>
        public virtual bool Contains(T item)
        {
            foreach (T rent in this.Items)
            {
                if (rent.Number == item.Number)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Unlike Contains(T), this uses the collection's own equality lookup; when the item is
        /// found, OnBeforeDelete runs while it is still in Items so a derived list can clean up
        /// first.
        /// </summary>
        public virtual bool Remove(T item)
        {
            if (Items.Contains(item))
            {
                OnBeforeDelete(item);
                Items.Remove(item);
                return true;
            }
            return false;
        }

        protected virtual void OnBeforeDelete(T item)
        {

        }

        /// <summary>
        /// Moves bp1 next to bp2, removing bp1 first so bp2's index is taken without it; if bp2 is
        /// then last, bp1 is appended after it whatever insertBefore says. Returns false for null
        /// arguments, equal Numbers or an item not in the list.
        /// </summary>
        public virtual bool Swap(T bp1, T bp2, bool insertBefore)
        {
            if (bp1 == null)
            {
                return false;
            }
            if (bp2 == null)
            {
                return false;
            }
            // Binds to the Number comparison of XmlNameElement, since T is constrained to that
            // type.
            if (bp1.Equals(bp2))
            {
                return false;
            }

            if (Items.Contains(bp1) && Items.Contains(bp2))
            {
                Items.Remove(bp1);
                int index = Items.IndexOf(bp2);
                if (index == Items.Count - 1)
                {
                    Items.Add(bp1);
                }
                else
                {
                    if (insertBefore)
                    {
                        Items.Insert(index, bp1);
                    }
                    else
                    {
                        Items.Insert(index + 1, bp1);
                    }
                }
                return true;
            }
            return false;
        }


        #endregion

        #region Events
        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion
        #endregion


        #region IDisposable Support
        private bool disposedValue = false;

        /// <summary>
        /// Runs only once; setting Items to null also raises PropertyChanged for Items.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                Items = null;
                disposedValue = true;
            }
        }
        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
    }
}
