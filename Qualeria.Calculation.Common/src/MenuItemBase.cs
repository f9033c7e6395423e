/*
 * Represents one node of a typed menu tree: a typed, named and numbered item with a child
 * collection, a Parent back-link, a depth Level, an edge counter and an optional markup. Children
 * are kept ordered by number when added through AddSubItem, which also sets the child's Parent and
 * Level, so other code that walks up the tree relies on items added this way. Two items count as
 * equal when both Number and Name match, and Swap and DisplayName use that identity and the
 * numeric reading of Number.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using System.Linq;
using Qualeria.Utilities;
using Newtonsoft.Json;

namespace Qualeria.Calculation.Common
{
    [Serializable]
    public class MenuItemBase<TSelf> : XmlNameElement where TSelf:MenuItemBase<TSelf>
	{
        #region Equals

        /// <summary>
        /// Compares only Number and Name; a null or non-menu obj is treated as having a null Number
        /// and Name.
        /// </summary>
        public override bool Equals(object obj)
        {
            var menuItem = obj as MenuItemBase<TSelf>;

            if (Number != menuItem?.Number)
            {
                return false;
            }

            return Name == menuItem?.Name;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion

        #region Properties

        [XmlIgnore]
        public bool HasSubItems => SubItems != null && SubItems.Any();

        [XmlArray("SubMenuItems"), XmlArrayItem("MenuItem")]
        public ObservableCollection<TSelf> SubItems { get; set; }

		[XmlAttribute("Type")]
        public ZenvoriaMenuItemTypes Type { get; set; }

		[XmlIgnore]
        public bool IsTypeAll => (Type == ZenvoriaMenuItemTypes.All);
        
		[XmlAttribute("IsUnassigned")]
        public bool IsUnassigned { get; set; }
		
        [XmlIgnore]
        public bool HasEdges => _edgeCount > 0;
		
        /// <summary>
        /// Not serialized; the setter raises a change notification only when the value actually
        /// differs.
        /// </summary>
        private int _edgeCount;
        [XmlIgnore]
        public int EdgeCount
        {
            get { return _edgeCount; }
            set
            {
                if (_edgeCount == value)
                {
                    return;
                }
                _edgeCount = value;
                OnPropertyChanged("EdgeCount");
            }
        }

        [XmlIgnore]
        public int Level { get; set; }

        [XmlIgnore, JsonIgnore]
        public TSelf Parent { get; set; }

        /// <summary>
        /// "0" maps straight to 0; any other value is parsed after StripLeadingZeros, and a failed
        /// parse gives null, which makes IsNumeric false.
        /// </summary>
        [XmlIgnore]
        public int? NumberAsInt =>
            Number == "0" ? 0 : (int.TryParse(Number.StripLeadingZeros(), out var number) ? (int?) number : null);
		#endregion Properties


		#region methods
		public MenuItemBase() : this(ZenvoriaMenuItemTypes.Generic)
		{
		}

	    public MenuItemBase(ZenvoriaMenuItemTypes type) : this(type, null, null)
	    {
	    }
        
        public MenuItemBase(ZenvoriaMenuItemTypes type, string name) : this(type, name, null)
        {
	    }

        /// <summary>
        /// Every constructor ends here, so SubItems is never null after construction and items
        /// start expanded; the parameterless form creates a Generic item.
        /// </summary>
        public MenuItemBase(ZenvoriaMenuItemTypes type, string name, string number)
        {
            Type = type;
            Name = name;
            Number = number;
            IsExpanded = true;
            SubItems = new ObservableCollection<TSelf>();
        }

        #region Sub hbsmenuitems
        
        public void DeleteAllSubItems()
        {
            SubItems.Clear();
        }

        public void SendZenvoriaSubMenuItemsPropertyChanged()
        {
            OnPropertyChanged("SubItems");
        }

        /// <summary>
        /// Fills the numbers by depth from the Parent chain: a root item sets only level 1, a child
        /// sets levels 1 and 2, and anything deeper reports its own and its two nearest ancestors'
        /// numbers.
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
                return;
            }
            
            level3Number = Number;
            level2Number = Parent.Number;
            level1Number = Parent.Parent.Number;
        }

        /// <summary>
        /// An item whose Number already exists is not added; the existing sibling is returned and
        /// the passed item's Parent and Level stay unchanged.
        /// </summary>
        public TSelf AddSubItem(TSelf zenvoriaMenuItem)
        {
            var existingItem = SubItems?.FirstOrDefault(a => a.Number == zenvoriaMenuItem.Number);
            if (existingItem != null)
            {
                return existingItem;
            }
            var insertIndex = 0;
            // For an integer number, each integer-numbered sibling that is smaller or unassigned
            // moves the slot right. Example: siblings 1,3,5 and new 4 count 1 and 3, so it is
            // inserted at index 2, before 5.
            if (int.TryParse(zenvoriaMenuItem.Number, out var newItemNumberInteger))
            {
                foreach (var subItem in SubItems)
                {
                    if (int.TryParse(subItem.Number, out var subItemNumber))
                    {
                        if (newItemNumberInteger <= subItemNumber && !subItem.IsUnassigned)
                        {
                            continue;
                        }

                        insertIndex++;
                    }
                }
            }
            else
            {
                foreach (var subItem in SubItems)
                {
                    // For a non-integer number, the slot is after every sibling whose number
                    // compares lower as a string.
                    if (string.Compare(subItem.Number, zenvoriaMenuItem.Number) < 0)
                    {
                        insertIndex++;
                    }
                }
            }
            // An index equal to the child count means the new item goes last, which Insert would
            // not reach through this branch, so Add is used.
            if (insertIndex >= 0 && insertIndex < SubItems.Count)
            {
                SubItems.Insert(insertIndex, zenvoriaMenuItem);
            }
            else
            {
                SubItems.Add(zenvoriaMenuItem);
            }

            zenvoriaMenuItem.Parent = this as TSelf;
            zenvoriaMenuItem.Level = Level + 1;
            return zenvoriaMenuItem;
        }

        public bool DeleteSubItem(string number)
        {
            // Matches the first child with exactly this Number, with no zero trimming; nothing
            // matching returns false.
            var item = SubItems.FirstOrDefault(a => a.Number == number);
	        return DeleteSubItem(item);
        }

	    public bool DeleteSubItem(TSelf zenvoriaMenuItem)
        {
            if (SubItems.Contains(zenvoriaMenuItem))
            {
                return SubItems.Remove(zenvoriaMenuItem);
            }
	        return false;
        }

        #endregion	

        #region Swap
        /// <summary>
        /// Moves item1 next to item2 rather than exchanging them, and only when both are children
        /// here and are not equal by Number and Name. item2's index is read after item1 is removed
        /// because removal shifts positions. Example: [A,B,C] with Swap(A,C,false) becomes [B,C,A].
        /// </summary>
        public bool Swap(TSelf item1, TSelf item2, bool insertBefore)
        {
            if (item1 == null)
            {
                return false;
            }
            if (item2 == null)
            {
                return false;
            }
            if (item1.Equals(item2))
            {
                return false;
            }

            if (SubItems.Contains(item1) && SubItems.Contains(item2))
            {
                SubItems.Remove(item1);
                var ind = SubItems.IndexOf(item2);
                if (ind == SubItems.Count - 1 && !insertBefore)
                {
                    SubItems.Add(item1);
                }
                else
                {
                    if (insertBefore)
                    {
                        SubItems.Insert(ind, item1);
                    }
                    else
                    {
                        SubItems.Insert(ind + 1, item1);
                    }
                }
                return true;
            }
            return false;
        }
        #endregion

        #region	ToString()
        /// <summary>
        /// Numeric items show as "7. Name" using the parsed integer; other items show "Number
        /// Name", or just the name when there is no number.
        /// </summary>
        public override string ToString()
        {
            if (IsNumeric)
            {
                return string.Format("{0}. {1}", NumberAsInt, Name);
            }
            return string.IsNullOrEmpty(Number) 
                ? Name 
                : string.Format("{0} {1}", Number, Name);
        }
        #endregion ToString()

        #region	displayName
        /// <summary>
        /// Same text as ToString except items of type All show only their name.
        /// </summary>
        public string DisplayName => Type == ZenvoriaMenuItemTypes.All 
            ? Name 
            : (IsNumeric
                ? string.Format("{0}. {1}", NumberAsInt, Name)
                : (string.IsNullOrEmpty(Number) 
                    ? Name 
                    : string.Format("{0} {1}", Number, Name)));

	    #endregion	displayName
	    #endregion methods

		#region	isnumeric
        [XmlIgnore]
        public bool IsNumeric => (NumberAsInt != null);
		#endregion	isnumeric

		#region markup

        /// <summary>
        /// True whenever a markup value is set, including zero.
        /// </summary>
        [XmlIgnore]
        public bool HasMarkup => (_markup != null);

        private float? _markup;
        [XmlElement(ElementName = "Markup", DataType = "float", IsNullable = true)]
        public float? Markup
        {
            get { return _markup; }
            set
            {
                _markup = value;
                OnPropertyChanged("Markup");
            }
        }

        private string _markupString;
        [XmlElement(ElementName = "MarkupString", DataType = "string", IsNullable = true)]
        public string MarkupString
        {
            get { return _markupString; }
            set
            {
                _markupString = value;
                OnPropertyChanged("MarkupString");
            }
        }
        #endregion
	}
}
