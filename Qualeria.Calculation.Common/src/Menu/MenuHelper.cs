/*
 * Builds and maintains a menu tree of up to three levels, whose level types such as building part,
 * chapter or floor come from the menu root, and keeps item edge counts in line with the
 * calculation's edges. CreateMenuItemsForEdges reads each edge target's three level numbers and
 * passes them to CreateMenuItemsForGivenNumbers, which finds or creates each level's item and then
 * recounts. UpdateEdgeCount and UpdateAllEdgeCount count through AccountPlanMatch; the All item
 * receives the total and the Unassigned item the total minus the level 1 counts. Shared state is
 * only the menu root, items and number format passed in.
 */
using Qualeria.Calculation.Common.Engine;
using Qualeria.Calculation.Common.Extensions;
using Qualeria.Calculation.Common.Fast.DTOs;
using Qualeria.Calculation.Common.Format;
using Qualeria.Calculation.Common.Interfaces;
using Qualeria.Calculation.Common.Utils;
using Qualeria.Utilities;
using QuickGraph;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Qualeria.Calculation.Common.Menu
{
    /// <summary>
    /// Every method is static and changes only the menu root, items, number format and edges passed
    /// to it, in place; the class holds nothing but one constant.
    /// </summary>
    public class MenuHelper
    {
        #region details

        /// <summary>
        /// When a level number equals this value and no item is found for it,
        /// CreateMenuItemsForGivenNumbers creates nothing for that level, so that level and every
        /// deeper one stay unresolved.
        /// </summary>
        public const string INVALIDPOSTNUMBERPART = "-9";

        #endregion

        #region factory methods

        /// <summary>
        /// Fixes the layout to building part, then floor, with no third level, and appends parts to
        /// the caller's number format, so nf is changed in place. Both level parts here get a
        /// maximum length of 3, since only a chapter level is limited to 2 digits.
        /// </summary>
        public static MenuRoot CreateMenuForEmptyCalculation(NumberFormat nf)
        {
            MenuRoot menu = new MenuRoot()
            {
                Level1 = ZenvoriaMenuItemTypes.BuildingPart,
                Level1Name = "BuildingPart",
                Level2 = ZenvoriaMenuItemTypes.Floor,
                Level2Name = "Floor",
                Level3 = ZenvoriaMenuItemTypes.IsUnassigned,
                Level3Name = string.Empty,
            };
            // create seriesNumberFormat file part
            nf.Parts.Add(new NumberFormatPart()
            {
                Type = menu.Level1.ConvertToNumberFormatType(),
                Name = menu.Level1Name,
                IsNumeric = true,
                MaxLength = menu.Level1 == ZenvoriaMenuItemTypes.Chapter ? 2 : 3,
                MinLength = 1,
            });
            // With the literal layout above this condition holds, so three parts are appended in
            // total: building part, floor and series.
            if (menu.Level2 != ZenvoriaMenuItemTypes.IsUnassigned)
            {
                nf.Parts.Add(new NumberFormatPart()
                {
                    Type = menu.Level2.ConvertToNumberFormatType(),
                    Name = menu.Level2Name,
                    IsNumeric = true,
                    MaxLength = menu.Level2 == ZenvoriaMenuItemTypes.Chapter ? 2 : 3,
                    MinLength = 1,
                });
            }
            // The series part is appended after the level parts, so it ends up last in the added
            // block.
            nf.Parts.Add(new NumberFormatPart()
            {
                Type = NumberFormatType.Series,
                Name = "Hovedløpenr",
                IsNumeric = true,
                MaxLength = 3,
                MinLength = 1
            });
            // ALLE
            MenuItem all = ZenvoriaMenuItemFactory.ZenvoriaMenuItem(ZenvoriaMenuItemTypes.All, "Alle", "-1", 1);
            // The new root starts with a single All item numbered "-1"; with only this item
            // present, AddEmptyMenuItem would number a new top-level item 0 (-1 + 1).
            menu.Items.Add(all);
            return menu;
        }

        /// <summary>
        /// Puts newItem under parent, or at top level when parent is null, and returns the item
        /// that actually sits in the tree, which may be an existing one. Whatever is returned gets
        /// Level one above the parent's (1 at top level) and is selected and expanded, even when it
        /// was already present.
        /// </summary>
        public static MenuItem AddMenuItem(MenuRoot menuRoot, MenuItem parent, MenuItem newItem, bool extendedSorting = false)
        {
            MenuItem res = newItem;
            if (parent == null)
            {
                // Top-level items are unique by Number: a match is reused and newItem is dropped,
                // so its name and other values are not applied.
                MenuItem mi = menuRoot.Items.FirstOrDefault(c => c.Number == newItem.Number);
                if (mi == null)
                {
                    // New top-level items go in numbered order rather than at the end;
                    // extendedSorting is passed through unchanged.
                    menuRoot.InsertInNumberedOrder(newItem, extendedSorting);
                }
                else
                {
                    res = mi;
                }
            }
            else
            {
                // For nested items the parent handles duplicates, and its return value is used
                // rather than newItem.
                res = parent.AddSubItem(newItem);
            }
            // Example: a parent at Level 2 gives the result Level 3.
            res.Level = (parent?.Level ?? 0) + 1;
            res.IsSelected = true;
            res.IsExpanded = true;
            return res;
        }

        /// <summary>
        /// Recounts edges for the listed items and all their descendants. The All item gets the
        /// total edge count; the Unassigned item gets the total minus the sum over Level 1 items,
        /// e.g. 10 edges with Level 1 counts 4 and 3 leave 3. Only Level 1 items feed that sum, so
        /// sub-items in the same list are not counted twice. A null list returns at once; allEdges
        /// is enumerated again for every item and descendant.
        /// </summary>
        public static void UpdateEdgeCount(IEnumerable<ICalculationEdge> allEdges, IEnumerable<MenuItem> menuItems)
        {
            if (menuItems == null)
            {
                return;
            }
            MenuItem allItem = null;
            int editedCount = 0;
            // Taken before the loop so one sub-item change notification can be raised after all
            // counts are set.
            var lastOrDefault = menuItems.LastOrDefault();
            foreach (var item in menuItems)
            {
                // An exception while handling one item is ignored and the loop moves on, so the
                // remaining items are still counted.
                try
                {
                    if (item == null)
                    {
                        continue;
                    }
                    switch (item.Type)
                    {
                        case ZenvoriaMenuItemTypes.All:
                            item.EdgeCount = allEdges.Count();
                            // continue skips both the recursive recount and the Level 1 sum, so
                            // All never enters the unassigned subtraction.
                            continue;
                        case ZenvoriaMenuItemTypes.Unassigned:
                            allItem = item;
                            // Held until the loop ends, because its count depends on every Level 1
                            // count.
                            continue;
                    }
                    UpdateItemCount(item, allEdges);
                    if (item.Level == 1)
                    {
                        editedCount += item.EdgeCount;
                    }
                }
                catch { }
            }
            // update ALL
            if (allItem != null)
            {
                allItem.EdgeCount = allEdges.Count() - editedCount;
            }
            if (lastOrDefault != null)
            {
                lastOrDefault.SendZenvoriaSubMenuItemsPropertyChanged();
            }
        }

        /// <summary>
        /// Counts the edges that AccountPlanMatch.LevelMatch assigns to this item, then does the
        /// same for every descendant.
        /// </summary>
        private static void UpdateItemCount(MenuItem item, IEnumerable<ICalculationEdge> allEdges)
        {
            // update count
            item.EdgeCount = allEdges.Count(ca => AccountPlanMatch.LevelMatch(item, ca));
            UpdateSubItems(item, allEdges);
        }

        /// <summary>
        /// Depth-first over the subtree; each descendant scans all edges again, so the cost grows
        /// with items times edges. Items without sub-items end the recursion.
        /// </summary>
        private static void UpdateSubItems(MenuItem item, IEnumerable<ICalculationEdge> allEdges)
        {
            if (!item.HasSubItems)
            {
                return;
            }
            foreach (var subItem in item.SubItems)
            {
                // update count
                subItem.EdgeCount = allEdges.Count(ca => AccountPlanMatch.LevelMatch(subItem, ca));
                UpdateSubItems(subItem, allEdges);
            }
        }

        #endregion factory methods

        #region handle building parts

        /// <summary>
        /// Returns a list with at most one item: empty when buildingPartNumber is not a key of all
        /// building parts, otherwise the item AddMenuItem leaves in the tree, which at top level
        /// may be an existing item with the same code.
        /// </summary>
        public static List<MenuItem> AddBuildingParts(ICalculationEngine calcEngine, MenuRoot menuRoot, MenuItem parent, string buildingPartNumber, bool selectSingle = false)
        {
            List<MenuItem> addedBuildingParts = new List<MenuItem>();
            IDictionary<string, CodeNameItem> allBuildingParts = calcEngine.GetAllBuildingParts(false, true);
            if (allBuildingParts.ContainsKey(buildingPartNumber))
            {
                CodeNameItem codename = allBuildingParts[buildingPartNumber];
                // Name and number come from the lookup entry's text and code.
                MenuItem hmi = ZenvoriaMenuItemFactory.ZenvoriaMenuItem(ZenvoriaMenuItemTypes.BuildingPart, codename.Text, codename.Code, 1);
                hmi = AddMenuItem(menuRoot, parent, hmi);
                addedBuildingParts.Add(hmi);
            }
            return addedBuildingParts;
        }

        /// <summary>
        /// Builds detached items, one per entry of the engine's setting-based building part list,
        /// without adding any to a menu.
        /// </summary>
        public static List<MenuItem> GetBuildingPartList(ICalculationEngine calcEngine)
        {
            List<MenuItem> bpMenuItemList = new List<MenuItem>();
            var allBuildingParts = calcEngine.GetBuildingPartsBySetting(false);
            foreach (var item in allBuildingParts)
            {
                MenuItem mi = ZenvoriaMenuItemFactory.ZenvoriaMenuItem(ZenvoriaMenuItemTypes.BuildingPart, item.Value.Text, item.Value.Code, 1);
                bpMenuItemList.Add(mi);
            }
            return bpMenuItemList;
        }

        /// <summary>
        /// Returns at most one item. chapterNumber must parse as an invariant-culture integer equal
        /// to a chapter code, otherwise the list is empty; e.g. "5" and "05" both find chapter 5.
        /// </summary>
        public static List<MenuItem> AddChapters(IEnumerable<ILookupValue> chapters, MenuRoot menuRoot, MenuItem parent, string chapterNumber, bool selectSingle = false)
        {
            List<MenuItem> addedChapters = new List<MenuItem>();
            bool parsedChapter = int.TryParse(chapterNumber, NumberStyles.Integer, CultureInfo.InvariantCulture, out int chapterCode);
            ILookupValue chapter = parsedChapter ? chapters.FirstOrDefault(t => t.Code == chapterCode) : null;
            if (chapter != null)
            {
                // Codes are padded to two digits (5 becomes "05", 12 stays "12"), except -1, which
                // keeps "-1" and makes the item an All item instead of a chapter.
                string code = chapter.Code == -1 ? "-1" : chapter.Code.ToString("D2", CultureInfo.InvariantCulture);
                string name = chapter.Name;
                if (code.Length == 3 && code[0] == '0')
                {
                    code = code.Substring(1);
                }
                MenuItem mi = ZenvoriaMenuItemFactory.ZenvoriaMenuItem(code == "-1" ? ZenvoriaMenuItemTypes.All : ZenvoriaMenuItemTypes.Chapter, name, code, 1);
                mi = AddMenuItem(menuRoot, parent, mi);
                addedChapters.Add(mi);
            }
            return addedChapters;
        }

        /// <summary>
        /// Builds detached chapter items for picking, skipping null entries and entries with an
        /// empty name; codes are padded to two digits, e.g. 7 becomes "07".
        /// </summary>
        public static List<MenuItem> GetChapterList(IEnumerable<ILookupValue> chapters)
        {
            List<MenuItem> chapterList = new List<MenuItem>();
            foreach (var chapter in chapters)
            {
                if (chapter != null)
                {
                    string name = chapter.Name;
                    if (!string.IsNullOrEmpty(name))
                    {
                        string code = chapter.Code.ToString("D2", CultureInfo.InvariantCulture);
                        MenuItem mi = ZenvoriaMenuItemFactory.ZenvoriaMenuItem(ZenvoriaMenuItemTypes.Chapter, chapter.Name, code, 1);
                        chapterList.Add(mi);
                    }
                }
            }
            return chapterList;
        }

        #endregion handle building parts

        #region create menus

        public static void CreateMenuItemsForEdges(FastCalculation calculation, ICalculationEngine engine, IEnumerable<ILookupValue> chapters, IEnumerable<ICalculationEdge> newEdges)
        {
            // Uses the calculation's own menu root.
            CreateMenuItemsForEdges(calculation, engine, chapters, calculation.CalculationSettings.MenuRoot, newEdges);
        }

        /// <summary>
        /// For every edge whose target carries level numbers, makes sure the matching menu items
        /// exist. Null edges and targets without numbers are skipped, and the numbers written back
        /// through ref are discarded. Each call into CreateMenuItemsForGivenNumbers can also
        /// recount edges, so that work repeats once per edge.
        /// </summary>
        public static void CreateMenuItemsForEdges(FastCalculation calculation, ICalculationEngine engine, IEnumerable<ILookupValue> chapters, MenuRoot menuRoot, IEnumerable<ICalculationEdge> newEdges)
        {
            if (newEdges == null)
            {
                return;
            }
            foreach (var edge in newEdges)
            {
                if (edge?.Target is ICalculationItemWithNumber cin)
                {
                    string level1Number = cin.Level1Number;
                    string level2Number = cin.Level2Number;
                    string level3Number = cin.Level3Number;
                    CreateMenuItemsForGivenNumbers(calculation, engine, chapters, menuRoot, ref level1Number, ref level2Number, ref level3Number);
                }
            }
        }

        /// <summary>
        /// Single-edge form of the loop above; an edge without a numbered target leaves the menu
        /// unchanged.
        /// </summary>
        public static void CreateMenuItemsForEdge(FastCalculation calculation, ICalculationEngine engine, IEnumerable<ILookupValue> chapters, MenuRoot menuRoot, ICalculationEdge edge)
        {
            if (!(edge?.Target is ICalculationItemWithNumber cin))
            {
                return;
            }
            string level1Number = cin.Level1Number;
            string level2Number = cin.Level2Number;
            string level3Number = cin.Level3Number;
            CreateMenuItemsForGivenNumbers(calculation, engine, chapters, menuRoot, ref level1Number, ref level2Number, ref level3Number);
        }

        /// <summary>
        /// Resolves or creates the menu path for up to three level numbers, recounts edges,
        /// optionally selects the deepest item found, and writes the numbers of the resolved items
        /// back through the ref parameters. Each level is handled only if the level above resolved
        /// and the root defines that level. requireLevel2Number is passed to the creation of both
        /// level 2 and level 3 items.
        /// </summary>
        public static bool CreateMenuItemsForGivenNumbers(FastCalculation calculation, ICalculationEngine engine, IEnumerable<ILookupValue> chapters, MenuRoot menuRoot, ref string level1Number, ref string level2Number, ref string level3Number, bool selectNode = false, bool requireLevel2Number = true)
        {
            MenuItem menuLevel1 = null;
            MenuItem menuLevel2 = null;
            MenuItem menuLevel3 = null;
            // Falls back to the calculation's root, and when that is null too, to a fresh root
            // built from the calculation's type settings, used only within this call.
            MenuRoot selectedMenuRoot = menuRoot ?? calculation.CalculationSettings.MenuRoot;
            if (selectedMenuRoot == null)
            {
                selectedMenuRoot = ZenvoriaMenuRootFactory.ZenvoriaMenuRoot(calculation.CalculationSettings.Type, calculation.CalculationSettings.SubType, calculation.CalculationSettings.StandardCodeType);
            }
            if (!string.IsNullOrEmpty(level1Number))
            {
                // Looks up by the configured level 1 type first, then by number alone.
                menuLevel1 = selectedMenuRoot.GetZenvoriaMenuItem(selectedMenuRoot.Level1, level1Number);
                if (menuLevel1 == null)
                {
                    menuLevel1 = selectedMenuRoot.GetZenvoriaMenuItemLevel1(level1Number);
                }
            }
            // A missing level 1 item is created unless the number is the invalid marker; an empty
            // number also reaches creation, and CreateLevel1MenuItem decides what to do with it.
            if (menuLevel1 == null && level1Number != INVALIDPOSTNUMBERPART)
            {
                // the wanted item does not exist. Create it.
                menuLevel1 = CreateLevel1MenuItem(calculation, engine, chapters, selectedMenuRoot, level1Number);
            }
            if (menuLevel1 != null && selectedMenuRoot.Level2 != ZenvoriaMenuItemTypes.IsUnassigned)
            {
                // Floors default to floor "1" when no number is given, and since the parameter is
                // ref this default reaches the caller.
                if (string.IsNullOrEmpty(level2Number) && selectedMenuRoot.Level2 == ZenvoriaMenuItemTypes.Floor)
                {
                    level2Number = "1";
                }
                if (!string.IsNullOrEmpty(level2Number)) 
                {
                    menuLevel2 = selectedMenuRoot.GetZenvoriaMenuItem(selectedMenuRoot.Level2, level2Number, selectedMenuRoot.Level1, level1Number);
                }
                // An empty number can still reach creation here when the level is not a floor;
                // with requireLevel2Number set, CreateLevelXMenuItem then returns null and the
                // path stops at level 1.
                if (menuLevel2 == null && level2Number != INVALIDPOSTNUMBERPART)
                {
                    // the wanted item does not exist, create it
                    menuLevel2 = CreateLevelXMenuItem(calculation, engine, chapters, selectedMenuRoot, level2Number, selectedMenuRoot.Level2, selectedMenuRoot.Level2Name, menuLevel1, requireLevel2Number);
                }
            }
            // Level 3 follows the same rules as level 2, one step deeper.
            if (menuLevel2 != null && selectedMenuRoot.Level3 != ZenvoriaMenuItemTypes.IsUnassigned)
            {
                if (string.IsNullOrEmpty(level3Number) && selectedMenuRoot.Level3 == ZenvoriaMenuItemTypes.Floor)
                {
                    level3Number = "1";
                }
                if (!string.IsNullOrEmpty(level3Number)) 
                {
                    menuLevel3 = selectedMenuRoot.GetZenvoriaMenuItem(selectedMenuRoot.Level3, level3Number, level2Number, level1Number);
                }
                if (menuLevel3 == null && level3Number != INVALIDPOSTNUMBERPART)
                {
                    // the wanted item does not exist, create it
                    menuLevel3 = CreateLevelXMenuItem(calculation, engine, chapters, selectedMenuRoot, level3Number, selectedMenuRoot.Level3, selectedMenuRoot.Level3Name, menuLevel2, requireLevel2Number);
                }
            }
            if (menuLevel1 != null)
            {
                // Recounts the top-level items together with their direct sub-items; deeper items
                // are still recounted through the recursion in UpdateEdgeCount.
                IEnumerable<MenuItem> allmenus = selectedMenuRoot.Items.Union(selectedMenuRoot.Items.SelectMany(i => i.SubItems));
                // Only the root's direct out edges count, leaving out those whose target item type
                // is 'R'; ToArray keeps the repeated per-item scans from re-running this filter.
                UpdateEdgeCount(calculation.Root.OutEdges.Where(ca => ca.Target.ItemType != 'R').ToArray(), allmenus);
            }
            // Selects the deepest resolved item, expands its ancestors and makes it the root's
            // current item; e.g. with levels 1 and 2 resolved but not 3, the level 2 item is
            // selected and its level 1 parent expanded.
            if (selectNode)
            {
                if (menuLevel3 != null)
                {
                    if (menuLevel3.Parent?.Parent != null)
                    {
                        menuLevel3.Parent.Parent.IsExpanded = true;
                    }
                    if (menuLevel3.Parent != null)
                    {
                        menuLevel3.Parent.IsExpanded = true;
                    }
                    menuLevel3.IsSelected = true;
                    selectedMenuRoot.CurrentZenvoriaMenuItem = menuLevel3;
                }
                else if (menuLevel2 != null)
                {
                    if (menuLevel2.Parent != null)
                    {
                        menuLevel2.Parent.IsExpanded = true;
                    }
                    menuLevel2.IsSelected = true;
                    selectedMenuRoot.CurrentZenvoriaMenuItem = menuLevel2;
                }
                else if (menuLevel1 != null)
                {
                    menuLevel1.IsSelected = true;
                    selectedMenuRoot.CurrentZenvoriaMenuItem = menuLevel1;
                }
            }
            if (menuLevel1 != null)
            {
                // The ref parameters end up holding the numbers of the items actually in the tree,
                // which can differ from the input.
                level1Number = menuLevel1.Number;
            }
            if (menuLevel2 != null)
            {
                level2Number = menuLevel2.Number;
                // Items left without a parent link get one here, so later counts and lookups that
                // walk upward through Parent work.
                if (menuLevel2.Parent == null)
                {
                    menuLevel2.Parent = menuLevel1;
                }
                if (menuLevel3 != null)
                {
                    level3Number = menuLevel3.Number;
                    if (menuLevel3.Parent == null)
                    {
                        menuLevel3.Parent = menuLevel2;
                    }
                }
            }
            // Success is judged against the root's current selection depth: if a current level 3
            // number exists, level 3 must have resolved; else if a current level 2 number exists,
            // level 2 must have; otherwise level 1 suffices.
            if (!string.IsNullOrEmpty(selectedMenuRoot.GetCurrentLevel3Number()))
            {
                return (menuLevel3 != null);
            }
            if (!string.IsNullOrEmpty(selectedMenuRoot.GetCurrentLevel2Number()))
            {
                return (menuLevel2 != null);
            }
            return (menuLevel1 != null);
        }

        /// <summary>
        /// Creates a level 2 or 3 item of the given type under parent. With requireLevelXNumber
        /// set, an empty number or one that parses to zero ("0", "00") gives null and nothing is
        /// added. The parse here uses the current culture.
        /// </summary>
        private static MenuItem CreateLevelXMenuItem(FastCalculation calculation, ICalculationEngine engine, IEnumerable<ILookupValue> chapters, MenuRoot menuRoot, string number, ZenvoriaMenuItemTypes typeToAdd, string typeNameToAdd, MenuItem parent, bool requireLevelXNumber = false)
        {
            bool parsed = int.TryParse(number, out int x);
            if (requireLevelXNumber)
            {
                if (string.IsNullOrEmpty(number) || (parsed && x == 0))
                {
                    return null;
                }
            }
            switch (typeToAdd)
            {
                case ZenvoriaMenuItemTypes.BuildingPart:
                    {
                        // Building parts and chapters are looked up by number; an unknown number
                        // gives null.
                        return AddBuildingParts(engine, menuRoot, parent, number).FirstOrDefault();
                    }
                case ZenvoriaMenuItemTypes.Chapter:
                    {
                        return AddChapters(chapters, menuRoot, parent, number, true).FirstOrDefault();
                    }
                case ZenvoriaMenuItemTypes.Floor:
                    {
                        // This default matters only when a number is not required, since otherwise
                        // an empty number has already returned null.
                        if (string.IsNullOrEmpty(number))
                        {
                            number = "1";
                        }
                        number = StringUtils.TrimZeros(number);
                        // create empty Floor item
                        MenuItem menuItem = ZenvoriaMenuItemFactory.ZenvoriaMenuItem(typeToAdd, "Etasje", number, 1);
                        // Added straight to the parent rather than through AddMenuItem, so Level,
                        // selection and expansion are not set here. parent must not be null; both
                        // callers pass an item that has already resolved.
                        parent.AddSubItem(menuItem);
                        return menuItem;
                    }
                default:
                    // Other types get an empty item numbered after its siblings; number is not
                    // used for them.
                    return AddEmptyMenuItem(calculation, menuRoot, typeToAdd, string.Empty, parent);
            }
        }

        /// <summary>
        /// Creates a top-level item for the root's level 1 type: chapters and building parts by
        /// lookup of level1Number, which can give null; any other type gets an empty item numbered
        /// after the existing top-level items, ignoring level1Number.
        /// </summary>
        private static MenuItem CreateLevel1MenuItem(FastCalculation calculation, ICalculationEngine engine, IEnumerable<ILookupValue> chapters, MenuRoot menuRoot, string level1Number)
        {
            if (menuRoot.Level1 == ZenvoriaMenuItemTypes.Chapter)
            {
                return AddChapters(chapters, menuRoot, null, level1Number, true).FirstOrDefault();
            }
            else if (menuRoot.Level1 == ZenvoriaMenuItemTypes.BuildingPart)
            {
                return AddBuildingParts(engine, menuRoot, null, level1Number).FirstOrDefault();
            }
            return AddEmptyMenuItem(calculation, menuRoot, menuRoot.Level1, string.Empty);
        }

        #endregion create menus

        #region handle empty

        /// <summary>
        /// Creates an item with the given type and name, numbers it from the number format,
        /// attaches it under parent or at the top level, and selects it.
        /// </summary>
        public static MenuItem AddEmptyMenuItem(FastCalculation calculation, MenuRoot menuRoot, ZenvoriaMenuItemTypes type, string name, MenuItem parent = null)
        {
            MenuItem emptyMenuItem = ZenvoriaMenuItemFactory.ZenvoriaMenuItem(type, name);
            emptyMenuItem.Parent = parent;
            if (parent == null)
            {
                // Only top-level items get a Level here; nested items get none from this method.
                emptyMenuItem.Level = 1;
            }
            // get number from numberformat
            NumberFormatPart format = calculation.CalculationSettings.NumberFormat.Parts.FirstOrDefault(p => (p.Type.ConvertToMenuItemType() == type));
            if (format != null && format.IsNumeric)
            {
                int maxNumber;
                if (parent != null)
                {
                    // The next number is one above the highest sibling: siblings 1, 2 and 5 give
                    // "6", and no siblings give "1". Every sibling's number must be an integer,
                    // since NumberAsInt.Value is read for each.
                    maxNumber = (parent.SubItems.Select(i => i.NumberAsInt.Value).DefaultIfEmpty(0).Max());
                }
                else
                {
                    // At top level the All item's -1 takes part, so a root holding only it yields
                    // "0"; the root needs at least one item, since Max over an empty sequence
                    // throws.
                    maxNumber = menuRoot.Items.Max(i => i.NumberAsInt.Value);
                }
                emptyMenuItem.Number = (maxNumber + 1).ToString(CultureInfo.InvariantCulture);
            }
            if (parent == null)
            {
                // Top-level items are added with Add, not the numbered-order insert that
                // AddMenuItem uses.
                menuRoot.Add(emptyMenuItem);
            }
            else
            {
                parent.AddSubItem(emptyMenuItem);
            }
            emptyMenuItem.IsSelected = true;
            return emptyMenuItem;
        }

        #endregion handle empty

        #region  handle edge counts

        public static void RefreshEdgeCounts(MenuRoot menuRoot, ICalculationItem item, IEnumerable<ICalculationEdge> allEdges)
        {
            // Single-item form of the overload below.
            RefreshEdgeCounts(menuRoot, new List<ICalculationItem>() { item }, allEdges);
        }

        /// <summary>
        /// Recounts only the menus the given items touch: for each numbered item, the top-level
        /// item whose number equals the item's level 1 number part plus its direct sub-items, and
        /// finally the All item. Items without numbers and numbers with no menu item are skipped.
        /// </summary>
        public static void RefreshEdgeCounts(MenuRoot menuRoot, IEnumerable<ICalculationItem> items, IEnumerable<ICalculationEdge> allEdges)
        {
            var menus = new List<MenuItem>();
            foreach (ICalculationItem ci in items)
            {
                if (ci is ICalculationItemWithNumber icin)
                {
                    string number = NumberTool.GetPostNumberPartValue(icin, menuRoot.Level1, false, false);
                    MenuItem menuItem = menuRoot.Items.FirstOrDefault(i => i.Number == number);
                    if (menuItem != null)
                    {
                        // A top-level item is collected once even when several items map to it;
                        // duplicates are detected by number and name together.
                        if (!menus.Any(i => i.Number == menuItem.Number && i.Name == menuItem.Name))
                        {
                            menus.Add(menuItem);
                            menus.AddRange(menuItem.SubItems);
                        }
                    }
                }
            }
            MenuItem allMenu = menuRoot.Items.FirstOrDefault(i => i.Type == ZenvoriaMenuItemTypes.All);
            if (allMenu != null)
            {
                menus.Add(allMenu);
            }
            // Deeper descendants are recounted by UpdateEdgeCount's recursion; the Unassigned item
            // changes only if it is among the collected menus.
            UpdateEdgeCount(allEdges, menus);
        }

        /// <summary>
        /// Recounts every item from the root down with level-specific matchers. Level must be 1, 2
        /// or 3 and agree with the Parent chain, because level 2 reads the parent's type and number
        /// and level 3 the grandparent's. Each recursive call keeps its own sum, so only items in
        /// the list being walked feed the unassigned remainder; e.g. 20 edges with top-level counts
        /// 8 and 5 give Unassigned 7.
        /// </summary>
        public static void UpdateAllEdgeCount(ICalculation calculation, IEnumerable<MenuItem> menuItems = null)
        {
            if (calculation == null)
            {
                return;
            }
            var menuRoot = calculation.MenuRoot;
            if (menuRoot == null)
            {
                return;
            }
            MenuItem allItem = null;
            var lastOrDefault = menuRoot.Items.LastOrDefault();
            int editedCount = 0;
            // Materialized once per call, so the repeated counts below do not re-enumerate the
            // calculation.
            var allEdges = calculation.GetAllEdgesOrdered().ToArray();
            if (menuItems == null)
            {
                // Without a list, the walk starts at the top-level items.
                menuItems = menuRoot.Items;
            }
            foreach (var item in menuItems)
            {
                if (item != null)
                {
                    switch (item.Type)
                    {
                        case ZenvoriaMenuItemTypes.All:
                            item.EdgeCount = allEdges.Length;
                            break;
                        case ZenvoriaMenuItemTypes.Unassigned:
                            allItem = item;
                            break;
                        default:
                            // first level
                            if (item.Level == 1)
                            {
                                item.EdgeCount = allEdges.Count(ca => AccountPlanMatch.Level1Match(item.Type, item.Number, ca));
                            }
                            // second level
                            else if (item.Level == 2)
                            {
                                item.EdgeCount = allEdges.Count(ca => AccountPlanMatch.Level2Match(item.Parent.Type, item.Type, item.Parent.Number, item.Number, ca));
                            }
                            // third level
                            else if (item.Level == 3)
                            {
                                item.EdgeCount = allEdges.Count(ca => AccountPlanMatch.Level3Match(item.Parent.Parent.Type, item.Parent.Type, item.Type, item.Parent.Parent.Number, item.Parent.Number, item.Number, ca));
                            }
                            // An item with a Level outside 1 to 3 keeps its old count but still
                            // adds it to the sum.
                            editedCount += item.EdgeCount;
                            break;
                    }
                    if (item.HasSubItems)
                    {
                        // Sub-items are counted in their own call, whose sums stay separate from
                        // this one.
                        UpdateAllEdgeCount(calculation, item.SubItems);
                    }
                }
            }
            // update ALL
            if (allItem != null)
            {
                allItem.EdgeCount = allEdges.Length - editedCount;
            }
            if (lastOrDefault != null)
            {
                // The notification goes to the root's last top-level item, in every recursive call
                // as well.
                lastOrDefault.SendZenvoriaSubMenuItemsPropertyChanged();
            }
        }

        /// <summary>
        /// Recounts the current item and its direct sub-items (deeper ones through recursion)
        /// against the root's out edges, then notifies about its sub-items. A null calculation
        /// returns at once; any exception, such as when there is no current item, is ignored.
        /// </summary>
        public static void UpdateCurrentMenu(FastCalculation fastCalculation)
        {
            if (fastCalculation == null)
            {
                return;
            }
            try
            {
                var currentItem = fastCalculation.CalculationSettings.MenuRoot.CurrentItem;
                IEnumerable<MenuItem> currentMenu = new MenuItem[] { currentItem }.Union(currentItem.SubItems);
                UpdateEdgeCount(fastCalculation.Root.OutEdges, currentMenu);
                currentItem.SendZenvoriaSubMenuItemsPropertyChanged();
            }
            catch { }
        }

        #endregion

        /// <summary>
        /// Creates an item of the given type carrying the template's name, number, markup and
        /// tariff settings and adds it under parent through AddMenuItem, returning whatever item
        /// ends up in the tree. parent must not be null, as its Level is read; the template's
        /// sub-items and edge counts are not copied.
        /// </summary>
        public static MenuItem CopyEmptyMenuItem(MenuRoot menuRoot, MenuItem parent, ZenvoriaMenuItemTypes type, MenuItem template)
        {
            MenuItem copied = ZenvoriaMenuItemFactory.ZenvoriaMenuItem(type, string.Empty);
            copied.Name = template.Name;
            copied.Number = template.Number;
            copied.Markup = template.Markup;
            copied.MarkupString = template.MarkupString;
            copied.UseVvsTariff = template.UseVvsTariff;
            copied.UseElectroTariff = template.UseElectroTariff;
            copied.MarkupPlumberString = template.MarkupPlumberString ;
            copied.MarkupElectroString = template.MarkupElectroString;
            copied.Parent = parent;
            copied.Level = parent.Level + 1;
            copied = AddMenuItem(menuRoot, parent, copied);
            return copied;
        }
    }
}
