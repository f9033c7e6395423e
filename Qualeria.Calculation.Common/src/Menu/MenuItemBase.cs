/*
 * Provides a generic menu tree node whose TSelf is the concrete subclass, so SubItems, Parent and
 * AddSubItem work with that subclass. Each node has a level type, a number and name from the base
 * class, ordered SubItems, markup values and two tariff flags that exclude each other. Attributes
 * drive XmlSerializer and JSON output. Parent and Level are ignored by XML, and within this class
 * only AddSubItem sets them. GetLevelNumbers reads the tree upward, and GetSubItem reads it
 * downward.
 */
using Qualeria.Calculation.Common.Dtos;
using Qualeria.Calculation.Common.XML;
using Qualeria.Utilities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace Qualeria.Calculation.Common.Menu
{
    [Serializable]
    public class MenuItemBase<TSelf> : XmlNameElement where TSelf : MenuItemBase<TSelf>
    {
        #region Public Methods

        /// <summary>
        /// Compares only Number and Name, so distinct nodes with the same number and name are
        /// equal. For a null or other-type obj, item is null, and the result is true only if this
        /// Number and Name are both null.
        /// </summary>
        public override bool Equals(object obj)
        {
            var item = obj as MenuItemBase<TSelf>;
            if (Number != item?.Number)
                return false;
            return Name == item?.Name;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #endregion Public Methods

        #region Public Properties

        [XmlIgnore]
        public bool HasSubItems => SubItems != null && SubItems.Any();

        [XmlArray("SubMenuItems")]
        [XmlArrayItem("MenuItem")]
        public ObservableCollection<TSelf> SubItems { get; set; }

        [XmlAttribute("Type")]
        public ZenvoriaMenuItemTypes Type { get; set; }

        [XmlIgnore]
        public bool IsTypeAll => Type == ZenvoriaMenuItemTypes.All;

        [XmlAttribute("IsUnassigned")]
        public bool IsUnassigned { get; set; }

        [XmlIgnore]
        public bool HasEdges => _edgeCount > 0;

        [XmlIgnore]
        public int EdgeCount
        {
            get { return _edgeCount; }
            set
            {
                // Raises PropertyChanged only on a real change, while the markup setters below
                // raise it on every set.
                if (_edgeCount != value)
                {
                    _edgeCount = value;
                    OnPropertyChanged(nameof(EdgeCount));
                }
            }
        }

        [XmlIgnore]
        public int Level { get; set; }

        /// <summary>
        /// Ignored by both serializers, so output never follows the child-to-parent link back up.
        /// </summary>
        [XmlIgnore] [JsonIgnore] public TSelf Parent { get; set; }

        [XmlIgnore]
        public int? NumberAsInt
        {
            get
            {
                int value;
                // "0" returns 0 before StripLeadingZeros is applied. Text such as "1.2" or "A1"
                // fails int.TryParse and gives null.
                if (Number == "0") return 0;
                if (int.TryParse(Number.StripLeadingZeros(), out value))
                    return value;
                return null;
            }
        }

        [XmlIgnore] public bool IsNumeric => NumberAsInt != null;

        [XmlIgnore] public bool HasMarkup => _markup.HasValue;

        /// <summary>
        /// IsNullable makes XmlSerializer write a nil element for null instead of leaving the
        /// element out.
        /// </summary>
        [XmlElement(ElementName = "Markup", DataType = "float", IsNullable = true)]
        public float? Markup
        {
            get { return _markup; }
            set
            {
                _markup = value;
                OnPropertyChanged(nameof(Markup));
            }
        }

        [XmlElement(ElementName = "MarkupString", DataType = "string", IsNullable = true)]
        public string MarkupString
        {
            get { return _markupString; }
            set
            {
                _markupString = value;
                OnPropertyChanged(nameof(MarkupString));
            }
        }

        /// <summary>
        /// Left out of XML, and left out of JSON only while it is null.
        /// </summary>
        [XmlIgnore]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public MarkupItemDto MarkupData
        {
            get { return _markupData; }
            set
            {
                _markupData = value;
                OnPropertyChanged(nameof(MarkupData));
            }
        }

        /// <summary>
        /// Setting true clears UseElectroTariff. That setter gets false and so does not clear this
        /// flag back, which ends the chain. Through these setters, at most one of the two flags is
        /// true.
        /// </summary>
        public bool UseVvsTariff
        {
            get { return _useVvsTariff; }
            set
            {
                _useVvsTariff = value;
                if (value)
                    UseElectroTariff = false;
                OnPropertyChanged(nameof(UseVvsTariff));
            }
        }

        public bool UseElectroTariff
        {
            get { return _useElectroTariff; }
            set
            {
                _useElectroTariff = value;
                if (value)
                    UseVvsTariff = false;
                OnPropertyChanged(nameof(UseElectroTariff));
            }
        }

        [XmlElement(ElementName = "MarkupPlumberString", DataType = "string", IsNullable = true)]
        public string MarkupPlumberString
        {
            get { return _markupPlumberString; }
            set
            {
                _markupPlumberString = value;
                OnPropertyChanged(nameof(MarkupPlumberString));
            }
        }

        [XmlElement(ElementName = "MarkupElectroString", DataType = "string", IsNullable = true)]
        public string MarkupElectroString
        {
            get { return _markupElectroString; }
            set
            {
                _markupElectroString = value;
                OnPropertyChanged(nameof(MarkupElectroString));
            }
        }

        #endregion Public Properties

        #region Constructors

        /// <summary>
        /// Every constructor chains to the three-argument one, with Generic and null name and
        /// number as defaults. XmlSerializer needs this parameterless one.
        /// </summary>
        public MenuItemBase() : this(ZenvoriaMenuItemTypes.Generic)
        {
        }

        public MenuItemBase(ZenvoriaMenuItemTypes type) : this(type, null)
        {
        }

        public MenuItemBase(ZenvoriaMenuItemTypes type, string name) : this(type, name, null)
        {
        }

        public MenuItemBase(string name, string number) : this(ZenvoriaMenuItemTypes.Generic, name, number)
        {
        }

        public MenuItemBase(ZenvoriaMenuItemTypes type, string name, string number)
        {
            Type = type;
            Name = name;
            Number = number;
            IsExpanded = true;
            SubItems = new ObservableCollection<TSelf>();
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Clears the list but leaves each removed child's Parent pointing at this node.
        /// </summary>
        public void DeleteAllSubItems()
        {
            SubItems.Clear();
        }

        public void SendZenvoriaSubMenuItemsPropertyChanged()
        {
            OnPropertyChanged(nameof(SubItems));
        }

        /// <summary>
        /// A root gives (own, null, null), and a child of a root gives (parent, own, null).
        /// Anything deeper gives (grandparent, parent, own), so a node four levels down reports
        /// only its three nearest levels.
        /// </summary>
        public void GetLevelNumbers(ref string level1Number, ref string level2Number, ref string level3Number)
        {
            if (Parent == null)
            {
                level1Number = Number;
                level2Number = null;
                level3Number = null;
                return;
            }

            if (Parent.Parent == null)
            {
                level3Number = null;
                level2Number = Number;
                level1Number = Parent.Number;
            }
            else
            {
                level3Number = Number;
                level2Number = Parent.Number;
                level1Number = Parent.Parent.Number;
            }
        }

        /// <summary>
        /// In one pass each child is tested for an exact match and then for a match after
        /// TrimZeros, so an earlier trimmed match wins over a later exact one. Because of the as
        /// cast, the result is null when the child is not a MenuItem.
        /// </summary>
        public MenuItem GetSubItem(string number)
        {
            if (!HasSubItems)
                return null;
            foreach (var item in SubItems)
            {
                if (item.Number == number)
                    return item as MenuItem;
                if (item.Number.TrimZeros() == number.TrimZeros())
                    return item as MenuItem;
            }

            return null;
        }

        /// <summary>
        /// If a child already has exactly the same Number, that child is returned unchanged. If
        /// SubItems is null, null is returned and nothing is added.
        /// </summary>
        public TSelf AddSubItem(TSelf zenvoriaMenuItem)
        {
            var existItem = SubItems?.FirstOrDefault(a => a.Number == zenvoriaMenuItem.Number);
            if (SubItems != null && existItem == null)
            {
                var i = 0;
                int itemNumber;
                // The position counts numeric siblings with a smaller number or marked
                // IsUnassigned, and skips non-numeric siblings. Example: adding "2" to "1", "3",
                // "X" counts only "1", so i is 1 and "2" goes before "3".
                if (int.TryParse(zenvoriaMenuItem.Number, out itemNumber))
                {
                    foreach (var item in SubItems)
                    {
                        int itemNumber2;
                        if (int.TryParse(item.Number, out itemNumber2))
                        {
                            if (itemNumber > itemNumber2 || item.IsUnassigned)
                                i++;
                        }
                    }
                }
                else
                {
                    // Counts siblings, numeric ones included, that sort lower under
                    // culture-sensitive string.Compare. Example: adding "B" to "1", "A", "C" gives
                    // i = 2, so "B" goes before "C".
                    foreach (var item in SubItems)
                    {
                        if (string.Compare(item.Number, zenvoriaMenuItem.Number) < 0)
                            i++;
                    }
                }

                if (i >= 0 && i < SubItems.Count)
                    SubItems.Insert(i, zenvoriaMenuItem);
                else
                    SubItems.Add(zenvoriaMenuItem);
                // A node put straight into SubItems skips this, so it keeps a null Parent and
                // Level 0.
                zenvoriaMenuItem.Parent = this as TSelf;
                zenvoriaMenuItem.Level = Level + 1;
                return zenvoriaMenuItem;
            }

            return existItem;
        }

        /// <summary>
        /// Matching is by exact Number, without GetSubItem's TrimZeros step. When no child matches,
        /// null goes to the overload, which returns false unless SubItems holds a null entry.
        /// </summary>
        public bool DeleteSubItem(string number)
        {
            var item = SubItems.FirstOrDefault(a => a.Number == number);
            return DeleteSubItem(item);
        }

        public bool DeleteSubItem(TSelf zenvoriaMenuItem)
        {
            if (SubItems.Contains(zenvoriaMenuItem))
                return SubItems.Remove(zenvoriaMenuItem);
            return false;
        }

        /// <summary>
        /// Moves item1 next to item2 rather than exchanging them, and item2's index is read after
        /// item1 is removed. Example: [A,B,C,D] with Swap(A,C,false) becomes [B,C,A,D], and with
        /// insertBefore true it becomes [B,A,C,D].
        /// </summary>
        public bool Swap(TSelf item1, TSelf item2, bool insertBefore)
        {
            if (item1 == null)
                return false;
            if (item2 == null)
                return false;
            // Equals compares Number and Name, so a distinct node with the same number and name is
            // refused.
            if (item1.Equals(item2))
                return false;
            if (SubItems.Contains(item1) && SubItems.Contains(item2))
            {
                SubItems.Remove(item1);
                var i = SubItems.IndexOf(item2);
                if (i == SubItems.Count - 1 && !insertBefore)
                    SubItems.Add(item1);
                else if (insertBefore)
                    SubItems.Insert(i, item1);
                else
                    SubItems.Insert(i + 1, item1);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Number "12" with name Walls prints "12. Walls", and "A2" prints "A2 Walls". With no
        /// number, only the name is printed.
        /// </summary>
        public override string ToString()
        {
            if (IsNumeric) return $"{NumberAsInt}. {Name}";
            if (!string.IsNullOrEmpty(Number)) return $"{Number} {Name}";
            return Name;
        }

        #endregion Public Methods

        #region Private Fields

        private int _edgeCount;
        private float? _markup;
        private string _markupString;
        private MarkupItemDto _markupData;
        private bool _useVvsTariff;
        private bool _useElectroTariff;
        private string _markupPlumberString;
        private string _markupElectroString;

        #endregion Private Fields

        #region Public Properties

        /// <summary>
        /// Generated display name for this hbsmenuitem
        /// </summary>
        public string DisplayName
        {
            // Gives the same text as ToString, except that an All-type node shows only its Name
            // whatever its Number.
            get
            {
                if (Type == ZenvoriaMenuItemTypes.All)
                    return Name;
                if (IsNumeric) return $"{NumberAsInt}. {Name}";
                if (!string.IsNullOrEmpty(Number)) return $"{Number} {Name}";
                return Name;
            }
        }

        #endregion Public Properties
    }
}
