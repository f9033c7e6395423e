/*
 * Holds a menu tree of up to three typed levels, writes it as XML and answers lookups by level
 * type and number. Level1 to Level3 give the item type carried at each depth, and several lookups
 * use them to pick a depth before walking Items and each item's SubItems. The current item comes
 * from CurrentItem or, failing that, from the first assigned top-level item. The GetCurrent
 * methods start from it and climb Parent links to the ancestor of the wanted type. Numbers are
 * compared after StringUtils.TrimZeros, and the AddSubItem region suggests the next free integer
 * number under a parent.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;
using Qualeria.Utilities;

namespace Qualeria.Calculation.Common
{
    /// <summary>
    /// The base class marks Items and CurrentItem XmlIgnore, so the two wrapper properties below
    /// are what carry the items and the current item into the MenuRoot element.
    /// </summary>
    [Serializable, XmlRoot("MenuRoot")]
    public class MenuRootBase<TItemType> : XmlNameElementList<TItemType> where TItemType : MenuItemBase<TItemType>
    {
        #region properties
        /// <summary>
        /// Writes the base Items collection as MenuItems/MenuItem elements. The setter replaces the
        /// whole collection and raises a change under this name; the base Items setter also raises
        /// one for Items.
        /// </summary>
        [XmlArray("MenuItems"), XmlArrayItem("MenuItem")]
        public ObservableCollection<TItemType> ZenvoriaMenuItems
        {
            get { return Items; }
            set
            {
                Items = value;
                OnPropertyChanged("ZenvoriaMenuItems");
            }
        }
        
        [XmlElement("CurrentMenuItem")]
        public TItemType CurrentZenvoriaMenuItem
        {
            get
            {
                // With no explicit current item, falls back to the first top-level item that is
                // assigned and not of the All type, without storing it, so a later set of
                // CurrentItem wins. Because XmlSerializer reads this getter, that fallback item is
                // what gets written as CurrentMenuItem.
                if (CurrentItem == null && Items != null)
                {
                    foreach (var item in Items)
                    {
                        if (!item.IsUnassigned && item.Type != ZenvoriaMenuItemTypes.All)
                        {
                            return item;
                        }
                    }
                }
                // Reached when CurrentItem is set, when Items is null, or when no top-level item
                // qualifies; in the last two cases the result is null.
                return CurrentItem;
            }
            set
            {
                CurrentItem = value;
                OnPropertyChanged("CurrentZenvoriaMenuItem");
            }
        }

        /// <summary>
        /// Level1, Level2 and Level3 map each depth to an item type and are written as XML
        /// attributes; the constructor sets all three to IsUnassigned.
        /// </summary>
        private ZenvoriaMenuItemTypes _level1;
        [XmlAttribute("Level1")]
        public ZenvoriaMenuItemTypes Level1
        {
            get { return _level1; }
            set
            {
                _level1 = value;
                OnPropertyChanged("Level1");
            }
        }

        [XmlAttribute("Level2")]
        public ZenvoriaMenuItemTypes Level2 { get; set; }

        private ZenvoriaMenuItemTypes _level3;
        [XmlAttribute("Level3")]
        public ZenvoriaMenuItemTypes Level3
        {
            get { return _level3; }
            set
            {
                _level3 = value;
            }
        }
        /// <summary>
        /// Each LevelNName getter computes a display name from that level's type. The setter only
        /// stores a custom label, which GetMenuItemTypeName returns for custom types at that level
        /// when the label is not empty.
        /// </summary>
        private string _level1Name;
        public string Level1Name
        {
            get { return GetMenuItemTypeName(Level1, 1); }
            set { _level1Name = value; }
        }
        private string _level2name;
        public string Level2Name
        {
            get { return GetMenuItemTypeName(Level2, 2); }
            set { _level2name = value; }
        }
        private string _level3Name;
        public string Level3Name
        {
            get { return GetMenuItemTypeName(Level3, 3); }
            set { _level3Name = value; }
        }

        /// <summary>
        /// Maps a type to its localized label. For the six custom types, a level from 1 to 3 picks
        /// the stored level name, or else the localized custom-level text plus the level number.
        /// For example, Custom at level 2 with no stored name gives that text followed by " 2". Any
        /// other level falls through to GetCustomName. Types not listed, such as IsUnassigned, get
        /// the not-assigned text.
        /// </summary>
        public string GetMenuItemTypeName(ZenvoriaMenuItemTypes zenvoriaMenuItemType, int level)
        {
            switch (zenvoriaMenuItemType)
            {
                case ZenvoriaMenuItemTypes.All:
                    return Localization.LocalizationResourceFactory.Get("Common_MenuItemTypeAll");
                case ZenvoriaMenuItemTypes.BuildingPart:
                    return Localization.LocalizationResourceFactory.Get("Common_MenuItemTypeBuildingPart");
                case ZenvoriaMenuItemTypes.Chapter:
                    return Localization.LocalizationResourceFactory.Get("Common_MenuItemTypeChapter");
                case ZenvoriaMenuItemTypes.Floor:
                    return Localization.LocalizationResourceFactory.Get("Common_MenuItemTypeFloor");
                case ZenvoriaMenuItemTypes.Place:
                    return Localization.LocalizationResourceFactory.Get("Common_MenuItemTypePlace");
                case ZenvoriaMenuItemTypes.Process:
                    return Localization.LocalizationResourceFactory.Get("Common_MenuItemTypeProcess");
                case ZenvoriaMenuItemTypes.MainGroup:
                    return Localization.LocalizationResourceFactory.Get("Common_MenuItemTypeMainGroup");
                case ZenvoriaMenuItemTypes.Custom:
                case ZenvoriaMenuItemTypes.Custom2:
                case ZenvoriaMenuItemTypes.Custom3:
                case ZenvoriaMenuItemTypes.Custom4:
                case ZenvoriaMenuItemTypes.Custom5:
                case ZenvoriaMenuItemTypes.Custom6:
                    if (level >= 1)
                    {
                        var defaultName = Localization.LocalizationResourceFactory.Get("Common_MenuItemTypeCustomLevel");
                        switch (level)
                        {
                            case 1:
                                return string.IsNullOrEmpty(_level1Name) ? defaultName + " 1" : _level1Name;
                            case 2:
                                return string.IsNullOrEmpty(_level2name) ? defaultName + " 2" : _level2name;
                            case 3:
                                return string.IsNullOrEmpty(_level3Name) ? defaultName + " 3" : _level3Name;
                        }
                    }
                    return GetCustomName(zenvoriaMenuItemType);
                case ZenvoriaMenuItemTypes.Generic:
                    return Localization.LocalizationResourceFactory.Get("Common_MenuItemTypeGeneric");

            }
            return Localization.LocalizationResourceFactory.Get("Common_MenuItemTypeNotAssigned");
        }

        /// <summary>
        /// Custom gets no suffix, Custom2 to Custom6 append " 2" to " 6", and any other type gets
        /// the plain custom text.
        /// </summary>
        private string GetCustomName(ZenvoriaMenuItemTypes item)
        {
            var defaultName =
                Localization.LocalizationResourceFactory.Get("Common_MenuItemTypeCustom");
            switch (item)
            {
                case ZenvoriaMenuItemTypes.Custom:
                    return defaultName;
                case ZenvoriaMenuItemTypes.Custom2:
                    return defaultName + " 2";
                case ZenvoriaMenuItemTypes.Custom3:
                    return defaultName + " 3";
                case ZenvoriaMenuItemTypes.Custom4:
                    return defaultName + " 4";
                case ZenvoriaMenuItemTypes.Custom5:
                    return defaultName + " 5";
                case ZenvoriaMenuItemTypes.Custom6:
                    return defaultName + " 6";
            }
            return defaultName;
        }
        #endregion properties

        #region Initialize

        public MenuRootBase() : base()
        {
            // Every level starts unassigned, so the three-number lookup stops at the first level
            // until Level2 is set.
            Level1 = ZenvoriaMenuItemTypes.IsUnassigned;
            Level2 = ZenvoriaMenuItemTypes.IsUnassigned;
            Level3 = ZenvoriaMenuItemTypes.IsUnassigned;
        }

        /// <summary>
        /// The base Remove calls this while the item is still in Items, so the removed item's
        /// sub-items are deleted first.
        /// </summary>
        protected override void OnBeforeDelete(TItemType zenvoriaMenuItem)
        {
            zenvoriaMenuItem.DeleteAllSubItems();
        }

        /// <summary>
        /// Delegates to each top-level item; the top-level items themselves stay in Items.
        /// </summary>
        public void DeleteAllSubItems()
        {
            foreach (var item in Items)
            {
                item.DeleteAllSubItems();
            }
        }

        public void DeleteEmptySubItems()
        {
            foreach (var item in Items)
            {
                // Only top-level items with an EdgeCount of zero or less have their sub-items
                // deleted; deeper items are not checked on their own.
                if (item.EdgeCount <= 0)
                {
                    item.DeleteAllSubItems();
                }
            }
        }

        public string GetItemName(string number)
        {
            return GetNameFromNumber(number);
        }

        #endregion

        #region	EdgeCount

        /// <summary>
        /// Resets EdgeCount to zero on every item at every depth: top-level items here, and their
        /// descendants through the recursive overload.
        /// </summary>
        public void ClearEdgeCounts()
        {
            foreach (var item1 in Items)
            {
                item1.EdgeCount = 0;
                ClearEdgeCounts(item1);
            }
        }

        private void ClearEdgeCounts(TItemType a)
        {
            foreach (var item in a.SubItems)
            {
                item.EdgeCount = 0;
                // The count check only skips a call that would loop over nothing.
                if (item.SubItems.Count > 0)
                {
                    ClearEdgeCounts(item);
                }
            }
        }
        #endregion EdgeCount

        #region	usages

        /// <summary>
        /// True when any of the three levels is the Floor type; IsChapterUsedInMenu applies the
        /// same test to Chapter.
        /// </summary>
        public bool IsFloorUsedInMenu()
        {
            return (Level1 == ZenvoriaMenuItemTypes.Floor || Level2 == ZenvoriaMenuItemTypes.Floor ||
                    Level3 == ZenvoriaMenuItemTypes.Floor);
        }

        public bool IsChapterUsedInMenu()
        {
            return (Level1 == ZenvoriaMenuItemTypes.Chapter || Level2 == ZenvoriaMenuItemTypes.Chapter ||
                    Level3 == ZenvoriaMenuItemTypes.Chapter);
        }

        #endregion	usages

        #region Numbers and Types

        /// <summary>
        /// Each GetCurrentLevelN method climbs from the current item to the nearest item, itself
        /// included, whose type equals that level's type. Its Number companion returns null when
        /// there is no current item or no such item.
        /// </summary>
        public TItemType GetCurrentLevel3Item()
        {
            if (CurrentZenvoriaMenuItem == null)
            {
                return default(TItemType); 
            }
            return GetNumberForType(CurrentZenvoriaMenuItem, Level3);
        }

        public string GetCurrentLevel3Number()
        {
            var item = GetCurrentLevel3Item();
            return item?.Number;
        }

        public TItemType GetCurrentLevel2Item()
        {
            if (CurrentZenvoriaMenuItem == null)
            {
                return default(TItemType);
            }
            return GetNumberForType(CurrentZenvoriaMenuItem, Level2);
        }

        public string GetCurrentLevel2Number()
        {
            var item = GetCurrentLevel2Item();
            return item?.Number;
        }

        public TItemType GetCurrentLevel1Item()
        {
            if (CurrentZenvoriaMenuItem == null)
            {
                return default(TItemType);
            }
            return GetNumberForType(CurrentZenvoriaMenuItem, Level1);
        }

        public string GetCurrentLevel1Number()
        {
            var item = GetCurrentLevel1Item();
            return item?.Number;
        }

        public TItemType GetCurrentFloor()
        {
            if (CurrentZenvoriaMenuItem == null)
            {
                return default(TItemType);
            }
            return GetNumberForType(CurrentZenvoriaMenuItem, ZenvoriaMenuItemTypes.Floor);
        }

        /// <summary>
        /// Falls back to 1 when there is no floor ancestor, its number is empty or the number does
        /// not parse as an integer; for example "U1" gives 1 and "03" gives 3.
        /// </summary>
        public int GetCurrentFloorNumber()
        {
            var floorNumber = 1;
            var floorItem = GetCurrentFloor();
            if (floorItem != null && !string.IsNullOrEmpty(floorItem.Number)) 
            {
                // TryParse sets floorNumber to 0 on failure, so the default has to be put back.
                if (!int.TryParse(floorItem.Number, out floorNumber)) floorNumber = 1;
            }
            return floorNumber;
        }
        #endregion Numbers and Types

        #region	Numbers and Types

        /// <summary>
        /// Returns the item itself when its type matches, otherwise recurses through Parent. It
        /// yields null once it passes the root, and it returns an item, not a number.
        /// </summary>
        public  TItemType GetNumberForType(TItemType menuItem, ZenvoriaMenuItemTypes menuType)
        {
	        if (menuItem.Type == menuType)
	        {
		        return menuItem;
	        }

            return menuItem.Parent != null ?
				GetNumberForType(menuItem.Parent, menuType) : default(TItemType);
        }

        /// <summary>
        /// When Level1 is the requested type, the live Items collection is returned as it is, with
        /// no de-duplication, no ordering and no All entry. Otherwise the tree is searched up to
        /// three deep. Each branch stops at its first item of the type, so items of the same type
        /// below it are not collected.
        /// </summary>
        public IEnumerable<TItemType> GetItemsDistinct(ZenvoriaMenuItemTypes type, bool addAllItem = false)
        {
            if (Level1 == type)
            {
                return Items;
            }

            var items = new List<TItemType>();

            foreach (var item1 in Items)
            {
                if (item1.Type == type)
                {
                    // An item that shares both Name and Number with one already collected is kept
                    // only once, and the first one found wins; the same test repeats at levels two
                    // and three.
                    if (!items.Any(a => a.Name == item1.Name && a.Number == item1.Number))
                    {
                        items.Add(item1);
                    }
                    continue;
                }

                foreach (var item2 in item1.SubItems)
                {
                    if (item2.Type == type)
                    {
                        if (!items.Any(a => a.Name == item2.Name && a.Number == item2.Number))
                        {
                            items.Add(item2);
                        }
                        continue;
                    }

                    foreach (var item3 in item2.SubItems)
                    {
                        if (item3.Type == type)
                        {
                            if (!items.Any(a => a.Name == item3.Name && a.Number == item3.Number))
                            {
                                items.Add(item3);
                            }
                            continue;
                        }
                        return Enumerable.Empty<TItemType>();
                    }
                }
            }

            // Any non-numeric Number makes the whole list sort as text, where "10" comes before
            // "9". When all numbers are numeric, NumberAsInt puts 9 before 10. The OrderBy is
            // deferred, so it runs when the caller enumerates the result.
            var items2 = items.Any(a => !a.IsNumeric) ? items.OrderBy(a => a.Number) : items.OrderBy(a => a.NumberAsInt);

            if (addAllItem && items.Any())
            {
                if (items.All(a => a.Type != ZenvoriaMenuItemTypes.All))
                {
                    items.Insert(0,new MenuItem {Type = ZenvoriaMenuItemTypes.All, Name = Localization.LocalizationResourceFactory.Get("Common_All"), Number = ""} as TItemType);
                }
            }
            return items2;
        }

		#endregion	Numbers and Types

        #region Gets

        /// <summary>
        /// Looks only one level down: a top-level item with the first number, then its first child
        /// with the second, both compared after StringUtils.TrimZeros.
        /// </summary>
        public TItemType GetZenvoriaMenuItem(string level1number, string level2Number)
        {
            level1number = StringUtils.TrimZeros(level1number);
            level2Number = StringUtils.TrimZeros(level2Number);

            foreach (var item1 in Items)
            {
                if (item1.NumberTrimmed == level1number)
                {
                    foreach (var item2 in item1.SubItems)
                    {
                        if (item2.NumberTrimmed == level2Number)
                        {
                            return item2;
                        }
                    }

                }
            }
            return default(TItemType);
        }

        public TItemType GetZenvoriaMenuItem(string level1Number, string level2Number, string level3Number)
        {
            level1Number = StringUtils.TrimZeros(level1Number);
            level2Number = StringUtils.TrimZeros(level2Number);
            level3Number = StringUtils.TrimZeros(level3Number);
            
            // The search stops at the deepest level that is assigned and given a number. An
            // unassigned Level2 or an empty second number returns the top-level match, and the
            // same holds for Level3. If a level-3 number has no match, the loops move on to later
            // siblings with the same numbers before returning null.
            foreach (var item1 in Items.Where(item => item.NumberTrimmed == level1Number))
            {
                if (Level2 == ZenvoriaMenuItemTypes.IsUnassigned || string.IsNullOrEmpty(level2Number))
                {
                    return item1;
                }
                
                foreach (var item2 in item1.SubItems.Where(a => a.NumberTrimmed == level2Number))
                {
                    if (Level3 == ZenvoriaMenuItemTypes.IsUnassigned || string.IsNullOrEmpty(level3Number))
                    {
                        return item2;
                    }
                    
                    foreach (var item3 in item2.SubItems.Where(a => a.NumberTrimmed == level3Number)) 
                    {
                        return item3;
                    }
                }
            }
            return default(TItemType);
        }

        public TItemType GetZenvoriaMenuItem(ZenvoriaMenuItemTypes type, string number)
        {
            return GetZenvoriaMenuItem(type, number, ZenvoriaMenuItemTypes.IsUnassigned, null);
        }

        /// <summary>
        /// Finds an item of the type among top-level items and their direct children only. A
        /// top-level item of the type ends its branch whether or not it matches. A child match is
        /// returned when otherType is IsUnassigned, or else only when its top-level parent has
        /// otherType and otherNumber.
        /// </summary>
        public TItemType GetZenvoriaMenuItem(ZenvoriaMenuItemTypes type, string number, ZenvoriaMenuItemTypes otherType, string otherNumber)
        {
            number = StringUtils.TrimZeros(number);
            otherNumber = StringUtils.TrimZeros(otherNumber);

            foreach (var item1 in Items)
            {
                if (item1.Type == type)
                {
                    if (item1.NumberTrimmed == number)
                    {
                        return item1;
                    }
                    continue;
                }

                foreach (var item2 in item1.SubItems.Where(a => a.Type == type && a.NumberTrimmed == number))
                {
                    // This lookup has a side effect: a child found without a Parent is linked to
                    // its top-level item, so a later GetNumberForType from that child can climb.
                    if (item2.Parent == null)
                    {
                        item2.Parent = item1;
                    }
                    if (otherType == ZenvoriaMenuItemTypes.IsUnassigned)
                    {
                        return item2;
                    }
                    if (otherType == item1.Type && otherNumber == item1.NumberTrimmed)
                    {
                        return item2;
                    }
                }
            }
            return default(TItemType);
        }

        public TItemType GetZenvoriaMenuItem(ZenvoriaMenuItemTypes typeToGet, string numberToGet, string parentNumber = null, string grandParentNumber = null)
        {
            if (Items == null)
            {
                return default(TItemType);
            }

            // The level is the first of Level1 to Level3 that equals typeToGet; for example,
            // Level1 Floor and Level2 Place with Place asked give 2. A type on no level gives -1,
            // which leaves the search set empty and the result null.
            var level = Level1 == typeToGet ? 1 : (Level2 == typeToGet ? 2 : (Level3 == typeToGet ? 3 : -1));
            IEnumerable<TItemType> subMenuItemsToSearch = Enumerable.Empty<TItemType>();

            switch (level) {
                case 1:
                    subMenuItemsToSearch = Items;
                    break;
                case 2:
                    // Level 2 needs parentNumber, and level 3 needs both parentNumber and
                    // grandParentNumber. A missing or unmatched ancestor leaves the search set
                    // empty and the result null.
                    if (parentNumber != null)
                    {
                        var parentItem =
                            Items.FirstOrDefault(
                                i => i.NumberTrimmed == StringUtils.TrimZeros(parentNumber));
                        if (parentItem != null)
                        {
                            subMenuItemsToSearch = parentItem.SubItems;
                        }
                    }
                    break;
                case 3:
                    if (parentNumber != null && grandParentNumber != null)
                    {
                        var grandParentItem =
                            Items.FirstOrDefault(
                                i => i.NumberTrimmed == StringUtils.TrimZeros(grandParentNumber));
                        if (grandParentItem != null && parentNumber != null)
                        {
                            var parentItem =
                                grandParentItem.SubItems.FirstOrDefault(
                                    i => i.NumberTrimmed == StringUtils.TrimZeros(parentNumber));
                            if (parentItem != null)
                            {
                                subMenuItemsToSearch = parentItem.SubItems;
                            }
                        }
                    }
                    break;
            }
            
            if (subMenuItemsToSearch == null)
            {
                return default(TItemType);
            }

            return subMenuItemsToSearch.FirstOrDefault(i => i.NumberTrimmed == StringUtils.TrimZeros(numberToGet));
        }

        /// <summary>
        /// Searches only top-level items, passing each Number through TrimZeros directly rather
        /// than through NumberTrimmed.
        /// </summary>
        public TItemType GetZenvoriaMenuItemLevel1(string number)
        {
            number = StringUtils.TrimZeros(number);
            foreach (var item in Items)
            {
                if (StringUtils.TrimZeros(item.Number) == number)
                {
                    return item;
                }
            }
            return default(TItemType);
        }


        /// <summary>
        /// Returns the first level, checked from Level1 down, whose type differs from the argument;
        /// for example, Level1 Floor and Level2 Chapter with Floor passed give Chapter.
        /// IsUnassigned comes back only when all three levels equal the argument.
        /// </summary>
        public ZenvoriaMenuItemTypes GetOtherMenuType(ZenvoriaMenuItemTypes type)
        {
            if (type != Level1) return Level1;
            if (type != Level2) return Level2;
            if (type != Level3) return Level3;
            return ZenvoriaMenuItemTypes.IsUnassigned;
        }


		#endregion Gets

        #region AddSubItem

        /// <summary>
        /// A null parent gives 1. Sub-item numbers that are empty or not integers are ignored, and
        /// upper chooses between counting up from 1 and counting down with a ceiling of 0.
        /// </summary>
        public int SuggestNextSubItemNumber(TItemType parent, bool upper)
        {
            if (parent == null)
            {
                //none selected.
                return 1;
            }
            var numbers = new List<int>();
            var subItems = parent.SubItems;
            
            foreach (var item in subItems)
            {
                var temp = 0;
                if (!string.IsNullOrEmpty(item.Number) && (int.TryParse(item.Number, out temp))) numbers.Add(temp);
            }

            return GetMissingNumber(numbers.ToArray(), upper);
        }

        /// <summary>
        /// Sorts the numbers, reversing them when descending, and returns one step past the first
        /// value whose successor is not exactly one step on; with no gap it is one step past the
        /// last. Ascending 1, 2, 4 gives 3, and 3, 4 gives 5 because gaps below the first value are
        /// not filled. Descending -1, -2, -4 gives -3.
        /// </summary>
        private int GetMissingNumber(int[] array, bool asc)
        {
            var firstNumber = 1;
            var firstNumberDescending = firstNumber - 1;
            var value1 = 0;
            var value2 = 0;
            var result = 0;
            var match = false;
            var multiplier = 1;

            Array.Sort(array);

            if (!asc)
            {
                multiplier = -1;
                array = array.Reverse().ToArray();
            }

            for (var i = 0; i < array.Length - 1; i++)
            {
                value1 = array[i];
                value2 = array[i + 1];

                if (value2 - value1 != multiplier)
                {
                    result = value1 + multiplier;
                    match = true;
                    break;
                }
            }

            if (!match)
            {
                result = value2 + multiplier;
            }

            // A single value skips the loop, leaving value2 at 0, so this replaces the 0 plus one
            // step from the no-match branch; for example, ascending 5 gives 6.
            if (array.Length == 1)
            {
                result = array[0] + multiplier;
            }

            // An empty list gives the start value: 1 ascending, 0 descending.
            if (array.Length == 0)
            {
                result = asc ? firstNumber : firstNumberDescending;
            }

            // Clamps the result into range, so ascending never goes below 1 and descending never
            // above 0; for example, a sole ascending -3 gives -2, which becomes 1.
            if (asc && result < firstNumber)
            {
                result = firstNumber;
            }
            if (!asc && result > firstNumberDescending)
            {
                result = firstNumberDescending;
            }
            return result;
        }

        /// <summary>
        /// True when every item GetItemsDistinct finds for the type is numeric, and also when it
        /// finds none.
        /// </summary>
        public bool LevelIsNumeric(ZenvoriaMenuItemTypes type)
        {
            var items = GetItemsDistinct(type);
            foreach (var item in items)
            {
                if (!item.IsNumeric)
                {
                    return false;
                }
            }
            return true;
        }
        #endregion AddSubItem


		#region IDisposable

        /// <summary>
        /// Adds nothing to the base Dispose, which clears Items once.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #endregion Dispose
    }
}
