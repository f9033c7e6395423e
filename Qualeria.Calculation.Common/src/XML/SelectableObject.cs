/*
 * Provides XML-serializable named, numbered entries and an observable list that keeps them unique
 * by Number. SelectableObject supplies change notification and an expanded flag that is saved,
 * while the selected flag is not saved. XmlNameElement adds Name and Number and compares entries
 * by Number only. XmlNameElementList wraps an ObservableCollection, rejects duplicate numbers on
 * every add path, can insert in numeric order, and moves entries with Swap. Dispose drops the
 * collection, and the list methods cannot be used after that.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Linq;
using Qualeria.Utilities;

namespace Qualeria.Calculation.Common.XML
{
    /// <summary>
    /// Base class for all information which can be saved for reload between project loads. Properties of the object only represent the saved information,
    /// using the XmlSerializer. Derived classes ought to contain no actual information besides what is neccesary for access to the values.
    /// </summary>
    [Serializable]
    public abstract class SelectableObject : INotifyPropertyChanged
    {
        #region Fields 

        private bool _isExpanded;
        private bool _isSelected;

        #endregion // Fields
        #region Properties

        /// <summary>
        /// Saved as the Expanded attribute. IsSelected below is left out of the XML, so it resets
        /// after a reload.
        /// </summary>
        [XmlAttribute("Expanded")]
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set { _isExpanded = value; OnPropertyChanged("IsExpanded"); }
        }

        [XmlIgnore]
        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; OnPropertyChanged("IsSelected"); }
        }
        #endregion

        #region Event Definitions

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // The handler is copied to a local first, so a listener removed between the null check
            // and the call does not lead to a call on null.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion
    }

    /// <summary>
    /// Abstract base class for read-from-xml classes which have both a name and an id. Provides representation, equality comparer with other names, and the
    /// <see cref="SelectableObject"/> functionality as base class.
    /// </summary>
    [Serializable]
    public abstract class XmlNameElement : SelectableObject
    {
        #region Fields

        private string _name;
        private string _number;

        #endregion // Fields

        #region Properties

        [XmlAttribute("Name")]
        public string Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged("Name"); }
        }

        [XmlAttribute("Number")]
        public string Number
        {
            get { return _number; }
            // NumberTrimmed is derived from Number, so a change to Number announces both.
            set { _number = value; OnPropertyChanged("Number"); OnPropertyChanged("NumberTrimmed"); }
        }

        [XmlIgnore]
        public string NumberTrimmed
        {
            // A null or empty number is returned as it is, without calling StringUtils.TrimZeros.
            get { return string.IsNullOrEmpty(this.Number) 
                    ? this.Number
                    : StringUtils.TrimZeros(this.Number); }
        }

        #endregion // Properties

        public XmlNameElement() { }
        public XmlNameElement(string name, string id) : this()
        {
            this.Name = name;
            this.Number = id;
        }

        /// <summary>
        /// Compares Number only, using string equality, so "012" and "12" differ. A null argument
        /// throws. Swap uses this overload, so two distinct entries that share a number count as
        /// equal there.
        /// </summary>
        public bool Equals(XmlNameElement val)
        {
            return this.Number == val.Number;
        }

        public override string ToString()
        {
            // The number is right-aligned in six characters: Number "12" and Name "X" give "    12
            // X".
            return string.Format("{0,6} {1}", this.Number, this.Name);
        }
    }

    /// <summary>
    /// A collection of <see cref="XmlNameElement"/> type objets. The collection comprises all values in a given XML source, as made available within a 
    /// calculation report.
    /// </summary>
    [Serializable]
    public class XmlNameElementList<T> : INotifyPropertyChanged, IDisposable where T : XmlNameElement
    {
        #region Fields

        private ObservableCollection<T> _items;
        private bool disposedValue;

        #endregion // Fields

        #region Properties

        /// <summary>
        /// None of this list's methods set it.
        /// </summary>
        [XmlIgnore]
        public T CurrentItem { get; set; }

        [XmlIgnore]
        public ObservableCollection<T> Items
        {
            get { return _items; }
            set { _items = value; OnPropertyChanged("Items"); }
        }

        #endregion // Properties

        #region Constructors

        public XmlNameElementList()
        {
            this.Items = new ObservableCollection<T>();
        }

        #endregion

        #region Public Methods        

        /// <summary>
        /// Returns the name of the first match, or the number itself when nothing matches.
        /// </summary>
        public string GetNameFromNumber(string number)
        {
            var name = number;

            foreach (var item in this.Items)
            {
                if (item.Number == number)
                {
                    name = item.Name;
                    break;
                }
            }

            return name;
        }

        /// <summary>
        /// A duplicate number returns false and leaves the list unchanged. An index outside 0 to
        /// Count throws from the collection.
        /// </summary>
        public virtual bool Insert(int index, T item)
        {
            foreach (var val in this.Items)
            {
                if (val.Number == item.Number)
                {
                    return false;
                }
            }

            this.Items.Insert(index, item);
            return true;
        }

        /// <summary>
        /// Inserts this item in order when the item is added or removed from the group
        /// </summary>
        public bool InsertInNumberedOrder(T item, bool extendedSorting = false)
        {
            // InsertPoint counts the existing entries whose numeric Number is not above the new
            // one, so it is the sorted position only when the list is already in numeric order.
            // Entries with non-numeric numbers are left out of the count, and a new entry with a
            // non-numeric number is appended.
            int InsertPoint = 0;

            int valInt = 0;
            bool parseSuccess = int.TryParse(item.Number, out valInt);

            foreach (var val in this.Items)
            {
                if (val.Number == item.Number)
                {
                    return false;
                }

                int xmlInt = 0;

                if (parseSuccess == true && int.TryParse(val.Number, out xmlInt) == true)
                {
                    // Extended sorting multiplies a number below 100 by ten when the other number
                    // exceeds 100. Against 150, 12 compares as 120 and 20 compares as 200. A value
                    // of exactly 100 is never scaled.
                    int xml = extendedSorting == true && valInt > 100 && xmlInt < 100 && xmlInt != -1 
                        ? xmlInt * 10 
                        : xmlInt;
                    int val_ = extendedSorting == true && valInt < 100 && xmlInt > 100 && valInt != -1 
                        ? valInt * 10 
                        : valInt;

                    if (val_ >= xml)
                    {
                        InsertPoint++;
                    }
                }
            }

            // InsertPoint can never exceed Count, because it counts at most every existing entry.
            // Only a failed parse therefore reaches Add.
            if (parseSuccess == true && InsertPoint <= this.Items.Count)
            {
                this.Items.Insert(InsertPoint, item);
            }
            else
            {
                this.Items.Add(item);
            }

            return true;
        }

        public virtual bool Add(T item)
        {
            foreach (var val in this.Items)
            {
                if (val.Number == item.Number)
                {
                    return false;
                }
            }

            this.Items.Add(item);
            return true;
        }

        public virtual bool Contains(T item)
        {
            foreach (var val in this.Items)
            {
                if (val.Number == item.Number)
                {
                    return true;
                }
            }

            return false;
        }

        public virtual bool Remove(T item)
        {
            // Unlike Contains above, this check uses the collection's default equality rather than
            // Number.
            if (this.Items.Contains(item))
            {
                // Derived lists get this hook while the item is still in Items.
                this.OnBeforeDelete(item);
                this.Items.Remove(item);

                return true;
            }

            return false;
        }

        protected virtual void OnBeforeDelete(T item)
        {
        }

        public virtual bool Swap(T bp1, T bp2, bool insertBefore)
        {
            if (bp1 == null)
                return false;
            if (bp2 == null)
                return false;
            if (bp1.Equals(bp2))
                return false;

            // Moves bp1 next to bp2 rather than exchanging the two. bp1 is removed first, so bp2's
            // index is read after the shift. insertBefore places bp1 just before bp2, otherwise
            // just after it. Example: [A,B,C] with Swap(A,C,true) gives [B,A,C], and
            // Swap(C,A,true) gives [C,A,B].
            if (this.Items.Contains(bp1) && this.Items.Contains(bp2))
            {
                this.Items.Remove(bp1);
                int point = this.Items.IndexOf(bp2);

                if (insertBefore == false && point == this.Items.Count - 1)
                {
                    this.Items.Add(bp1);
                }
                else
                {
                    if (insertBefore == true)
                    {
                        this.Items.Insert(point, bp1);
                    }
                    else
                    {
                        this.Items.Insert(point + 1, bp1);
                    }
                }

                return true;
            }

            return false;
        }

        #endregion // Public Methods

        #region Event Definitions
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion // Event Definitions
        #region Dispose Methods
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                // After disposal Items is null, so later calls that walk Items throw. The
                // disposing flag is not consulted.
                this.Items = null;
                disposedValue = true;
            }
        }
        public void Dispose()
        {
            Dispose(disposing: true);
        }

        #endregion
    } // End XmlNameElementList
}
