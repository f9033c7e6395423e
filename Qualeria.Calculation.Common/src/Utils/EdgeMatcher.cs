/*
 * Filters the outgoing edges of a calculation item against a filter object and returns the
 * survivors wrapped in an ObservableEnumerable. The item's type character picks which rule set
 * applies: 'C' items get account-plan, name, milestone, trade-number, resource, element, category
 * and NS-code rules that look up to three levels below each edge target. 'G', 'E' and 'P' items
 * get shallower rule sets. Zero-quantity and free-text search rules apply to every type. Each
 * active setting adds one LINQ Where to a deferred chain, so an edge survives only if it passes
 * all of them, and the predicates run only when the result is enumerated.
 */
using Qualeria.Calculation.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using Qualeria.Calculation.Common.Interfaces;
using Qualeria.Utilities;
using Qualeria.Calculation.Common.Menu;

namespace Qualeria.Calculation.Common.Utils
{
    /// <summary>
    /// Has no fields, so an instance keeps no state between calls and each call depends only on its
    /// arguments.
    /// </summary>
    public class EdgeMatcher
    {
        /// <summary>
        /// Метод возвращает отфильтрованные ребра
        /// </summary>
        public ObservableEnumerable<ICalculationEdge> GetFilteredEdges(ICalculationItem item, ICalculationItemFilter filter)
        {
            // Delegates to the three-argument overload with null as the second argument, so both
            // overloads give the same result.
            return GetFilteredEdges(item, null, filter);
        }

        /// <summary>
        /// Returns an empty collection for a null item, null CalculationSettings, an 'R' item or an
        /// item with no out-edges. Otherwise every filter setting that is set narrows the edge
        /// sequence, and a null filter returns all out-edges, minus 'R' targets for 'C' items.
        /// </summary>
        public ObservableEnumerable<ICalculationEdge> GetFilteredEdges(ICalculationItem item, ObservableEnumerable<ICalculationEdge> filteredEdges, ICalculationItemFilter filter)
        {
            // Если расчетного элемента нет, если нет вложенных связей (Элемент пустой) и если это вложенный ресурс то возвращаем пустой список
            if (item == null || item.CalculationSettings == null || item.ItemType == 'R')
            {
                return new ObservableEnumerable<ICalculationEdge>(Enumerable.Empty<ICalculationEdge>());
            }
            // The edge sequence is replaced by a new Where at each active rule below. Order does
            // not change the result, since all conditions are combined with AND.
            IEnumerable<ICalculationEdge> edges = item.OutEdges;
            // Если вложенных связей нет, то возвращаем пустой списко
            if (edges == null || !edges.Any()) return new ObservableEnumerable<ICalculationEdge>(Enumerable.Empty<ICalculationEdge>());
            // Если расчетный элемент - группа то удаляем из вывода вложенных ресурс ключи
            if (item.ItemType == 'C')
            {
                // Runs before any filter check, so 'R' targets under a 'C' item are dropped even
                // when filter is null.
                edges = edges.Where(ca => ca.Target.ItemType != 'R');
            }
            if (filter != null)
            { 
            #region Расчетный элемент (группа расчета)
                if (item.ItemType == 'C')
                {
                    // A menu item of type All, or no current menu item, turns off account-plan
                    // filtering. The depth of CurrentMenuItem in the menu tree then decides which
                    // Level*Match check runs.
                    if (filter?.CurrentMenuItem != null && filter.CurrentMenuItem.Type != ZenvoriaMenuItemTypes.All)
                    {
                        // The unassigned branch is checked first. It keeps targets whose number
                        // part for the current menu type is null or equals "-2", and it does not
                        // look at the menu depth.
                        if (filter.Level1Unassigned)
                        {
                            edges = edges.Where(ca =>
                            {
                                // Every target of a 'C' item must implement
                                // ICalculationItemWithNumber here, because the cast is
                                // unconditional.
                                var numberPart = NumberTool.GetPostNumberPartValue((ICalculationItemWithNumber)ca.Target, filter.CurrentMenuItem.Type, false, false);
                                return numberPart == null || numberPart == "-2";
                            });
                        }
                        else if (filter.CurrentMenuItem.Parent == null)
                        {
                            // No parent means a first-level menu item, so only the level-1 number
                            // is compared against the menu root's Level1.
                            edges = edges.Where(ca => AccountPlanMatch.Level1Match(filter.MenuRoot.Level1, filter.Level1Number, ca));
                        }
                        else if (filter.CurrentMenuItem.Parent.Parent == null)
                        {
                            // A grandparent-less menu item is second level. When Level2Unassigned
                            // is set, null is passed in place of Level2Number.
                            edges = edges.Where(ca => AccountPlanMatch.Level2Match(filter.CurrentMenuItem.Parent.Type, filter.CurrentMenuItem.Type, filter.Level1Number, filter.Level2Unassigned ? null : filter.Level2Number, ca));
                        }
                        else
                        {
                            // Third level and deeper use the grandparent, parent and current
                            // types. Each unassigned flag replaces its level's number with null.
                            edges = edges.Where(ca => AccountPlanMatch.Level3Match(filter.CurrentMenuItem.Parent.Parent.Type, filter.CurrentMenuItem.Parent.Type, filter.CurrentMenuItem.Type, filter.Level1Number, filter.Level2Unassigned ? null : filter.Level2Number, filter.Level3Unassigned ? null : filter.Level3Number, ca));
                        }
                    }

                    // Case-insensitive substring match in the current culture. The depth searched
                    // depends on the target: a group target is checked one level down, or two
                    // levels down through element children. An element target is checked through
                    // its post children. Any other target is matched on its own name.
                    if (!string.IsNullOrEmpty(filter.PostName))
                    {
                        edges = edges.Where(ca =>
                        {
                            if (ca.Target.IsGroup())
                            {
                                return ca.Target.OutEdges.Any(e =>
                                {
                                    if (e.Target.IsElement())
                                    {
                                        // Unlike the element branch below, grandchildren here are
                                        // matched by name without an IsPost check.
                                        return e.Target.OutEdges.Any(i => i.Target.Name.IndexOf(filter.PostName, StringComparison.CurrentCultureIgnoreCase) >= 0);
                                    }
                                    return e.Target.Name.IndexOf(filter.PostName, StringComparison.CurrentCultureIgnoreCase) >= 0;
                                });
                            }
                            if (ca.Target.IsElement())
                            {
                                return ca.Target.OutEdges.Any(i => i.Target.IsPost() && i.Target.Name.IndexOf(filter.PostName, StringComparison.CurrentCultureIgnoreCase) >= 0);
                            }
                            return ca.Target.Name.IndexOf(filter.PostName, StringComparison.CurrentCultureIgnoreCase) >= 0;
                        });
                    }

                    // Если выбран конкретный проектный номер 
                    if (filter.MilestoneId != null || filter.MilestoneNotSet)
                    {
                        // MilestoneNotSet takes precedence over MilestoneId. With it set, the
                        // value to match is null, so only posts with no milestone pass.
                        var milestoneToCheck = filter.MilestoneNotSet ? (Guid?)null : filter.MilestoneId;
                        // Same three-level walk as the post-name rule, but only post items are
                        // compared. A target that is neither a group, an element nor a post is
                        // rejected.
                        edges = edges.Where(ca =>
                        {
                            if (ca.Target.IsGroup())
                            {
                                return ca.Target.OutEdges.Any(e =>
                                {
                                    if (e.Target.IsElement())
                                    {
                                        return e.Target.OutEdges.Any(i => i.Target.IsPost() && ((IPost)i.Target).MilestoneId == milestoneToCheck);
                                    }
                                    return e.Target.IsPost() && ((IPost)e.Target).MilestoneId == milestoneToCheck;
                                });
                            }
                            if (ca.Target.IsElement())
                            {
                                return ca.Target.OutEdges.Any(i => i.Target.IsPost() && ((IPost)i.Target).MilestoneId == milestoneToCheck);
                            }
                            if (ca.Target.IsPost())
                            {
                                return ((IPost)ca.Target).MilestoneId == milestoneToCheck;
                            }
                            return false;
                        });
                    }

                    // Если выбран конкретный номер проводки
                    if (!string.IsNullOrEmpty(filter.TradeNumber) || filter.TradeNumberNotSet)
                    {
                        // TradeNumberNotSet wins over TradeNumber. It makes null the value to
                        // match, so only posts with no TradeNr pass; otherwise the comparison is
                        // an exact, case-sensitive string equality.
                        var tradeToCheck = filter.TradeNumberNotSet ? null : filter.TradeNumber;
                        edges = edges.Where(ca =>
                        {
                            if (ca.Target.IsGroup())
                            {
                                return ca.Target.OutEdges.Any(e =>
                                {
                                    if (e.Target.IsElement())
                                    {
                                        return e.Target.OutEdges.Any(i => i.Target.IsPost() && ((IPost)i.Target).TradeNr == tradeToCheck);
                                    }
                                    return e.Target.IsPost() && ((IPost)e.Target).TradeNr == tradeToCheck;
                                });
                            }
                            if (ca.Target.IsElement())
                            {
                                return ca.Target.OutEdges.Any(i => i.Target.IsPost() && ((IPost)i.Target).TradeNr == tradeToCheck);
                            }
                            if (ca.Target.IsPost())
                            {
                                return ((IPost)ca.Target).TradeNr == tradeToCheck;
                            }
                            return false;
                        });
                    }

                    // IsPostCalculation is tested before IsElementCalculation, so when both are
                    // true only the one-level check applies. That check keeps an edge if any
                    // direct child of its target has a name containing ResourceName.
                    if (item.CalculationSettings.IsPostCalculation && !string.IsNullOrEmpty(filter.ResourceName))
                    {
                        edges = edges.Where(ca => ca.Target != null && ca.Target.OutEdges.Any(e => e.Target.Name.IndexOf(filter.ResourceName, StringComparison.CurrentCultureIgnoreCase) >= 0));
                    }
                    else if (item.CalculationSettings.IsElementCalculation && !string.IsNullOrEmpty(filter.ResourceName))
                    {
                        // For element calculations, resources sit one level deeper. A group target
                        // is searched through element and post children, and an element target
                        // through its posts' children.
                        edges = edges.Where(ca =>
                        {
                            if (ca.Target.IsGroup())
                            {
                                return ca.Target.OutEdges.Any(e =>
                                {
                                    if (e.Target.IsElement())
                                    {
                                        // SelectMany flattens the outgoing edges of each post
                                        // under the element, so the name test runs over
                                        // grandchildren of the element.
                                        return e.Target.OutEdges.SelectMany(x => x.Target.OutEdges).Any(i => i.Target.Name.IndexOf(filter.ResourceName, StringComparison.CurrentCultureIgnoreCase) >= 0);
                                    }
                                    return e.Target.OutEdges.Any(i => i.Target.Name.IndexOf(filter.ResourceName, StringComparison.CurrentCultureIgnoreCase) >= 0);
                                });
                            }
                            if (ca.Target.IsElement())
                            {
                                return ca.Target.OutEdges.SelectMany(e => e.Target.OutEdges).Any(i => i.Target.Name.IndexOf(filter.ResourceName, StringComparison.CurrentCultureIgnoreCase) >= 0);
                            }
                            return ca.Target.OutEdges.Any(i => i.Target.Name.IndexOf(filter.ResourceName, StringComparison.CurrentCultureIgnoreCase) >= 0);
                        });
                    }

                    // Group targets pass if any element child matches the element name. Non-group
                    // targets pass only if they are elements with a matching name, so posts
                    // directly under the item are dropped.
                    if (!string.IsNullOrEmpty(filter.ElementName))
                    {
                        edges = edges.Where(ca =>
                        {
                            if (ca.Target.IsGroup())
                            {
                                return ca.Target.OutEdges.Any(e => e.Target.IsElement() && e.Target.Name.IndexOf(filter.ElementName, StringComparison.CurrentCultureIgnoreCase) >= 0);
                            }
                            return ca.Target.IsElement() && ca.Target.Name.IndexOf(filter.ElementName, StringComparison.CurrentCultureIgnoreCase) >= 0;
                        });
                    }
                    if (filter.OnlyNotFinished)
                    {
                        // Casts each target to ICalculationItemWithNumber, so every remaining
                        // target must implement it whenever OnlyNotFinished is set.
                        edges = edges.Where(ca => ca.Target != null && !((ICalculationItemWithNumber)ca.Target).IsFinished);
                    }

                    // Uses the edge's own IsTargetFamily flag rather than a property of the
                    // target.
                    if (filter.OnlyFamilyItems)
                    {
                        edges = edges.Where(ca => ca.Target != null && ca.IsTargetFamily);
                    }

                    if (filter.PostCategoryNotSet)
                    {
                        // Because && binds tighter than ||, this keeps 'P' targets with no
                        // selected tags plus every 'E' and 'G' target regardless of tags.
                        edges = edges.Where(ca => ca.Target != null && ca.Target.ItemType == 'P' && ca.Target.NoSelectedTags || ca.Target.ItemType == 'E' || ca.Target.ItemType == 'G');
                    }

                    // NsCodeContains is tested on both containers and their children: an element
                    // passes if it or any of its children match, and a group passes if any such
                    // element or direct child matches.
                    if (!string.IsNullOrEmpty(filter.NSCode))
                    {
                        edges = edges.Where(ca =>
                        {
                            if (ca.Target.IsGroup())
                            {
                                return ca.Target.OutEdges.Any(e =>
                                {
                                    if (e.Target.IsElement())
                                    {
                                        return e.Target.OutEdges.Any(p => p.Target.NsCodeContains(filter.NSCode)) || e.Target.NsCodeContains(filter.NSCode);
                                    }
                                    return e.Target.NsCodeContains(filter.NSCode);
                                });
                            }
                            if (ca.Target.IsElement())
                            {
                                return ca.Target.OutEdges.Any(p => p.Target.NsCodeContains(filter.NSCode)) || ca.Target.NsCodeContains(filter.NSCode);
                            }
                            return ca.Target.NsCodeContains(filter.NSCode);
                        });
                    }
                }
                #endregion

                #region Расчетный элемент (группа)
                // A 'G' item does not get the account-plan, milestone or trade-number rules, only
                // name, category and NS-code checks.
                if (item.ItemType == 'G')
                {
                    if (!string.IsNullOrEmpty(filter.ElementName))
                    {
                        // Keeps only 'E' targets with a matching name. The negated "< 0" test is
                        // the same as ">= 0", so posts under the group are dropped by this rule.
                        edges = edges.Where(ca => ca.Target != null && ca.Target.ItemType == 'E' && !(ca.Target.Name.IndexOf(filter.ElementName, StringComparison.CurrentCultureIgnoreCase) < 0));
                    }
                    if (!string.IsNullOrEmpty(filter.PostName))
                    {
                        edges = edges.Where(ca =>
                        {
                            if (ca.Target.IsElement())
                            {
                                return ca.Target.OutEdges.Any(i => i.Target.Name.IndexOf(filter.PostName, StringComparison.CurrentCultureIgnoreCase) >= 0);
                            }
                            return ca.Target.Name.IndexOf(filter.PostName, StringComparison.CurrentCultureIgnoreCase) >= 0;
                        });
                    }
                    else if (!string.IsNullOrEmpty(filter.ResourceName))
                    {
                        edges = edges.Where(ca =>
                        {
                            if (ca.Target.IsElement())
                            {
                                // Resource names are looked up two levels below an element target,
                                // meaning the children of its posts.
                                return ca.Target.OutEdges.SelectMany(x => x.Target.OutEdges).Any(i => i.Target.Name.IndexOf(filter.ResourceName, StringComparison.CurrentCultureIgnoreCase) >= 0);
                            }
                            return ca.Target.OutEdges.Any(i => i.Target.Name.IndexOf(filter.ResourceName, StringComparison.CurrentCultureIgnoreCase) >= 0);
                        });
                    }
                    if (filter.PostCategoryNotSet)
                    {
                        // Same precedence as in the 'C' rule: 'P' targets need NoSelectedTags,
                        // while every 'E' target passes.
                        edges = edges.Where(ca => ca.Target != null && ca.Target.ItemType == 'P' && ca.Target.NoSelectedTags || ca.Target.ItemType == 'E');
                    }

                    if (!string.IsNullOrEmpty(filter.NSCode))
                    {
                        edges = edges.Where(ca =>
                        {
                            if (ca.Target.IsElement())
                            {
                                // An element passes if it or any direct child matches. A
                                // non-element target must be a post whose own NS code matches.
                                return ca.Target.NsCodeContains(filter.NSCode) || ca.Target.OutEdges.Any(x => x.Target.NsCodeContains(filter.NSCode));
                            }
                            return ca.Target.IsPost() && ca.Target.NsCodeContains(filter.NSCode);
                        });
                    }
                }
                #endregion

                #region  Расчетный элемент (объект расчета)
                // A 'C' item with IsPostCalculation enters this section too. Its edges must then
                // also pass these rules on top of the ones already added in the 'C' section.
                if (item.ItemType == 'E' || (item.ItemType == 'C' && item.CalculationSettings.IsPostCalculation))
                {
                    if (item.ItemType == 'C' && !string.IsNullOrEmpty(filter.PostName))
                    {
                        // For 'C' items, the null-target check is included; for 'E' items, the
                        // same name test is applied without it.
                        edges = edges.Where(ca => ca.Target != null && !(ca.Target.Name.IndexOf(filter.PostName, StringComparison.CurrentCultureIgnoreCase) < 0));
                    }
                    else if (item.ItemType == 'E' && !string.IsNullOrEmpty(filter.PostName))
                    {
                        edges = edges.Where(ca => ca.Target.Name.IndexOf(filter.PostName, StringComparison.CurrentCultureIgnoreCase) >= 0);
                    }

                    if (item.ItemType == 'C' && !string.IsNullOrEmpty(filter.ResourceName))
                    {
                        // Resource matching here looks only one level below each target, whatever
                        // the item type.
                        edges = edges.Where(ca => ca.Target != null && ca.Target.OutEdges.Any(e => e.Target.Name.IndexOf(filter.ResourceName, StringComparison.CurrentCultureIgnoreCase) >= 0));
                    }
                    else if (item.ItemType == 'E' && !string.IsNullOrEmpty(filter.ResourceName))
                    {
                        edges = edges.Where(ca => ca.Target.OutEdges.Any(i => i.Target.Name.IndexOf(filter.ResourceName, StringComparison.CurrentCultureIgnoreCase) >= 0));
                    }

                    // Если выбран конкретный проектный номер 
                    if (filter.MilestoneId != null || filter.MilestoneNotSet)
                    {
                        Guid? milestoneToCheck = filter.MilestoneNotSet ? (Guid?)null : filter.MilestoneId;
                        // Only 'P' targets can pass. So when any milestone setting is active, all
                        // non-post edges under an 'E' item are removed.
                        edges = edges.Where(ca =>
                        {
                            if (ca.Target != null && ca.Target.ItemType == 'P')
                            {
                                return ((IPost)ca.Target).MilestoneId == milestoneToCheck;
                            }
                            return false;
                        });
                    }

                    // Если выбран конкретный номер проводки
                    if (!string.IsNullOrEmpty(filter.TradeNumber) || filter.TradeNumberNotSet)
                    {
                        var tradeToCheck = filter.TradeNumberNotSet ? null : filter.TradeNumber;
                        // Exact TradeNr match on post targets only; null is matched when
                        // TradeNumberNotSet is set.
                        edges = edges.Where(ca => ca.Target != null && ca.Target.ItemType == 'P' && ((IPost)ca.Target).TradeNr == tradeToCheck);
                    }

                    // NSCode поиск
                    if (!string.IsNullOrEmpty(filter.NSCode))
                    {
                        // The source of every edge here is the item itself. So when the item's own
                        // NS code matches, every edge passes this rule.
                        edges = edges.Where(ca => ca.Target.NsCodeContains(filter.NSCode) || ca.Source.NsCodeContains(filter.NSCode));
                    }

                    if (filter.InOutCode != null)
                    {
                        // Only 'P' targets whose InOutCode equals the filter's value remain; the
                        // value is compared directly.
                        edges = edges.Where(ca => ca.Target != null && ca.Target.ItemType == 'P' && ((IPost)ca.Target).InOutCode == filter.InOutCode);
                    }
                    if (filter.PostCategoryNotSet)
                    {
                        // Unlike the 'C' and 'G' variants, this applies NoSelectedTags to every
                        // target type.
                        edges = edges.Where(ca => ca.Target != null && ca.Target.NoSelectedTags);
                    }
                    if (filter.OnlyNotFinished)
                    {
                        // Same unconditional cast as in the 'C' section: every target here must
                        // implement ICalculationItemWithNumber.
                        edges = edges.Where(ca => ca.Target != null && !((ICalculationItemWithNumber)ca.Target).IsFinished);
                    }
                }
                #endregion

                #region Расчетный элемент Зависимость 
                else if (item.ItemType == 'P')
                {
                    // Фильтр по типу ресурса
                    if (filter.Kind != null)
                    {
                        // Every out-edge target of a 'P' item must implement IResource when Kind
                        // is set, since the cast is unconditional.
                        edges = edges.Where(ca => ca.Target != null && ((IResource)ca.Target).Kind == filter.Kind);
                    }
                    if (!string.IsNullOrEmpty(filter.ResourceName))
                    {
                        edges = edges.Where(ca => ca.Target != null && !(ca.Target.Name.IndexOf(filter.ResourceName, StringComparison.CurrentCultureIgnoreCase) < 0));
                    }
                    if (filter.ResourceCategoryNotSet)
                    {
                        // Here the tag check is on the edge itself, not on its target as in the
                        // other category rules.
                        edges = edges.Where(ca => ca.Target != null && ca.NoSelectedTags);
                    }
                }
                #endregion

                // Keeps an edge if a zero shows up anywhere in its chain: its own QuantitySum, its
                // target's SumQuantity, a child edge's QuantitySum, or a grandchild edge's
                // QuantitySum. For example, an edge with sum 5 whose target has sum 5 and child
                // edges with sums 2 and 0 is kept at the child check. If all values are non-zero,
                // the edge is dropped, and so is a non-zero edge with a null target.
                if (filter.ZeroItemsQuantities)
                {
                    edges = edges.Where(ca =>
                    {
                        if (ca.QuantitySum != 0)
                        {
                            if (ca.Target == null || ca.Target.SumQuantity != 0)
                            {
                                if (ca.Target == null || !ca.Target.OutEdges.Any(e => e.QuantitySum == 0))
                                {
                                    return ca.Target != null && ca.Target.OutEdges.SelectMany(x => x.Target.OutEdges).Any(e => e.QuantitySum == 0);
                                }
                            }
                        }

                        // Reached when the edge, the target sum or a child edge is zero, so any of
                        // those keeps the edge.
                        return true;
                    });
                }

                // Поиск (сложный фильтр) по Наименованию
                if (!string.IsNullOrEmpty(filter.SearchName))
                {
                    // Applied last and for every item type: a case-insensitive substring match on
                    // the direct target's name only.
                    edges = edges.Where(ca => ca.Target != null && !(ca.Target.Name.IndexOf(filter.SearchName, StringComparison.CurrentCultureIgnoreCase) < 0));
                }
            }
            // The chain is deferred, so all predicates above run only when this result is
            // enumerated.
            return new ObservableEnumerable<ICalculationEdge>(edges);
        }
    }
}
