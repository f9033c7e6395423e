/*
 * Keeps a menu tree of up to three levels, each level assigned a ZenvoriaMenuItemTypes value
 * through Level1, Level2 and Level3. The root owns the top-level items; deeper items hang off each
 * item's SubItems, and lookups walk down by trimmed number or up through Parent links. The level
 * types decide where a search starts, and they also decide which display names are returned. The
 * current item and the per-level "current" ancestors are derived on demand from
 * CurrentZenvoriaMenuItem rather than stored, so they change whenever the current item or its
 * parent chain changes.
 */
using Qualeria.Calculation.Common.XML;
using Qualeria.Utilities;
using QuickGraph.Collections;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace Qualeria.Calculation.Common.Menu
{
    [Serializable]
    [XmlRoot("MenuRoot")]
    public class MenuRootBase<TItemType> : XmlNameElementList<TItemType>
        where TItemType : MenuItemBase<TItemType>
    {
        #region Public Properties

        /// <summary>
        /// Serialized as the MenuItems array; it reads and replaces the same Items collection the
        /// base list uses, so setting it swaps the whole top level.
        /// </summary>
        [XmlArray("MenuItems")]
        [XmlArrayItem("MenuItem")]
        public ObservableCollection<TItemType> ZenvoriaMenuItems
        {
            get { return Items; }
            set
            {
                Items = value;
                OnPropertyChanged(nameof(ZenvoriaMenuItems));
            }
        }

        [XmlElement("CurrentMenuItem")]
        public TItemType CurrentZenvoriaMenuItem
        {
            // When nothing has been chosen, returns the first top-level item that is assigned and
            // not of type All, without storing it; if no such item exists, CurrentItem (null) is
            // returned.
            get
            {
                if (CurrentItem == null && Items != null)
                    //When CurrentZenvoriaMenuItem is not set choose the first item that is not al and not notassigned
                    foreach (var item in Items)
                        if (!item.IsUnassigned && item.Type != ZenvoriaMenuItemTypes.All)
                            return item;

                return CurrentItem;
            }
            set
            {
                CurrentItem = value;
                OnPropertyChanged(nameof(CurrentZenvoriaMenuItem));
            }
        }

        private ZenvoriaMenuItemTypes _level1;

        [XmlAttribute("Level1")]
        public ZenvoriaMenuItemTypes Level1
        {
            get { return _level1; }
            set
            {
                _level1 = value;
                OnPropertyChanged(nameof(Level1));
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

        #endregion Public Properties

        #region Constructors

        /// <summary>
        /// All three levels start unassigned, which lookups such as the three-number
        /// GetZenvoriaMenuItem treat as "no deeper level".
        /// </summary>
        public MenuRootBase()
        {
            Level1 = ZenvoriaMenuItemTypes.IsUnassigned;
            Level2 = ZenvoriaMenuItemTypes.IsUnassigned;
            Level3 = ZenvoriaMenuItemTypes.IsUnassigned;
        }

        #endregion Constructors

        #region protected Methods

        /// <summary>
        /// Clears the whole child list of the item being removed, so its subtree goes with it.
        /// </summary>
        protected override void OnBeforeDelete(TItemType zenvoriaMenuItem)
        {
            zenvoriaMenuItem.DeleteAllSubItems();
        }

        #endregion protected Methods

        #region Public Methods

        public void DeleteAllSubItems()
        {
            foreach (var item in Items) item.DeleteAllSubItems();
        }

        /// <summary>
        /// Only top-level items are checked; an item with no edges loses all its children, while
        /// items with a positive EdgeCount keep theirs untouched.
        /// </summary>
        public void DeleteEmptySubItems()
        {
            foreach (var item in Items) if (item.EdgeCount <= 0) item.DeleteAllSubItems();
        }

        public string Level1Name
        {
            get { return GetMenuItemTypeName(Level1, 1); }
            // The stored name is only returned by the getter when this level's type is one of the
            // Custom types; for other types the setter has no visible effect.
            set { _level1Name = value; }
        }

        public string Level2Name
        {
            get { return GetMenuItemTypeName(Level2, 2); }
            set { _level2name = value; }
        }

        public string Level3Name
        {
            get { return GetMenuItemTypeName(Level3, 3); }
            set { _level3Name = value; }
        }

        /// <summary>
        /// Resolves a display name through localization resources. For the Custom types the level
        /// decides the result: for levels 1 to 3 the user-set level name wins, else the
        /// custom-level text plus the level number; for level 0 or above 3 the text is built from
        /// the custom type itself.
        /// </summary>
        public string GetMenuItemTypeName(ZenvoriaMenuItemTypes zenvoriaMenuItemType, int level = 0)
        {
            switch (zenvoriaMenuItemType)
            {
                case ZenvoriaMenuItemTypes.All:
                    return LocalizationResourceFactory.Get("Common_MenuItemTypeAll");

                case ZenvoriaMenuItemTypes.BuildingPart:
                    return LocalizationResourceFactory.Get("Common_MenuItemTypeBuildingPart");

                case ZenvoriaMenuItemTypes.Chapter:
                    return LocalizationResourceFactory.Get("Common_MenuItemTypeChapter");

                case ZenvoriaMenuItemTypes.Floor:
                    return LocalizationResourceFactory.Get("Common_MenuItemTypeFloor");

                case ZenvoriaMenuItemTypes.Generic:
                    return LocalizationResourceFactory.Get("Common_MenuItemTypeGeneric");

                case ZenvoriaMenuItemTypes.Place:
                    return LocalizationResourceFactory.Get("Common_MenuItemTypePlace");

                case ZenvoriaMenuItemTypes.Process:
                    return LocalizationResourceFactory.Get("Common_MenuItemTypeProcess");

                case ZenvoriaMenuItemTypes.Custom:
                case ZenvoriaMenuItemTypes.Custom2:
                case ZenvoriaMenuItemTypes.Custom3:
                case ZenvoriaMenuItemTypes.Custom4:
                case ZenvoriaMenuItemTypes.Custom5:
                case ZenvoriaMenuItemTypes.Custom6:
                    {
                        // Example: with Level2 = Custom4 and no level-2 name set, asking with
                        // level 2 gives the custom-level text followed by "2", not "4", because
                        // the level number and not the type suffix is appended.
                        if (level >= 1)
                        {
                            var custom = LocalizationResourceFactory.Get("Common_MenuItemTypeCustomLevel");
                            if (level == 1)
                            {
                                if (!string.IsNullOrEmpty(_level1Name))
                                    return _level1Name;
                                else
                                    return $"{custom} 1";
                            }
                            if (level == 2)
                            {
                                if (!string.IsNullOrEmpty(_level2name))
                                    return _level2name;
                                else
                                    return $"{custom} 2";
                            }
                            if (level == 3)
                            {
                                if (!string.IsNullOrEmpty(_level3Name))
                                    return _level3Name;
                                else
                                    return $"{custom} 3";
                            }
                        }
                        // Reached for level 0 (the default) or any level above 3.
                        return GetCustomName(zenvoriaMenuItemType);
                    }
                case ZenvoriaMenuItemTypes.MainGroup:
                    return LocalizationResourceFactory.Get("Common_MenuItemTypeMainGroup");

                default:
                    return LocalizationResourceFactory.Get("Common_MenuItemTypeNotAssigned");
            }
        }

        /// <summary>
        /// Maps Custom to the plain custom text and Custom2 to Custom6 to that text plus the suffix
        /// digit; any other value also yields the plain text.
        /// </summary>
        private string GetCustomName(ZenvoriaMenuItemTypes item)
        {
            var custom = LocalizationResourceFactory.Get("Common_MenuItemTypeCustom");
            switch (item)
            {
                case ZenvoriaMenuItemTypes.Custom:
                    return custom;

                case ZenvoriaMenuItemTypes.Custom2:
                    return $"{custom} 2";

                case ZenvoriaMenuItemTypes.Custom3:
                    return $"{custom} 3";

                case ZenvoriaMenuItemTypes.Custom4:
                    return $"{custom} 4";

                case ZenvoriaMenuItemTypes.Custom5:
                    return $"{custom} 5";

                case ZenvoriaMenuItemTypes.Custom6:
                    return $"{custom} 6";

                default:
                    return custom;
            }
        }

        /// <summary>
        /// Get name of <see cref="MenuItem"/> based on its and its parent's number
        /// <para>parent must have a number thats whole corresponding part of the number parameter</para><para>Ex: parent: '01' one of its descendants: '0101'</para>
        /// </summary>
        /// <param name="number">Number of <see cref="MenuItem"/> </param>
        /// <returns>Name of <see cref="MenuItem"/> </returns>
        public string GetItemName(string number)
        {
            return GetNameFromNumber(number);
        }

        /// <summary>
        /// Resets EdgeCount to zero on every item in the tree, top level first and then each
        /// subtree recursively.
        /// </summary>
        public void ClearEdgeCounts()
        {
            foreach (var item in Items)
            {
                item.EdgeCount = 0;
                ClearEdgeCounts(item);
            }
        }

        private void ClearEdgeCounts(TItemType a)
        {
            foreach (var item in a.SubItems)
            {
                item.EdgeCount = 0;
                if (item.SubItems.Count > 0)
                    ClearEdgeCounts(item);
            }
        }

        /// <summary>
        /// True when any of the three levels is typed Floor; IsChapterUsedInMenu does the same
        /// check for Chapter.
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

        /// <summary>
        /// Climbs from the current item through its parents to the first item typed as Level3; null
        /// when there is no current item or no such ancestor.
        /// </summary>
        public TItemType GetCurrentLevel3Item()
        {
            if (CurrentZenvoriaMenuItem == null)
                return null;
            return GetNumberForType(CurrentZenvoriaMenuItem, Level3);
        }

        public string GetCurrentLevel3Number()
        {
            var item = GetCurrentLevel3Item();
            if (item == null)
                return null;
            return item.Number;
        }

        public TItemType GetCurrentLevel2Item()
        {
            if (CurrentZenvoriaMenuItem == null)
                return null;
            return GetNumberForType(CurrentZenvoriaMenuItem, Level2);
        }

        public string GetCurrentLevel2Number()
        {
            var item = GetCurrentLevel2Item();
            if (item == null)
                return null;
            return item.Number;
        }

        public TItemType GetCurrentLevel1Item()
        {
            if (CurrentZenvoriaMenuItem == null)
                return null;
            return GetNumberForType(CurrentZenvoriaMenuItem, Level1);
        }

        public string GetCurrentLevel1Number()
        {
            var item = GetCurrentLevel1Item();
            if (item == null)
                return null;
            return item.Number;
        }

        public TItemType GetCurrentFloor()
        {
            if (CurrentZenvoriaMenuItem == null)
                return null;

            return GetNumberForType(CurrentZenvoriaMenuItem, ZenvoriaMenuItemTypes.Floor);
        }

        /// <summary>
        /// Falls back to 1 when there is no Floor ancestor, its number is empty, or it is not an
        /// integer; e.g. a floor numbered "3" gives 3, one numbered "B1" gives 1.
        /// </summary>
        public int GetCurrentFloorNumber()
        {
            var result = 1;
            var item = GetCurrentFloor();
            int parsed;
            if (item != null && !string.IsNullOrEmpty(item.Number) && int.TryParse(item.Number, out parsed))
                result = parsed;

            return result;
        }

        /// <summary>
        /// Despite returning an item, this tests the item itself and then each parent in turn,
        /// returning the nearest one whose Type equals menuType, or null once the root is passed.
        /// </summary>
        public TItemType GetNumberForType(TItemType menuItem, ZenvoriaMenuItemTypes menuType)
        {
            if (menuItem.Type == menuType)
                return menuItem;

            if (menuItem.Parent != null)
                return GetNumberForType(menuItem.Parent, menuType);

            return null;
        }

        /// <summary>
        /// Collects the items of one type across the tree, keeping only the first of each Name and
        /// Number pair. When Level1 already has that type the raw top-level collection is returned,
        /// with no deduplication, ordering or All entry.
        /// </summary>
        public IEnumerable<TItemType> GetItemsDistinct(ZenvoriaMenuItemTypes type, bool addAllItem = false)
        {
            if (Level1 == type)
                return Items;

            var result = new List<TItemType>();
            foreach (var item in Items)
            {
                if (item.Type == type)
                {
                    if (!result.Any(a => a.Name == item.Name && a.Number == item.Number)) result.Add(item);
                }
                else
                {
                    // A top-level item of another type is searched one level down, and its
                    // non-matching children are searched one more level.
                    foreach (var item2 in item.SubItems)
                    {
                        if (item2.Type == type)
                        {
                            if (!result.Any(a => a.Name == item2.Name && a.Number == item2.Number)) result.Add(item2);
                        }
                        else
                        {
                            foreach (var item3 in item2.SubItems)
                            {
                                if (item3.Type == type)
                                {
                                    if (!result.Any(a => a.Name == item3.Name && a.Number == item3.Number))
                                        result.Add(item3);
                                }
                                else
                                {
                                    // At the third depth a non-matching item ends the whole search
                                    // with an empty result, discarding anything already collected.
                                    return Enumerable.Empty<TItemType>();
                                }
                            }
                        }
                    }
                }
            }

            // Sorted by the Number text as soon as any item is non-numeric, otherwise by its
            // integer value; e.g. "2","10" sorts 2,10 numerically but "10","2","A" as strings.
            var itemsOrdered = result.Any(a => !a.IsNumeric) ? result.OrderBy(a => a.Number) : result.OrderBy(a => a.NumberAsInt);
            if (addAllItem && result.Any())
            {
                var allItem = result.All(a => a.Type != ZenvoriaMenuItemTypes.All);
                // The All entry is only added when none of the collected items is already of type
                // All. Because OrderBy is deferred, the entry inserted into result is still part
                // of the sequence returned.
                if (allItem)
                    result.Insert(0, new MenuItem
                    {
                        Type = ZenvoriaMenuItemTypes.All,
                        Name = LocalizationResourceFactory.Get("Common_All"),
                        Number = ""
                    } as TItemType);
            }
            return itemsOrdered.AsEnumerable();
        }

        /// <summary>
        /// Get all ZenvoriaMenuitems in MenuRoot in a dictionary 
        /// <para>Key = Number, value MenuItem</para>
        /// </summary>
        /// <param name="root">MenuRoot Object that contains all MenuItems</param>
        /// <returns>A dictonary containing all MenuItems where the key is the number of the MenuItem</returns>
        public Dictionary<string, MenuItem> GetAllMenuItems(MenuRoot root)
        {
            // Top-level items are keyed by Number; items with a null or empty number are skipped.
            // For a repeated top-level number the first item wins, and the later item's children
            // are not added.
            var result = new Dictionary<string, MenuItem>();
            foreach (var item in root.Items)
                if (!string.IsNullOrEmpty(item?.Number))
                    if (!result.ContainsKey(item.Number))
                    {
                        result.Add(item.Number, item);
                        AddAllChildItems(result, item);
                    }

            return result;
        }

        /// <summary>
        /// Recursive method called by GetAllMenuItems
        /// Adds all children of a particular <see cref="MenuItem"/> to the dictionary
        /// </summary>
        /// <param name="dic">Reference to <see cref="Dictionary"/> declared in GetAllMenuItems</param>
        /// <param name="parent"><see cref="MenuItem"/> to retrieve children from</param>
        private void AddAllChildItems(Dictionary<string, MenuItem> dic, MenuItem parent)
        {
            foreach (var child in parent.SubItems)
            {
                var key = child.GetFullNumber();
                if (!dic.ContainsKey(key)) dic.Add(key, child);
                AddAllChildItems(dic, child);
            }
        }

        /// <summary>
        /// Both numbers go through TrimZeros on the inputs and are compared to NumberTrimmed, so
        /// only second-level items can be returned.
        /// </summary>
        public TItemType GetZenvoriaMenuItem(string level1number, string level2Number)
        {
            level1number = level1number.TrimZeros();
            level2Number = level2Number.TrimZeros();
            foreach (var item in Items)
                if (item.NumberTrimmed == level1number)
                    foreach (var item2 in item.SubItems)
                        if (item2.NumberTrimmed == level2Number)
                            return item2;
            return null;
        }

        /// <summary>
        /// Stops at the shallowest level the menu or the arguments allow: it returns the level-1
        /// item when Level2 is unassigned or no level-2 number is given, and the level-2 item when
        /// Level3 is unassigned or no level-3 number is given. When no level-3 child matches, the
        /// search moves on to the next matching parent and finally returns null.
        /// </summary>
        public TItemType GetZenvoriaMenuItem(string level1Number, string level2Number, string level3Number)
        {
            level1Number = level1Number.TrimZeros();
            level2Number = level2Number.TrimZeros();
            level3Number = level3Number.TrimZeros();
            foreach (var item in Items.Where(item => item.NumberTrimmed == level1Number))
            {
                if (Level2 == ZenvoriaMenuItemTypes.IsUnassigned || string.IsNullOrEmpty(level2Number))
                    return item;
                foreach (var item2 in item.SubItems.Where(item2 => item2.NumberTrimmed == level2Number))
                {
                    if (Level3 == ZenvoriaMenuItemTypes.IsUnassigned || string.IsNullOrEmpty(level3Number))
                        return item2;
                    foreach (var item3 in item2.SubItems.Where(item3 => item3.NumberTrimmed == level3Number)) return item3;
                }
            }
            return null;
        }

        /// <summary>
        /// Searches without a parent filter by passing IsUnassigned as the other type.
        /// </summary>
        public TItemType GetZenvoriaMenuItem(ZenvoriaMenuItemTypes type, string number)
        {
            return GetZenvoriaMenuItem(type, number, ZenvoriaMenuItemTypes.IsUnassigned, null);
        }

        /// <summary>
        /// Looks at the top two levels only. A top-level item of the requested type is matched by
        /// its own number; otherwise its children are searched. A matching child can be further
        /// filtered by its parent's type and trimmed number.
        /// </summary>
        public TItemType GetZenvoriaMenuItem(ZenvoriaMenuItemTypes type, string number, ZenvoriaMenuItemTypes otherType, string otherNumber)
        {
            number = number.TrimZeros();
            otherNumber = otherNumber.TrimZeros();
            foreach (var item in Items)
                if (item.Type != type)
                {
                    foreach (var item2 in item.SubItems)
                        if (item2.Type == type && item2.NumberTrimmed == number)
                        {
                            // Sets the missing back-link to the parent as a side effect of the
                            // lookup, so later parent walks such as GetNumberForType can climb
                            // from this child.
                            if (item2.Parent == null)
                                item2.Parent = item;
                            if (otherType == ZenvoriaMenuItemTypes.IsUnassigned)
                                return item2;

                            if (otherType == item.Type && otherNumber == item.NumberTrimmed)
                                return item2;
                        }
                }
                else
                {
                    if (item.Type == type && item.NumberTrimmed == number)
                        return item;
                }

            return null;
        }

        /// <summary>
        /// Get ZenvoriaMenuItem by only retrieving from the supplied level and specify a parent number and grandparent number combination that exists uniquely in that level
        /// </summary>
        /// <param name="typeToGet">Level of <see cref="MenuRoot"/></param>
        /// <param name="numberToGet">Number of ZenvoriaMenuItem to retrieve</param>
        /// <param name="parentNumber">Number of parent of ZenvoriaMenuItem</param>
        /// <param name="grandParentNumber">Number of grandparent of ZenvoriaMenuItem</param>
        /// <returns>ZenvoriaMenuItem wih specified number</returns>
        public TItemType GetZenvoriaMenuItem(ZenvoriaMenuItemTypes typeToGet, string numberToGet, string parentNumber = null, string grandParentNumber = null)
        {
            // Chooses the level from the menu's level types, so a type used on no level yields -1
            // and an empty search. Levels 2 and 3 need the parent and grandparent numbers to reach
            // the right child list; without them nothing is found.
            if (Items == null)
                return null;
            var levelToSearch = Level1 == typeToGet ? 1 : Level2 == typeToGet ? 2 : Level3 == typeToGet ? 3 : -1;
            var Result = Enumerable.Empty<TItemType>();
            switch (levelToSearch)
            {
                case 1:
                    Result = Items;
                    break;

                case 2:
                    if (parentNumber != null)
                    {
                        var parent = Items.FirstOrDefault(i => i.NumberTrimmed == parentNumber.TrimZeros());
                        if (parent != null)
                            Result = parent.SubItems;
                    }
                    break;

                case 3:
                    if (parentNumber != null && grandParentNumber != null)
                    {
                        var grandParent = Items.FirstOrDefault(i => i.NumberTrimmed == grandParentNumber.TrimZeros());
                        if (grandParent != null)
                        {
                            if (parentNumber != null)
                            {
                                var parent = grandParent.SubItems.FirstOrDefault(i => i.NumberTrimmed == parentNumber.TrimZeros());
                                if (parent != null)
                                    Result = parent.SubItems;
                            }
                        }
                    }
                    break;
            }
            // Guards against a parent whose SubItems is null, which would otherwise throw in
            // FirstOrDefault.
            if (Result == null)
                return null;
            return Result.FirstOrDefault(i => i.NumberTrimmed == numberToGet.TrimZeros());
        }

        /// <summary>
        /// Compares against Number passed through TrimZeros on each item instead of NumberTrimmed,
        /// and only top-level items are searched.
        /// </summary>
        public TItemType GetZenvoriaMenuItemLevel1(string number)
        {
            number = number.TrimZeros();
            foreach (var item in Items)
                if (item.Number.TrimZeros() == number)
                    return item;
            return null;
        }

        /// <summary>
        /// Returns the first level type that differs from the given one, checked in level order;
        /// e.g. with Floor, Chapter, IsUnassigned, asking for Floor gives Chapter and asking for
        /// anything else gives Floor.
        /// </summary>
        public ZenvoriaMenuItemTypes GetOtherMenuType(ZenvoriaMenuItemTypes type)
        {
            if (type != Level1)
                return Level1;
            if (type != Level2)
                return Level2;
            if (type != Level3)
                return Level3;
            return ZenvoriaMenuItemTypes.IsUnassigned;
        }

        /// <summary>
        /// Sub-item numbers that are empty or not integers are ignored; a null parent suggests 1.
        /// </summary>
        public int SuggestNextSubItemNumber(TItemType parent, bool upper)
        {
            if (parent == null)
                return 1;

            var numbers = new List<int>();
            foreach (var item in parent.SubItems)
            {
                var number = 0;
                if (!string.IsNullOrEmpty(item.Number) && int.TryParse(item.Number, out number)) numbers.Add(number);
            }

            return GetMissingNumber(numbers.ToArray(), upper);
        }

        /// <summary>
        /// Finds the first gap in the sorted numbers, stepping up when asc is true and down
        /// otherwise. Example: [1,2,4] ascending gives 3, and [1,2,3] gives 4. [3,4] gives 5
        /// because gaps below the lowest number are not filled. An empty array gives 1 ascending or
        /// 0 descending.
        /// </summary>
        private int GetMissingNumber(int[] array, bool asc)
        {
            var minValue = 1;
            var maxValue = minValue - 1;
            var x = 0;
            var y = 0;
            var result = 0;
            var numFound = false;
            var sign = 1;
            Array.Sort(array);
            if (!asc)
            {
                sign = -1;
                array = array.Reverse().ToArray();
            }

            for (var i = 0; i < array.Length - 1; i++)
            {
                x = array[i];
                y = array[i + 1];
                if (y - x != sign)
                {
                    result = x + sign;
                    numFound = true;
                    break;
                }
            }
            if (!numFound)
                result = y + sign;

            // With a single number the loop never runs, so the answer is that number stepped once;
            // e.g. [5] gives 6 ascending.
            if (array.Length == 1)
                result = array[0] + sign;
            if (array.Length == 0)
                result = asc ? minValue : maxValue;
            // Clamps results: ascending never goes below 1 and descending never above 0, so [2,3]
            // descending yields 1 and is clamped to 0.
            if (asc && result < minValue)
                result = minValue;
            if (!asc && result > maxValue)
                result = maxValue;
            return result;
        }

        /// <summary>
        /// True when no distinct item of the type has a non-integer number, including when none are
        /// found.
        /// </summary>
        public bool LevelIsNumeric(ZenvoriaMenuItemTypes type)
        {
            foreach (var item in GetItemsDistinct(type))
            {
                if (!item.IsNumeric)
                {
                    return false;
                }
            }
            return true;
        }

        #endregion Public Methods

        #region Private Fields

        private string _level1Name;
        private string _level2name;
        private string _level3Name;

        #endregion Private Fields

        #region Protected Methods

        /// <summary>
        /// Only forwards to the base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #endregion Protected Methods
    }
}
