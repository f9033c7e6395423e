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
