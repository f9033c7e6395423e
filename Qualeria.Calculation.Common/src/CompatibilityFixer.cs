/*
 * Upgrades stored calculations from older number layouts to newer ones, changing format parts,
 * item numbers, NumberDetails and a few item fields in place. Each RunVersion method takes a
 * calculation and applies its own step, several of them rebuilding numbers from values read out of
 * old dot-separated numbers through the static legacy getters. Elements and groups are read
 * against the fixed floor-first element layout, while other items use their calculation's format.
 * The instance methods that build legacy numbers use the Calculation and CalcEngine set in the
 * constructor, so both must be set before they are called. The two element formats are built on
 * first use and the same instances are returned afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Qualeria.Calculation.Common.Interfaces;
using Qualeria.Calculation.Common.Menu;
using Qualeria.Calculation.Common.Format;
using Qualeria.Calculation.Common.Extensions;
using Qualeria.Calculation.Common.Utils;
using Qualeria.Utilities;

namespace Qualeria.Calculation.Common
{
    public class CompatibilityFixer
    {
        /// <summary>
        /// Building part code for which legacy element and group numbering forces the floor to 0.
        /// It is a static field rather than a constant, so any code may reassign it and change that
        /// rule for every caller.
        /// </summary>
        public static string BUILDINGPART_GROUND_FOUNDATION = "21";
        /// <summary>
        /// Element formats cached by the two properties below; once created, the same object is
        /// handed to every caller and every calculation.
        /// </summary>
        private static NumberFormat _elementNumberFormat;
        private static NumberFormat _elementNumberFormatLegacy;
        /// <summary>
        /// Marker that GetPostNumberPartValueLegacy returns when a part cannot be found or read.
        /// Callers compare against it to tell a missing part from a real value.
        /// </summary>
        public const string INVALID_POSTNUMBER_PART = "-9";

        /// <summary>
        /// Current element layout, ID 11: building part, floor and series, each numeric with one to
        /// three characters. A caller that edits its parts edits the one shared instance.
        /// </summary>
        public static NumberFormat ElementNumberFormat
        {
            get
            {
                if (_elementNumberFormat == null)
                {
                    _elementNumberFormat = new NumberFormat();
                    _elementNumberFormat.ID = 11;
                    _elementNumberFormat.Name = "Elementnummer 2.3";
                    _elementNumberFormat.Parts.Add(new NumberFormatPart() { IsNumeric = true, MinLength = 1, MaxLength = 3, Name = "Bygningsdel", Type = NumberFormatType.BuildingPart });
                    _elementNumberFormat.Parts.Add(new NumberFormatPart() { IsNumeric = true, MinLength = 1, MaxLength = 3, Name = "Etasje", Type = NumberFormatType.Floor });
                    _elementNumberFormat.Parts.Add(new NumberFormatPart() { IsNumeric = true, MinLength = 1, MaxLength = 3, Name = "Løpenummer", Type = NumberFormatType.Series });
                }

                return _elementNumberFormat;
            }
        }

        /// <summary>
        /// Older element layout, ID 10, with floor first and building part second.
        /// GetPostNumberPartLegacy always reads element and group numbers in this order, so an
        /// element numbered 02.05.003 has floor 02, building part 05 and series 003.
        /// </summary>
        public static NumberFormat ElementNumberFormatLegacy
        {
            get
            {
                if (_elementNumberFormatLegacy == null)
                {
                    _elementNumberFormatLegacy = new NumberFormat();
                    _elementNumberFormatLegacy.ID = 10;
                    _elementNumberFormatLegacy.Name = "Elementnummer";
                    _elementNumberFormatLegacy.Parts.Add(new NumberFormatPart() { IsNumeric = true, MinLength = 1, MaxLength = 3, Name = "Etasje", Type = NumberFormatType.Floor });
                    _elementNumberFormatLegacy.Parts.Add(new NumberFormatPart() { IsNumeric = true, MinLength = 1, MaxLength = 3, Name = "Bygningsdel", Type = NumberFormatType.BuildingPart });
                    _elementNumberFormatLegacy.Parts.Add(new NumberFormatPart() { IsNumeric = true, MinLength = 1, MaxLength = 3, Name = "Løpenummer", Type = NumberFormatType.Series });
                }

                return _elementNumberFormatLegacy;
            }
        }

        /// <summary>
        /// Calculation that the legacy number builders take their format, items and elements from;
        /// the RunVersion methods work on the calculation passed to them instead.
        /// </summary>
        public ICalculation Calculation { get; set; }
        /// <summary>
        /// Engine used for the template ID check, the active calculation's items, number format
        /// setup and resource repair.
        /// </summary>
        public ICalculationEngine CalcEngine { get; set; }

        public CompatibilityFixer(ICalculationEngine engine, ICalculation calculation)
        {
            Calculation = calculation;
            CalcEngine = engine;
        }

        #region Numbers legacy methods
        /// <summary>
        /// Runs only when DatabaseVersion is empty. It renames premises format parts, gives uncoded
        /// posts a code type and revision, and either numbers elements and groups from scratch or
        /// reconciles an element's floor with the floor segment of its number.
        /// </summary>
        public void RunVersion32Fixes(ICalculation calculation)
        {
            if (!string.IsNullOrEmpty(calculation.DatabaseVersion))
                return;

            // Without a format, the engine assigns one from SubType. Otherwise, premises formats
            // have their first Place part renamed to MainGroup and their first Element part to
            // SubGroup.
            if (calculation.NumberFormat == null)
                CalcEngine.SetNumberFormat(calculation, calculation.SubType);
            else if (calculation.Type == CalculationType.Premises)
            {
                if (calculation.NumberFormat != null)
                {
                    NumberFormatPart part = calculation.NumberFormat.Parts.FirstOrDefault(p => p.Type == NumberFormatType.Place);

                    if (part != null)
                        part.Type = NumberFormatType.MainGroup;

                    part = calculation.NumberFormat.Parts.FirstOrDefault(p => p.Type == NumberFormatType.Element);

                    if (part != null)
                        part.Type = NumberFormatType.SubGroup;
                }

                // The renamed format is then overwritten with the format of the constructor's
                // Calculation; when that is a different calculation, its format is the one kept.
                calculation.NumberFormat = this.Calculation.NumberFormat;
            }

            if (calculation.Type == CalculationType.Premises)
            {
                // Items come from the engine's active calculation, filtered by this calculation's
                // ID. Every 'P' item is cast to IHaveCode, and only those with no code type are
                // stamped.
                foreach (ICalculationItemWithNumber post in CalcEngine.ActiveCalculation.Items.Where(c => c.CalculationId == calculation.ID && c.ItemType == 'P' && ((IHaveCode)c).CodeType == null))
                {
                    post.CodeRevision = "2009";
                    ((IHaveCode)post).CodeType = CodeType.NS34204;
                }

                foreach (IElement element in CalcEngine.ActiveCalculation.Items.Where(c => c.CalculationId == calculation.ID && c.ItemType == 'E'))
                {
                    // An element with no number gets a new legacy number, using floor 1 when Floor
                    // is unset.
                    if (string.IsNullOrEmpty(element.Number))
                        SetElementNumberLegacy(element.Floor.GetValueOrDefault(1), element);
                    else
                    {
                        // V2.0 number had commas instead of dots, just replace commas with dots, as legacy code on 2.0 will attempt the same at some point, no harm
                        if (element.Number.Contains(','))
                            element.Number = element.Number.Replace(',', '.');

                        // Qualeria.NET version 3.0 write compatibility (revert floor part to only take floor from legacy number instead of taking etasje)
                        string floorPart = GetPostNumberPartValueLegacy(element, ZenvoriaMenuItemTypes.Floor, true);

                        // A set Floor wins and is written into the number. For example, Floor 3
                        // with number 01.05.002 reads floor segment 01 (zeros trimmed), which
                        // differs from "3", so the number becomes 03.05.002.
                        if (element.Floor != null)
                        {
                            // Throw away legacy floor if floor has value
                            if (floorPart != element.Floor.Value.ToString())
                                element.Number = SetPostNumberPartLegacy(element, ZenvoriaMenuItemTypes.Floor, element.Floor.ToString());
                        }
                        else
                        {
                            // With no Floor, the floor segment is copied into Floor only if it
                            // parses as an integer.
                            int floor;

                            if (!string.IsNullOrEmpty(floorPart) && int.TryParse(floorPart, out floor))
                                element.Floor = floor;
                        }
                    }
                }

                // Groups without a number get a legacy group number, again with floor 1 as the
                // default.
                foreach (ICalculationItemGroup group in CalcEngine.ActiveCalculation.Items.Where(c => c.CalculationId == calculation.ID && c.ItemType == 'G'))
                {
                    if (string.IsNullOrEmpty((group).Number))
                        SetGroupNumberLegacy(group.Floor.GetValueOrDefault(1), group);
                }
            }
        }

        /// <summary>
        /// Moves premises formats to a layout with floor and element parts, then builds
        /// NumberDetails from the legacy number of each item (other than 'R' and 'C' items) that
        /// has none. It also rewrites Number from those details, unless IsNS3459Quotation is set or
        /// the item was sent.
        /// </summary>
        public void RunVersion39Fixes(ICalculation calculation)
        {
            // The format is assumed non-null, since Parts is read without a check.
            NumberFormat format = calculation.NumberFormat;

            if (calculation.Type == CalculationType.Premises)
            {
                // Five-part formats: MainGroup becomes Floor and SubGroup becomes Element.
                // Four-part formats: MainGroup becomes Element. Formats with any other count keep
                // their types.
                if (format.Parts.Count == 5)
                {
                    NumberFormatPart part = format.Parts.FirstOrDefault(p => p.Type == NumberFormatType.MainGroup);
                    NumberFormatPart part2 = format.Parts.FirstOrDefault(p => p.Type == NumberFormatType.SubGroup);

                    if (part != null)
                        part.Type = NumberFormatType.Floor;

                    if (part2 != null)
                        part2.Type = NumberFormatType.Element;
                }
                else if (format.Parts.Count == 4)
                {
                    NumberFormatPart part = format.Parts.FirstOrDefault(p => p.Type == NumberFormatType.MainGroup);

                    if (part != null)
                        part.Type = NumberFormatType.Element;
                }

                calculation.NumberFormat = format;
                // Elements switch to the shared building part, floor, series layout.
                calculation.NumberFormatElements = ElementNumberFormat;
            }

            // Both are reset for each item below; only the post and description branch sets
            // containsInvalidParts.
            bool containsInvalidParts = false;
            int counter = 0;

            foreach (ICalculationItemWithNumber item in calculation.Items.Where(i => i.ItemType != 'R' && i.ItemType != 'C'))
            {
                // Items that already have number parts are skipped, so running this again on the
                // same data leaves them unchanged.
                if (item.NumberDetails == null || item.NumberDetails.Parts.Count == 0)
                {
                    item.NumberDetails = new NumberDetails();

                    containsInvalidParts = false;
                    counter = 0;

                    // One NumberPart is added for each readable format part; null or -9 values are
                    // dropped, and the index only advances on success. For example, a four-part
                    // format with an unreadable second part yields indices 0, 1 and 2.
                    if (item is IPost || item is IDescription)
                    {
                        foreach (NumberFormatPart part in calculation.NumberFormat.Parts)
                        {
                            string value = GetPostNumberPartValueLegacy(item, part.Type, false);

                            if (value != null && value != INVALID_POSTNUMBER_PART)
                                item.NumberDetails.Parts.Add(new NumberPart() { Type = part.Type, Code = value, Index = counter++ });
                            else
                                containsInvalidParts = true;
                        }
                    }
                    else if (item is IElement || item is ICalculationItemGroup)
                    {
                        // Parts are read in the legacy floor-first order but stored building part
                        // first. For example, 02.05.003 gives building part 05, floor 02 with
                        // zeros trimmed (floor is always trimmed), and series 003.
                        item.NumberDetails.Parts.Add(new NumberPart() { Type = NumberFormatType.BuildingPart, Code = GetPostNumberPartValueLegacy(item, NumberFormatType.BuildingPart, false), Index = 0 });
                        item.NumberDetails.Parts.Add(new NumberPart() { Type = NumberFormatType.Floor, Code = GetPostNumberPartValueLegacy(item, NumberFormatType.Floor, false), Index = 1 });
                        item.NumberDetails.Parts.Add(new NumberPart() { Type = NumberFormatType.Series, Code = GetPostNumberPartValueLegacy(item, NumberFormatType.Series, false), Index = 2 });
                    }

                    // Items attached to a sent tender keep their Number; only NumberDetails and
                    // its storage are updated.
                    bool isSent = item.TenderPosts.Any(t => t.IsSent);

                    if (!calculation.IsNS3459Quotation && !isSent)
                    {
                        // If any post part was dropped, the old number is appended to
                        // InternalComment under a localized label before Number is rebuilt from
                        // the details.
                        if (item is IPost)
                        {
                            // Keep legacy number in InternalComment for debugging purposes
                            if (containsInvalidParts)
                                ((IPost)item).InternalComment += LocalizationResourceFactory.Get("NumberPriorToUpgrading") + item.Number;

                            item.Number = item.NumberDetails.ToString();
                        }
                        else if (item is IElement || item is ICalculationItemGroup)
                        {
                            // Series values already taken among this item's child posts. Posts are
                            // walked in PostNumberComparer order, so the lowest-numbered post
                            // keeps its series.
                            HashSet<string> series = new HashSet<string>();

                            // Need to make all child posts unique to avoid conflicts
                            foreach (ICalculationEdge edge in item.OutEdges.Where(i => i.Target.ItemType == 'P').OrderBy(i => ((ICalculationItemWithNumber)i.Target).Number, new PostNumberComparer()))
                            {
                                // A repeated series sends the post to
                                // NumberTool.SetNumberSeriesPartForPost, together with the
                                // parent's series part and all the parent's targets as siblings.
                                if (!series.Contains(edge.Target.GetPostNumberPartValue(NumberFormatType.Series, false, false)))
                                    series.Add(edge.Target.GetPostNumberPartValue(NumberFormatType.Series, false, false));
                                else
                                {
                                    NumberTool.SetNumberSeriesPartForPost(calculation, calculation.NumberFormat, (ICalculationItemWithNumber)edge.Target, ((ICalculationItemWithNumber)edge.Target).Level1Number, ((ICalculationItemWithNumber)edge.Target).Level2Number, ((ICalculationItemWithNumber)edge.Target).Level3Number, item.GetPostNumberPartValue(NumberFormatType.Series, false, false), item.OutEdges.Select(e => ((ICalculationItemWithNumber)e.Target)), false, true);
                                }
                            }

                            item.Number = item.NumberDetails.ToString();
                        }
                    }

                    // Storage is refreshed for every item handled here, sent or not, so the saved
                    // form matches the details just built.
                    item.NumberDetailsStorage = item.NumberDetails.Save();
                }
            }
        }

        public void RunVersion40Fixes(ICalculation calculation)
        {
            try
            {
                foreach (ICalculationItem item in calculation.Items.Where(i => i.ItemType != 'R' && i.ItemType != 'C'))
                {
                    bool isSent = item.TenderPosts.Any(t => t.IsSent);

                    if (item is IPost && !isSent && !((IHaveCode)item).CodeUserSelection.IsImportedFromVersion2009)
                        break;
                }
            }
            catch
            { }
        }

        // Revert combined series numbers on calc level to reflect post order
        public void RunVersion41Fixes(ICalculation calculation)
        {
            IRoot root = calculation.Root;

            // Root-level edges are reordered by number, and the reordering recurses through
            // elements and groups. A missing root or a root without out-edges is left as is.
            if (root != null && root.OutEdges != null)
                SetOrderForEdges(root.OutEdges.OrderBy(i => ((ICalculationItemWithNumber)i.Target).Number, new PostNumberComparer()));
        }

        // Assign floor part if floor value is assigned but no floor part assigned
        public void RunVersion42Fixes(ICalculation calculation)
        {
            // Acts only when the element layout has a floor part and the premises format lacks
            // one. A Floor part is inserted just before the Element part, and unsent posts whose
            // first parent is an element take that element's floor into their number.
            if (calculation.Type == CalculationType.Premises)
            {
                NumberFormat format = calculation.NumberFormat;

                if (calculation.NumberFormatElements.Parts.Any(p => p.Type == NumberFormatType.Floor))
                {
                    if (!format.Parts.Any(p => p.Type == NumberFormatType.Floor))
                    {
                        NumberFormatPart part = format.Parts.FirstOrDefault(p => p.Type == NumberFormatType.Element);

                        if (part != null)
                        {
                            // Example: [Trade, Element, Series] gets Floor at index 1, giving
                            // [Trade, Floor, Element, Series]. When Element is first, pos is 0 and
                            // nothing is inserted.
                            int pos = format.Parts.IndexOf(part);

                            if (pos < 0)
                                pos = format.Parts.Count - 2;

                            if (pos > 0)
                                format.Parts.Insert(pos, new NumberFormatPart() { Type = NumberFormatType.Floor, Name = LocalizationResourceFactory.Get("Common_Floor"), IsNumeric = true, MinLength = 1, MaxLength = 3 });
                        }

						// The post loop runs even when no part was inserted; it depends only on
						// the format having lacked a floor when the method began.
						foreach (IPost post in calculation.Posts)
						{
							bool isSent = post.TenderPosts.Any(t => t.IsSent);

							if (!isSent)
							{
								// Each post must have at least one in-edge, because First() throws
								// on an empty sequence. Only the first parent is considered.
								IElement element = post.InEdges.First().Source as IElement;

								if (element != null)
								{
									// Revert floor part to legacy part if it not exists
									if (!post.NumberDetails.Parts.Any(p => p.Type == NumberFormatType.Floor))
										post.Number = post.SetPostNumberPart(NumberFormatType.Floor, element.GetPostNumberPartValue(NumberFormatType.Floor, false, false), format);
								}
							}
						}

						// Assigned back after the parts list was edited in place.
						calculation.NumberFormat = format;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Normalizes premises formats to use Element parts, then fills empty number parts of
        /// unsent posts from their legacy numbers and rebuilds each such post's Number.
        /// </summary>
        public void RunVersion54Fixes(ICalculation calculation)
        {
            if (calculation.Type == CalculationType.Premises)
            {
                // Legacy single floor format: 01.11.006
                // Revert to properly set floor/element to keep format compatible with previous version
                if (calculation.NumberFormat.Parts.Count(p => p.Type == NumberFormatType.Floor) == 2)
                {
                    // With exactly two Floor parts, the later one becomes Element and the first
                    // keeps its type.
                    IList<NumberFormatPart> floorParts = calculation.NumberFormat.Parts.Where(p => p.Type == NumberFormatType.Floor).ToList();
                    floorParts.Last().Type = NumberFormatType.Element;
                }

                // Make sure we update to element on legacy formats
                if (calculation.NumberFormat.Parts.Any(p => p.Type == NumberFormatType.SubGroup))
                {
                    // Only the first SubGroup part is renamed.
                    NumberFormatPart part = calculation.NumberFormat.Parts.FirstOrDefault(p => p.Type == NumberFormatType.SubGroup);

                    if (part != null)
                        part.Type = NumberFormatType.Element;
                }

                calculation.NumberFormat = calculation.NumberFormat;

                foreach (IPost post in calculation.Posts)
                {
                    bool isSent = post.TenderPosts.Any(t => t.IsSent);

                    if (!isSent)
                    {
                        // Make sure we have all the legacy parts in the new format
                        SetPostNumberPartFromLegacyPart(calculation, post, calculation.MenuRoot.Level1.ConvertToNumberFormatType());

                        // Level1 and Chapter are always tried, and Level2 and Level3 only when
                        // set. Part types that the format lacks are ignored by
                        // SetPostNumberPartFromLegacyPart.
                        if (calculation.MenuRoot.Level2 != ZenvoriaMenuItemTypes.None)
                            SetPostNumberPartFromLegacyPart(calculation, post, calculation.MenuRoot.Level2.ConvertToNumberFormatType());

                        if (calculation.MenuRoot.Level3 != ZenvoriaMenuItemTypes.None)
                            SetPostNumberPartFromLegacyPart(calculation, post, calculation.MenuRoot.Level3.ConvertToNumberFormatType());

                        SetPostNumberPartFromLegacyPart(calculation, post, NumberFormatType.Chapter);

                        // Number is rebuilt from NumberDetails even when no part changed.
                        post.Number = post.NumberDetails.ToString();
                    }
                }
            }
        }

        public void RunVersion57Fixes(ICalculation calculation)
        {
            foreach (ICalculationItemWithNumber item in calculation.Items.Where(i => i.ItemType == 'E'))
            {
                try
                {
                    // Elements with no code of either kind but with a description have the
                    // description moved to UserDescription. The surrounding catch keeps one
                    // failing element from stopping the rest.
                    if (string.IsNullOrEmpty(item.Code) && string.IsNullOrEmpty(item.CodeUserSelection.Code) && !string.IsNullOrEmpty(item.Description))
                    {
                        item.UserDescription = item.Description;
                        item.Description = null;
                    }
                }
                catch { }
            }

            // Resource repair on the engine runs once per call, after the element loop.
            CalcEngine.FixResourcesWithChidren();
            CalcEngine.FixBrokenResources();
        }

        public void RunVersion76TemplateFix(ICalculation calculation)
        {
        }

        // Give posts sharing a number below the same parent the next free series number
        public void RunVersion127Fixes(ICalculation calculation)
        {
            // NS3459 quotations and calculations without a root are skipped.
            if (calculation.IsNS3459Quotation || calculation.Root == null)
                return;

            // The root is treated first, then each element and group, each as the parent of its
            // own posts.
            IEnumerable<ICalculationItem> parents = new ICalculationItem[] { calculation.Root }.Concat(calculation.Items.Where(i => i.ItemType == 'E' || i.ItemType == 'G'));

            foreach (ICalculationItem parent in parents)
            {
                HashSet<string> numbers = new HashSet<string>();

                // ToList fixes the sorted list before any post is renumbered. Posts without
                // NumberDetails are left out.
                foreach (IPost post in parent.OutEdges.Select(e => e.Target).OfType<IPost>().Where(p => p.NumberDetails != null).OrderBy(p => p.Number, new PostNumberComparer()).ToList())
                {
                    // Add returns false for a number already seen, so the first post with a number
                    // keeps it, and a later duplicate is renumbered unless it was sent. Example:
                    // two posts 01.02.003 under one element keep the first and renumber the
                    // second.
                    if (numbers.Add(post.NumberDetails.ToString(calculation.NumberFormat)) || post.TenderPosts.Any(t => t.IsSent))
                        continue;

                    // The post's own element part and all siblings are passed to NumberTool. The
                    // resulting number is recorded and saved so that a later post matching it is
                    // caught too.
                    NumberTool.SetNumberSeriesPartForPost(calculation, calculation.NumberFormat, post, post.Level1Number, post.Level2Number, post.Level3Number, post.GetPostNumberPartValue(NumberFormatType.Element, false, false), parent.OutEdges.Select(e => e.Target), false, true);
                    numbers.Add(post.NumberDetails.ToString(calculation.NumberFormat));
                    post.NumberDetailsStorage = post.NumberDetails.Save();
                }
            }
        }

        // Revert to post number part from legacy part if it's not set (696)
        private static void SetPostNumberPartFromLegacyPart(ICalculation calculation, IPost post, NumberFormatType partType)
        {
            // Does nothing when the format lacks the part. The current value counts as empty when
            // it is null, empty, -9 or "0", and a legacy value is written only if it is none of
            // these. For floor, a post's legacy value is its Floor text, which is empty when Floor
            // is null.
            if (calculation.NumberFormat.Parts.Any(p => p.Type == partType))
            {
                string number = post.GetPostNumberPartValue(partType, true, false);

                if (string.IsNullOrEmpty(number) || number == CompatibilityFixer.INVALID_POSTNUMBER_PART || number == "0")
                {
                    string value = GetPostNumberPartValueLegacy(post, partType, true);

                    if (!string.IsNullOrEmpty(value) && value != CompatibilityFixer.INVALID_POSTNUMBER_PART && value != "0")
                    {
                        post.SetPostNumberPart(partType, value, calculation.NumberFormat);
					}
                }
            }
        }

        private void SetOrderForEdges(IEnumerable<ICalculationEdge> edges)
        {
            // Gives the edges orders 0, 1, 2 and so on in the order supplied. It recurses into
            // each element's or group's children, sorted by number, so each level restarts at 0.
            int counter = 0;

            foreach (ICalculationEdge edge in edges)
            {
                // Targets that belong to the template calculation also have Number and
                // NumberDetails cleared.
                edge.Order = counter++;

                // Make sure item is renumbered on calc level
                if (edge.Target.Calculation.ID == CalcEngine.MyCalculationTemplateID)
                {
                    ((IHaveNumber)edge.Target).Number = null;
                    ((IHaveNumber)edge.Target).NumberDetails = null;
                }

                if (edge.Target is IElement || edge.Target is ICalculationItemGroup)
                    SetOrderForEdges(edge.Target.OutEdges.OrderBy(e => ((ICalculationItemWithNumber)e.Target).Number, new PostNumberComparer()));
            }
        }

        #region Legacy number methods
        // Legacy number methods for reconstructing legacy numbers, some code is duplicated to be able to reconstruct really old numbers introduced in legacy calculations afterwards
        public void SetNumberLegacy(ICalculationItem parent, ICalculationItem child, string buildingPartNumber, string groupNumber = null, IEnumerable<ICalculationItem> itemsToSearch = null, string place = null, string process = null, bool useExistingCounter = false)
        {
            // Don't assign number to template items, as they should not be on calculation level anyways
            if (this.Calculation.ID == CalcEngine.MyCalculationTemplateID)
                return;

            // Builds a dot-separated number by walking the current format's parts in order: each
            // recognized type appends one segment, and other types add nothing. Example: parts
            // Trade, BuildingPart, Series with TradeNr 4, building part "3" and no matching
            // siblings give 04.03.001.
            string number = string.Empty;
            // Holds the last floor or series value computed. It becomes child.Counter, and stays 0
            // if the format has neither part.
            int counter = 0;

            foreach (NumberFormatPart part in this.Calculation.NumberFormat.Parts)
            {
                if (part.Type == NumberFormatType.Place)
                {
                    if (place == null)
                        place = "0";

                    if (number.Length > 0)
                        number = number + string.Format(".{0}", place);
                    else
                        number = string.Format("{0}", place);
                }
                else if (part.Type == NumberFormatType.Process)
                {
                    if (process == null)
                        process = "0";

                    if (number.Length > 0)
                        number = number + string.Format(".{0}", PadLegacyPart(process, 2));
                    else
                        number = string.Format("{0}", PadLegacyPart(process, 2));
                }
                else if (part.Type == NumberFormatType.Trade)
                {
                    if (number.Length > 0)
                        number = number + string.Format(".{0:D2}", ((IHaveNumber)child).TradeNr);
                    else
                        number = string.Format("{0:D2}", ((IHaveNumber)child).TradeNr);
                }
                else if (part.Type == NumberFormatType.BuildingPart)
                {
                    if (number.Length > 0)
                        number = number + string.Format(".{0}", PadLegacyPart(buildingPartNumber ?? "0", 2));
                    else
                        number = string.Format("{0}", PadLegacyPart(buildingPartNumber ?? "0", 2));
                }
                else if (part.Type == NumberFormatType.Floor)
                {
                    // Floor reuses counter, so a later Series part overwrites it. An unset floor
                    // writes 000.
                    counter = child.Floor.GetValueOrDefault();

                    if (number.Length > 0)
                        number = number + string.Format(".{0:D3}", counter);
                    else
                        number = string.Format("{0:D3}", counter);
                }
                else if (part.Type == NumberFormatType.Element)
                {
                    // The element segment is the parent's Counter, or 000 without a parent.
                    if (number.Length > 0)
                        number = number + string.Format(".{0:D3}", parent != null ? parent.Counter : 0);
                    else
                        number = string.Format("{0:D3}", parent != null ? parent.Counter : 0);
                }
                else if (part.Type == NumberFormatType.MainGroup)
                {
                    if (groupNumber == null)
                        groupNumber = "0";

                    if (number.Length > 0)
                        number = number + string.Format(".{0}", PadLegacyPart(groupNumber, 3));
                    else
                        number = string.Format("{0}", PadLegacyPart(groupNumber, 3));
                }
                else if (part.Type == NumberFormatType.Series || part.Type == NumberFormatType.SubSeries)
                {
                    // The series counter is one more than the highest Counter among items whose
                    // number starts with the prefix built so far; no match gives 001.
                    IEnumerable<ICalculationItem> items = null;

                    // The items searched are itemsToSearch when given, otherwise the parent's
                    // items, otherwise the root's items.
                    if (itemsToSearch != null)
                        items = itemsToSearch.Where(p => ((IHaveNumber)p).Number != null ? ((IHaveNumber)p).Number.StartsWith(number) : false);
                    else
                    {
                        if (parent == null)
                            items = this.Calculation.Root.Items.Where(p => ((IHaveNumber)p).Number != null ? ((IHaveNumber)p).Number.StartsWith(number) : false);
                        else
                            items = parent.Items.Where(p => ((IHaveNumber)p).Number != null ? ((IHaveNumber)p).Number.StartsWith(number) : false);
                    }

                    counter = items != null ? (items.Any() ? items.Max(p => p.Counter.GetValueOrDefault()) + 1 : 1) : 1;

                    if (number.Length > 0)
                        number = number + string.Format(".{0:D3}", counter);
                    else
                        number = string.Format("{0:D3}", counter);
                }
                else if (part.Type == this.Calculation.MenuRoot.Level1.ConvertToNumberFormatType())
                {
                    // Menu-level parts are tested only after the fixed types, so a type matched
                    // above never reaches here. A numeric level 1 is padded to two digits and a
                    // numeric level 2 to three; non-numeric values are copied as they are.
                    string level1 = this.Calculation.CurrentLevel1Number;

                    if (part.IsNumeric)
                    {
                        if (number.Length > 0)
                            number = number + string.Format(".{0}", PadLegacyPart(level1, 2));
                        else
                            number = string.Format("{0}", PadLegacyPart(level1, 2));
                    }
                    else
                    {
                        if (number.Length > 0)
                            number = number + string.Format(".{0}", level1);
                        else
                            number = string.Format("{0}", level1);
                    }
                }
                else if (part.Type == this.Calculation.MenuRoot.Level2.ConvertToNumberFormatType())
                {
                    string level2 = this.Calculation.CurrentLevel2Number;

                    if (part.IsNumeric)
                    {
                        if (number.Length > 0)
                            number = number + string.Format(".{0}", PadLegacyPart(level2, 3));
                        else
                            number = string.Format("{0}", PadLegacyPart(level2, 3));
                    }
                    else
                    {
                        if (number.Length > 0)
                            number = number + string.Format(".{0}", level2);
                        else
                            number = string.Format("{0}", level2);
                    }
                }
            }

            // Counter and Number are both overwritten on every call that passes the template
            // check.
            child.Counter = counter;
            ((IHaveNumber)child).Number = number;
        }

        /// <summary>
        /// Legacy element number floor.buildingPart.counter, with the floor and padded building
        /// part two digits each and the counter three digits. Example: floor 2, building part 5, no
        /// other element with that part gives 02.05.001; building part 21 forces floor 0, giving
        /// 00.21.001.
        /// </summary>
        public void SetElementNumberLegacy(int floor, IElement element)
        {
            string buildingPart = !string.IsNullOrEmpty(((IHaveNumber)element).BuildingPartNumber) ? ((IHaveNumber)element).BuildingPartNumber : "0";

            if (buildingPart == BUILDINGPART_GROUND_FOUNDATION)
                floor = 0;

            // Counter is one more than the highest among other elements with the same raw
            // BuildingPartNumber, or 1 when there are none.
            element.Counter = Calculation.Elements.Any(el => el.ID != element.ID && ((IHaveNumber)el).BuildingPartNumber == ((IHaveNumber)element).BuildingPartNumber) ? Calculation.Elements.Where(el => el.ID != element.ID && ((IHaveNumber)el).BuildingPartNumber == ((IHaveNumber)element).BuildingPartNumber).Max(el => el.Counter.GetValueOrDefault()) + 1 : 1;
            ((IHaveNumber)element).Number = string.Format("{0:D2}.{1}.{2:D3}", floor, PadLegacyPart(buildingPart, 2), element.Counter);
        }

        /// <summary>
        /// Left-pads with zeros to the given width, so "5" becomes "05". Longer values are kept
        /// whole, and null stays null.
        /// </summary>
        private static string PadLegacyPart(string value, int length)
        {
            return value != null ? value.PadLeft(length, '0') : null;
        }

        public void SetGroupNumberLegacy(int floor, ICalculationItemGroup group)
        {
            string bpNo = !string.IsNullOrEmpty(((IHaveNumber)group).BuildingPartNumber) ? ((IHaveNumber)group).BuildingPartNumber : "0";

            if (bpNo == BUILDINGPART_GROUND_FOUNDATION)
                floor = 0;

            // Only other 'G' items are counted. A group with no building part is compared as "0"
            // against the stored values of other groups.
            group.Counter = Calculation.Items.Where(el => el.ID != group.ID && ((IHaveNumber)el).BuildingPartNumber == bpNo && el.ItemType == 'G').Any() ? Calculation.Items.Where(el => el.ID != group.ID && ((IHaveNumber)el).BuildingPartNumber == bpNo && el.ItemType == 'G').Max(el => el.Counter.GetValueOrDefault()) + 1 : 1;
            group.Number = string.Format("{0:D2}.{1}.{2:D3}", floor, PadLegacyPart(bpNo, 2), group.Counter);
        }

        /// <summary>
        /// Converts the menu item type to a format type and reads that part.
        /// </summary>
        public static string GetPostNumberPartValueLegacy(ICalculationItem item, ZenvoriaMenuItemTypes type, bool trimZeros = false)
        {
            NumberFormatType formatType = type.ConvertToNumberFormatType();

            return GetPostNumberPartValueLegacy(item, formatType, trimZeros);
        }

        /// <summary>
        /// Reads one segment of the item's dot-separated number, at the position its part has in
        /// the layout from GetPostNumberPartLegacy. Any exception, missing part, null number or
        /// position past the last segment returns the -9 marker.
        /// </summary>
        public static string GetPostNumberPartValueLegacy(ICalculationItem item, NumberFormatType type, bool trimZeros = false)
        {
            try
            {
                // Set by GetPostNumberPartLegacy. A floor request on a post returns before this,
                // taking the Floor text, which is empty when Floor is null.
                int pos;

                // For some reason the floor number part did not work sometimes, so we just override the position logic with explicit behaviour for floors on posts
                if (type == NumberFormatType.Floor && item is IPost)
                    return item.Floor.ToString();

                if (GetPostNumberPartLegacy(item, type, out pos) != null && ((IHaveNumber)item).Number != null)
                {
                    string[] parts = ((IHaveNumber)item).Number.Split('.');

                    if (pos < parts.Length)
                    {
                        string value = parts[pos];

                        // Floor segments are always trimmed. A leading minus is removed before
                        // StringUtils.TrimZeros and put back afterwards, so the sign survives the
                        // trim.
                        if (trimZeros || type == NumberFormatType.Floor)
                        {
                            // Mulitply by -1 if negative number
                            bool isNegative = value.StartsWith("-") ? true : false;

                            if (isNegative)
                                value = value.Substring(1);

                            value = StringUtils.TrimZeros(value);

                            if (isNegative)
                                value = "-" + value;
                        }

                        return value;
                    }
                }
            }
            catch { }

            return INVALID_POSTNUMBER_PART;
        }

        public static NumberFormatPart GetPostNumberPartLegacy(ICalculationItem item, ZenvoriaMenuItemTypes type, out int index)
        {
            NumberFormatType formatType = type.ConvertToNumberFormatType();

            return GetPostNumberPartLegacy(item, formatType, out index);
        }

        /// <summary>
        /// Elements and groups always use the legacy element layout; other items use their
        /// calculation's format. The part is null when the layout lacks the type.
        /// </summary>
        public static NumberFormatPart GetPostNumberPartLegacy(ICalculationItem item, NumberFormatType type, out int index)
        {
            NumberFormat format = null;

            if (item is IElement || item is ICalculationItemGroup)
                format = ElementNumberFormatLegacy;
            else
                format = item.Calculation.NumberFormat;

            NumberFormatPart part = format.Parts.FirstOrDefault(p => p.Type == type);
            index = format.Parts.IndexOf(part);

            return part;
        }

        public string SetPostNumberPartLegacy(ICalculationItem item, ZenvoriaMenuItemTypes type, string value)
        {
            NumberFormatType formatType = type.ConvertToNumberFormatType();

            return SetPostNumberPartLegacy(item, formatType, value);
        }

        /// <summary>
        /// Returns the item's number with one segment replaced, without changing the item. It
        /// returns null when the layout lacks the part or the part's position is more than one past
        /// the last segment.
        /// </summary>
        public string SetPostNumberPartLegacy(ICalculationItem item, NumberFormatType type, string value)
        {
            // A null value throws before the number is read.
            if (value == null)
                throw new ArgumentNullException("value");

            int pos;
            NumberFormatPart part = GetPostNumberPartLegacy(item, type, out pos);
            string number = null;

            if (part != null)
            {
                // Number is split without a null check, so the item must already have a number.
                string[] parts = ((IHaveNumber)item).Number.Split('.');

                if (pos <= parts.Length)
                {
                    // The loop runs to the longer of the current segment count and pos + 1, so a
                    // part one past the end is appended. Example: 01.05 with series (pos 2) set to
                    // 7 gives 01.05.007.
                    for (int i = 0; i < Math.Max(parts.Length, pos + 1); i++)
                    {
                        string p = i < parts.Length ? parts[i] : value;

                        if (pos == i)
                        {
                            p = value;

                            // Numeric parts are reformatted to two digits at position 0 and three
                            // elsewhere, so setting floor 3 on 01.05.002 gives 03.05.002.
                            // int.Parse throws on a non-numeric value.
                            if (part.IsNumeric)
                                p = string.Format(i == 0 ? "{0:D2}" : "{0:D3}", int.Parse(p));
                        }

                        if (string.IsNullOrEmpty(number))
                        {
                            number = string.Format("{0}", p);
                        }
                        else
                        {
                            number = string.Format("{0}.{1}", number, p);
                        }
                    }
                }
            }

            return number;
        }
        #endregion
    }
}
