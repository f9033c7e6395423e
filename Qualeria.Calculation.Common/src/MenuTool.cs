/*
 * Builds and refreshes a calculation's menu of up to three levels from the calculation's ordered
 * edges. The instance ReCreateMenu overloads pick the level-1 and level-2 name lists from the
 * root's level types, then hand them to the static six-argument overload. Engine processes,
 * chapters or building parts supply those names when the calculation is post based; otherwise the
 * menu's own distinct items are used, topped up from the engine. The static overload walks every
 * edge and resolves each target item's number and name per level through GetNameAndNumber. It
 * finds or creates the matching menu item, raises its EdgeCount, then recomputes the All item's
 * counts, picks a default selection and prunes items by their counts.
 */
using Qualeria.Calculation.Common.Extensions;
using Qualeria.Calculation.Common.Interfaces;
using Qualeria.Calculation.Common.Menu;
using Qualeria.Calculation.Common.Utils;
using Qualeria.Integration.Registers;
using Qualeria.Utilities;
using QuickGraph;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Qualeria.Calculation.Common
{
    /// <summary>
    /// Use to figure out the publish posts constructs menu based on calculation items and calculation edges between se items
    /// </summary>
    public class MenuTool: UtilityBase
    {
        /// <summary>
        /// Level-1 building-part number whose floor "0" sub-items are skipped when the menu is
        /// building part over floor; it is a mutable static, so changing it affects every later
        /// rebuild.
        /// </summary>
        public static string BUILDINGPART_GROUND_FOUNDATION = "21";
        /// <summary>
        /// Post-number part value that makes the level-1 pass skip an edge entirely, so its item
        /// gets no menu entry and no count at any level.
        /// </summary>
        public const string INVALID_POSTNUMBER_PART = "-9";

        /// <summary>
        /// Property which returns Menu that are created based on a specific calculation object 
        /// </summary>
        public MenuRoot MenuRoot { get; internal set; }

        /// <summary>
        /// Creates a menu tool for the given engine and optional menu root
        /// </summary>
        public MenuTool(ICalculationEngine engine, MenuRoot menuRoot = null) : base(engine)
        {
            // A null root is allowed; the methods then fall back to the calculation's own
            // MenuRoot.
            MenuRoot = menuRoot;
        }

        /// <summary>
        /// Adds the all menu item.
        /// </summary>
        public void AddAllMenuItem()
        {
            // Prefers the tool's own root, else the active calculation's; with neither available
            // nothing is inserted.
            var currentMenu = MenuRoot ?? CalcEngine?.ActiveCalculation?.MenuRoot;
            if (currentMenu == null)
                return;
            // The All item gets number "-1" and level 1; the static rebuild later finds it by its
            // All type and recomputes its counts from all edges.
            var menuItemAll = ZenvoriaMenuItemFactory.ZenvoriaMenuItem(ZenvoriaMenuItemTypes.All, LocalizationResourceFactory.Get("Common_All"), "-1", 1);
            currentMenu.Insert(0, menuItemAll);
            menuItemAll.IsSelected = true;
        }

        /// <summary>
        /// Recreate and update data in menu based on active calculation and calculation items in post
        /// </summary>
        public void ReCreateMenu(ICalculationItem selectCalculationItem)
        {
            // Uses the engine's active calculation, and the next overload returns early when that
            // is null.
            ReCreateMenu(CalcEngine.ActiveCalculation, selectCalculationItem);
        }

        /// <summary>
        /// Recreate and update data in menu based on active calculation and calculation items in post
        /// </summary>
        public void ReCreateMenu(ICalculation calculation, ICalculationItem selectCalculationItem)
        {
            // A null calculation leaves every menu untouched.
            if (calculation == null)
                return;
            var menuRoot = MenuRoot ?? calculation.MenuRoot;
            // Post calculations take level names from engine data; other calculations start from
            // names already in the menu and add engine entries that are missing.
            if (calculation.IsPostCalculation)
            {
                if (calculation.IsProcessBased)
                {
                    // With processes on level 1, the engine's processes and subprocesses name
                    // levels 1 and 2.
                    if (menuRoot?.Level1 == ZenvoriaMenuItemTypes.Process)
                        ReCreateMenu(calculation, menuRoot, CalcEngine.Processes, CalcEngine.SubProcesses, null, selectCalculationItem);
                    else
                    {
                        // Otherwise the existing top-level items supply the level-1 names, or an
                        // empty array when the root is null, still paired with subprocesses for
                        // level 2.
                        var level1Items = (IEnumerable<MenuItem>)menuRoot?.Items ?? new MenuItem[] { };
                        var level1List = GetKeyValuePair(level1Items);
                        ReCreateMenu(calculation, menuRoot, level1List, CalcEngine.SubProcesses, null, selectCalculationItem);
                    }
                }
                else
                {
                    // Chapters come from the engine when level 1 is Chapter; otherwise the
                    // distinct level-1 items already in the menu give the names.
                    var level1List = menuRoot?.Level1 == ZenvoriaMenuItemTypes.Chapter ? ((IEnumerable<KeyValuePair<string, string>>) CalcEngine.GetChapters()).ToList() : GetKeyValuePair(menuRoot?.GetItemsDistinct(menuRoot.Level1));
                    // The same choice is made for level 2: all building parts from the engine, or
                    // the menu's existing distinct level-2 items.
                    var level2List = menuRoot?.Level2 == ZenvoriaMenuItemTypes.BuildingPart ? CalcEngine.GetAllBuildingParts2(false, true).ToList() : GetKeyValuePair(menuRoot?.GetItemsDistinct(menuRoot.Level2));
                    ReCreateMenu(calculation, menuRoot, level1List, level2List, null, selectCalculationItem);
                }
            }
            else
            {
                // Existing menu names come first and AddMissingPartsByMenuType only appends engine
                // keys that are absent, so names already in the menu win. A null root yields empty
                // lists and the IsUnassigned type, which adds nothing.
                var level1List = GetKeyValuePair(menuRoot?.GetItemsDistinct(menuRoot.Level1));
                AddMissingPartsByMenuType(level1List, menuRoot?.Level1 ?? ZenvoriaMenuItemTypes.IsUnassigned);
                var level2List = GetKeyValuePair(menuRoot?.GetItemsDistinct(menuRoot.Level2));
                AddMissingPartsByMenuType(level2List, menuRoot?.Level2 ?? ZenvoriaMenuItemTypes.IsUnassigned);
                ReCreateMenu(calculation, menuRoot, level1List, level2List, null, selectCalculationItem);
            }
        }

        /// <summary>
        ///  Recreate and update data in menu based on active calculation and calculation items in post
        /// </summary>
        /// <param name="calculation"></param>
        /// <param name="level1Items"></param>
        /// <param name="level2Items"></param>
        public static void ReCreateMenu(ICalculation calculation,
            IEnumerable<KeyValuePair<string, string>> level1Items, IEnumerable<KeyValuePair<string, string>> level2Items)
        {
            // Uses the calculation's own root, no level-3 names and no item to select.
            ReCreateMenu(calculation, calculation.MenuRoot, level1Items, level2Items, null);
        }

        /// <summary>
        ///  Recreate and update data in menu based on active calculation and calculation items in post
        /// </summary>
        /// <param name="calculation"></param>
        /// <param name="menuRoot"></param>
        /// <param name="level1Items"></param>
        /// <param name="level2Items"></param>

        public static void ReCreateMenu(ICalculation calculation, MenuRoot menuRoot,
            IEnumerable<KeyValuePair<string, string>> level1Items, IEnumerable<KeyValuePair<string, string>> level2Items)
        {
            // The cast selects the six-argument overload with no item to select.
            ReCreateMenu(calculation, menuRoot, level1Items, level2Items, null, (ICalculationItem)null);
        }

        /// <summary>
        ///  Recreate and update data in menu based on active calculation and calculation items in post
        /// </summary>
        /// <param name="calculation"></param>
        /// <param name="level1Items"></param>
        /// <param name="level2Items"></param>
        /// <param name="level3Items"></param>
        public static void ReCreateMenu(ICalculation calculation,
            IEnumerable<KeyValuePair<string, string>> level1Items, IEnumerable<KeyValuePair<string, string>> level2Items,
            IEnumerable<KeyValuePair<string, string>> level3Items)
        {
            ReCreateMenu(calculation, calculation.MenuRoot, level1Items, level2Items, level3Items, null);
        }

        /// <summary>
        ///  Recreate and update data in menu based on active calculation and calculation items in post
        /// </summary>
        /// <param name="calculation"></param>
        /// <param name="menuRoot"></param>
        /// <param name="level1Items"></param>
        /// <param name="level2Items"></param>
        /// <param name="level3Items"></param>
        public static void ReCreateMenu(ICalculation calculation, MenuRoot menuRoot, IEnumerable<KeyValuePair<string, string>> level1Items, IEnumerable<KeyValuePair<string, string>> level2Items, IEnumerable<KeyValuePair<string, string>> level3Items)
        {
            ReCreateMenu(calculation, menuRoot, level1Items, level2Items, level3Items, (ICalculationItem)null);
        }

        /// <summary>
        ///  Recreate and update data in menu based on active calculation and calculation items in post
        /// </summary>
        /// <param name="calculation"></param>
        /// <param name="level1Items"></param>
        /// <param name="level2Items"></param>
        /// <param name="level3Items"></param>
        /// <param name="selectCalculationItem"></param>
        public static void ReCreateMenu(ICalculation calculation,
            IEnumerable<KeyValuePair<string, string>> level1Items, IEnumerable<KeyValuePair<string, string>> level2Items,
            IEnumerable<KeyValuePair<string, string>> level3Items, ICalculationItem selectCalculationItem)
        {
            // Uses the calculation's own root; the next overload does all the work.
            ReCreateMenu(calculation, calculation.MenuRoot, level1Items, level2Items, level3Items, selectCalculationItem);
        }

        /// <summary>
        ///  Recreate and update data in menu based on active calculation and calculation items in post
        /// </summary>
        /// <param name="calculation"></param>
        /// <param name="menuRoot"></param>
        /// <param name="level1Items"></param>
        /// <param name="level2Items"></param>
        /// <param name="level3Items"></param>
        /// <param name="selectCalculationItem"></param>
        public static void ReCreateMenu(ICalculation calculation, MenuRoot menuRoot,
            IEnumerable<KeyValuePair<string, string>> level1Items, IEnumerable<KeyValuePair<string, string>> level2Items,
            IEnumerable<KeyValuePair<string, string>> level3Items, ICalculationItem selectCalculationItem)
        {
            // Create root if null
            if (menuRoot == null)
                menuRoot = ZenvoriaMenuRootFactory.ZenvoriaMenuRoot(calculation);
            else
                menuRoot.ClearEdgeCounts();
            // The root is assigned before the walk because GetNameAndNumber reads
            // calculation.MenuRoot for fallback names and the level-3 place check. A reused root
            // has its counts cleared first, so this pass's increments start from zero.
            calculation.MenuRoot = menuRoot;
            // Create menu transactions
            var edges = calculation.GetAllEdgesOrdered();
            // Each accepted edge adds one count to at most one item per level, going down from
            // level 1.
            foreach (var edge in edges)
            {
                var calculationItem = edge.Target;
                // name and number are passed by ref and reused across levels, so each level's
                // lookup overwrites the values left by the level above.
                string name = null;
                var number = default(string);

                // Menu Level 1
                GetNameAndNumber(calculation, level1Items, calculationItem, menuRoot.Level1, ref number, ref name, true);
                // A null number means the item has no part for this level, and the invalid marker
                // excludes it; either way the edge is skipped, so level 1 gates levels 2 and 3.
                if (number == null || number == INVALID_POSTNUMBER_PART)
                    continue;
                // Description items whose level-1 number is empty are dropped rather than listed
                // without a number.
                if (calculationItem is IDescription && string.IsNullOrEmpty(number))
                {
                    continue;
                }
                // GetNameAndNumber sets this placeholder name when no name is found or the lookup
                // throws, so such items stay out of the menu.
                if (number == INVALID_POSTNUMBER_PART || name == "Ukjent navn")
                {
                    continue;
                }
                // Numbers are compared with zeros trimmed so differently padded forms of the same
                // part land on one item.
                var menuItem1 = menuRoot.Items.FirstOrDefault(a => a.Number.TrimZeros() == number.TrimZeros());
                if (menuItem1 == null)
                {
                    try
                    {
                        // Falls back to integer comparison. Convert.ToInt32 throws on the first
                        // non-numeric number it meets, which abandons the whole search; the empty
                        // catch then leaves menuItem1 null, so a new item is created.
                        menuItem1 = menuRoot.Items.FirstOrDefault(a => Convert.ToInt32(a.Number) == Convert.ToInt32(number));
                    }
                    catch
                    {
                    }
                    if (menuItem1 == null)
                    {
                        menuItem1 = ZenvoriaMenuItemFactory.ZenvoriaMenuItem(menuRoot.Level1, name, number, 1);
                        // Items with an empty number go to the top; numbered items are placed by
                        // the root in numbered order.
                        if (string.IsNullOrEmpty(number))
                            menuRoot.Items.Insert(0, menuItem1);
                        else
                            menuRoot.InsertInNumberedOrder(menuItem1);
                    }
                }

                // Is Unassigned, Edge Count
                menuItem1.IsUnassigned = number == null;
                // Counts this edge on its level-1 item; RemoveUnusedMenuItems later prunes by
                // these counts.
                menuItem1.EdgeCount++;
                // The comparison depends only on the selected item and this item's number, so
                // repeated edges for the same item give the same result.
                if (selectCalculationItem != null)
                    menuItem1.IsSelected = selectCalculationItem.GetPostNumberPartValue(menuRoot.Level1) == menuItem1.Number;

                // Menu Level 2
                if (menuItem1 != null && menuRoot.Level2 != ZenvoriaMenuItemTypes.None)
                {
                    // number becomes the level-2 part, or null when the item has none, in which
                    // case levels 2 and 3 are skipped but the level-1 count remains.
                    GetNameAndNumber(calculation, level2Items, calculationItem, menuRoot.Level2, ref number, ref name, true);
                    if (number != null)
                    {
                        // hardcoding of Grunnmur when chapter and building part is selected
                        if (!(menuRoot.Level1 == ZenvoriaMenuItemTypes.BuildingPart &&
                              menuRoot.Level2 == ZenvoriaMenuItemTypes.Floor && menuItem1.Number == BUILDINGPART_GROUND_FOUNDATION && number == "0"))
                        {

                            // hardcoding of OVRIG when chapter and building part is selected
                            if (menuRoot.Level1 == ZenvoriaMenuItemTypes.Chapter &&
                                menuRoot.Level2 == ZenvoriaMenuItemTypes.BuildingPart && string.IsNullOrEmpty(number))
                            {
                                // With chapter over building part, an item lacking a building-part
                                // number gets no entry of its own. It counts toward an existing
                                // sub-item whose number is empty or all zeros, and nothing is
                                // counted when no such sub-item exists.
                                var subItemWithoutNumber = menuItem1.SubItems.FirstOrDefault(a => a.Number.TrimStart('0') == string.Empty);
                                if (subItemWithoutNumber != null)
                                {
                                    subItemWithoutNumber.IsUnassigned = false;
                                    subItemWithoutNumber.EdgeCount++;
                                }

                            }
                            else
                            {
                                // Same two-step matching as level 1: zero-trimmed text first, then
                                // integers, with a non-numeric number ending the integer search.
                                var menuItem2 = menuItem1.SubItems.FirstOrDefault(a => a.Number.TrimZeros() == number.TrimZeros());
                                if (menuItem2 == null)
                                {
                                    try
                                    {
                                        menuItem2 = menuItem1.SubItems.FirstOrDefault(a => Convert.ToInt32(a.Number) == Convert.ToInt32(number));
                                    }                                   
                                    catch
                                    {
                                    }
                                }
                                if (menuItem2 == null)
                                {
                                    // hardcoding to hide elements when grunnmur is selected
                                    if (calculationItem is IDescription && string.IsNullOrEmpty(number) || 
                                        number == "-1" && menuRoot.Level2 != ZenvoriaMenuItemTypes.Floor || name == "Ukjent navn")
                                    {
                                            continue;
                                    } else {
                                        // New level-2 items are only created here, under the
                                        // current level-1 item.
                                        menuItem2 = ZenvoriaMenuItemFactory.ZenvoriaMenuItem(menuRoot.Level2, name, number, 2);
                                        menuItem1.AddSubItem(menuItem2);
                                    }
                                    
                                }
                                menuItem2.IsUnassigned = number == null;
                                menuItem2.EdgeCount++;
                                // Level-2 selection is only updated under a selected level-1 item,
                                // so items under unselected parents keep their previous state.
                                if (selectCalculationItem != null && menuItem1.IsSelected)
                                    menuItem2.IsSelected = selectCalculationItem.GetPostNumberPartValue(menuRoot.Level2) == menuItem2.Number;

                                // Menu Level 3
                                if (menuItem2 != null)
                                {
                                    // Level 3 is built only when its type is Place or Floor; other
                                    // level-3 types add nothing.
                                    if (menuRoot.Level3 == ZenvoriaMenuItemTypes.Place || menuRoot.Level3 == ZenvoriaMenuItemTypes.Floor)
                                    {
                                        GetNameAndNumber(calculation, level3Items, calculationItem, menuRoot.Level3, ref number, ref name, true);

                                        if (number != null)
                                        {
                                            // The count goes to whatever item AddSubItem returns,
                                            // which need not be the new instance.
                                            var menuItem3 = ZenvoriaMenuItemFactory.ZenvoriaMenuItem(menuRoot.Level3, name, number, 3);
                                            menuItem3 = menuItem2.AddSubItem(menuItem3);
                                            menuItem3.IsUnassigned = false;
                                            menuItem3.EdgeCount++;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The All item's counts come from the full edge list rather than from the per-edge
            // loop above.
            var menuItemAll = menuRoot.Items.FirstOrDefault(a => a.Type == ZenvoriaMenuItemTypes.All);
            if (menuItemAll != null)
                UpdateEdgeCounts(edges, menuItemAll);

            // Without an item to select, the first top-level item is selected only when nothing is
            // current yet.
            if (selectCalculationItem == null && menuRoot.Items.Any() && menuRoot.CurrentItem == null)
                menuRoot.Items[0].IsSelected = true;

            // Pruning runs after all counts are final, since it decides by EdgeCount.
            RemoveUnusedMenuItems(menuRoot);

            //3. Update calculation
            calculation.MenuRoot = menuRoot;
        }

        /// <summary>
        /// Prunes by the counts from the rebuild. Numbered top items with edges drop floor
        /// sub-items that have no number and no edges. Unnumbered top items are removed when they
        /// have no edges; otherwise all their zero-count sub-items are removed. Numbered top items
        /// with a zero count stay. Removals are collected first because changing Items while
        /// enumerating it throws.
        /// </summary>
        private static void RemoveUnusedMenuItems(MenuRoot menuRoot)
        {
            var ltoRemove = new List<MenuItem>();
            foreach (var item1 in menuRoot.Items)
            {
                if (item1.Number != null)
                {
                    if (item1.EdgeCount != 0)
                    {
                        item1.SubItems.RemoveAll(a => a.Number == null && a.EdgeCount == 0 && a.Type == ZenvoriaMenuItemTypes.Floor);
                        item1.SendZenvoriaSubMenuItemsPropertyChanged();
                    }
                }
                if (item1.Number == null)
                {
                    if (item1.EdgeCount == 0)
                        ltoRemove.Add(item1);
                    else
                    {
                        item1.SubItems.RemoveAll(a => a.EdgeCount == 0);
                        item1.SendZenvoriaSubMenuItemsPropertyChanged();
                    }
                }
            }
            foreach (var item in ltoRemove)
            {
                menuRoot.Items.Remove(item);
            }
        }

        /// <summary>
        /// Adds engine entries only for building part, chapter and floor types; any other type
        /// leaves the list unchanged.
        /// </summary>
        private void AddMissingPartsByMenuType(List<KeyValuePair<string, string>> list, ZenvoriaMenuItemTypes type)
        {
            if (type == ZenvoriaMenuItemTypes.BuildingPart)
                AddMissingParts(list, CalcEngine.GetAllBuildingParts2(false, true));
            else if (type == ZenvoriaMenuItemTypes.Chapter)
                AddMissingParts(list, CalcEngine.GetChapters().ToList());
            else if (type == ZenvoriaMenuItemTypes.Floor)
                AddMissingParts(list, GetFloors());
        }

        /// <summary>
        /// Sets the All item's count to the total number of edges. Each sub-item's count is set to
        /// the edges AccountPlanMatch accepts, using level-1 matching for sub-items without a
        /// parent and level-2 matching with the parent's type and number otherwise. The edge
        /// sequence is enumerated once for the total and once per sub-item.
        /// </summary>
        private static void UpdateEdgeCounts(IEnumerable<ICalculationEdge> allEdges, MenuItem menuItemAll)
        {
            menuItemAll.EdgeCount = allEdges.Count();
            foreach (var subItem in menuItemAll.SubItems)
            {
                subItem.EdgeCount = 0;
                if (subItem.Parent == null)
                    subItem.EdgeCount = allEdges.Count(ca => AccountPlanMatch.Level1Match(subItem.Type, subItem.Number, ca));
                else
                    subItem.EdgeCount = allEdges.Count(ca => AccountPlanMatch.Level2Match(subItem.Parent.Type, subItem.Type, subItem.Parent.Number, subItem.Number, ca));
            }
        }

        /// <summary>
        /// Resolves one level's number and display name for an item. A null part sets number to
        /// null and name to empty. Otherwise number is the part value, with zeros stripped when
        /// requested, and the name comes from the supplied list or, for a null list, from the
        /// menu's distinct items of that type, matched on trimmed zeros. Failing that, the menu's
        /// type name is used. Any exception sets the placeholder name and leaves number as it was.
        /// </summary>
        private static void GetNameAndNumber(ICalculation calculation,
            IEnumerable<KeyValuePair<string, string>> items, ICalculationItem calculationItem, ZenvoriaMenuItemTypes menuType, ref string number, ref string name, bool stripZeros)
        {
            try
            {
                // Only whether the part is null matters here; the out value is not used.
                int dummy;
                if (calculationItem.GetPostNumberPart(menuType, out dummy) == null)
                {
                    number = null;
                    name = string.Empty;
                }
                else
                {
                    var partNumber = calculationItem.GetPostNumberPartValue(menuType, stripZeros);
                    number = partNumber;
                    if (items != null)
                    {
                        // A default KeyValuePair has a null key, so a missing match falls into the
                        // else branch; an entry with an empty key is treated as missing too.
                        var val = items.FirstOrDefault(a => a.Key.TrimZeros() == partNumber.TrimZeros());
                        if (!string.IsNullOrEmpty(val.Key))
                        {
                            name = val.Value;
                        }
                        else
                        {
                            // A place part of "0" when level 3 is Place counts as no place: number
                            // becomes null, name empty, and the return skips the suffix step
                            // below.
                            if (menuType == ZenvoriaMenuItemTypes.Place &&
                                calculation.MenuRoot.Level3 == ZenvoriaMenuItemTypes.Place && number == "0") {
                                number = null;
                                name = string.Empty;
                                return;
                            }
                            else
                                name = calculation.MenuRoot?.GetMenuItemTypeName(menuType);
                        }
                    }
                    else
                    {
                        // Reads calculation.MenuRoot, which the static rebuild assigns before the
                        // edge walk.
                        var val = calculation.MenuRoot.GetItemsDistinct(menuType).FirstOrDefault(a => a.NumberTrimmed == partNumber.TrimZeros());
                        if (val != null)
                            name = val.Name;
                        else
                        {
                            if (menuType == ZenvoriaMenuItemTypes.Place &&
                                calculation.MenuRoot.Level3 == ZenvoriaMenuItemTypes.Place && number == "0") {
                                number = null;
                                name = string.Empty;
                                return;
                            }
                            else
                                name = calculation.MenuRoot?.GetMenuItemTypeName(menuType);
                        }
                    }
                    // A null number gets a suffix on its name. An empty name becomes the
                    // placeholder string that the rebuild checks before skipping the item.
                    if (number == null)
                        name = name + "-Ikke definert";
                    else if (string.IsNullOrEmpty(name))
                        name = "Ukjent navn";
                }
            }
            catch
            {
                name = "Ukjent navn";
            }
        }

        /// <summary>
        /// Appends only parts whose key is absent from the list, keeping existing names; the check
        /// uses exact keys, unlike the zero-trimmed matching elsewhere. Each check sees parts added
        /// earlier in the loop, so a key repeated in parts is added once.
        /// </summary>
        private static void AddMissingParts(List<KeyValuePair<string, string>> level1List,
            IEnumerable<KeyValuePair<string, string>> parts)
        {
            foreach (var part in parts.Where(part => level1List.All(a => (a.Key != part.Key))))
            {
                level1List.Add(new KeyValuePair<string, string>(part.Key, part.Value));
            }
        }

        /// <summary>
        /// Pairs each item's number with its name; null input gives an empty list, so callers can
        /// pass a null-conditional result directly.
        /// </summary>
        private static List<KeyValuePair<string, string>> GetKeyValuePair(IEnumerable<MenuItem> items)
        {
            var list = new List<KeyValuePair<string,string>>();
            if (items == null)
                return list;
            list.AddRange(items.Select(item => new KeyValuePair<string, string>(item.Number, item.Name)));
            return list;
        }

        /// <summary>
        /// Builds floor keys from -max up to max - 1, all with the same name; with the default 10
        /// that is -10 through 9, twenty entries.
        /// </summary>
        private static List<KeyValuePair<string, string>> GetFloors(int max = 10)
        {
            var list = new List<KeyValuePair<string, string>>();
            for (int i = -max; i < max; i++)
            {
                list.Add(new KeyValuePair<string, string>(i.ToString(), "Etasje"));
            }
            return list;
        }
    }
}
