/*
 * Decides whether a calculation edge's target carries given number parts at one, two or three
 * levels. For each level, the filter number is trimmed and compared as a string with the part
 * NumberTool extracts for that level type. Level3Match calls Level2Match, which falls back to
 * Level1Match when no second-level number is given, so each deeper check adds one comparison on
 * top of the shallower ones.
 */
using Qualeria.Calculation.Common.Interfaces;
using Qualeria.Calculation.Common.Menu;
using Qualeria.Utilities;
using System;

namespace Qualeria.Calculation.Common.Utils
{
    public class AccountPlanMatch
    {
        /// <summary>
        /// Funksjon som bestemmer siste ledd i nummeret som finnes på innsendt kalkulasjonskant.
        /// </summary>
        public static Func<ZenvoriaMenuItemTypes, string, ICalculationEdge, bool> Level1Match = (levelType, number, edge) =>
        {
            // An edge without a target or without calculation settings never matches, because the
            // settings are needed for the code-type check below.
            if (edge.Target == null || edge.CalculationSettings == null)
            {
                return false;
            }

            string cleanNumberLevel1 = number.TrimZeros();
            // The target must implement ICalculationItemWithNumber, otherwise this cast throws.
            string partialNumberLevel1 = NumberTool.GetPostNumberPartValue((ICalculationItemWithNumber)edge.Target, levelType, true, false);
            
            // For road process codes, only the part before the first dot is compared, so a target
            // part "12.3" is matched against a filter of "12".
            if (edge.CalculationSettings.StandardCodeType == CodeType.ProcessCodeRoad && !string.IsNullOrEmpty(partialNumberLevel1) && partialNumberLevel1.Contains("."))
            {
                partialNumberLevel1 = partialNumberLevel1.Substring(0, partialNumberLevel1.IndexOf("."));
            }

            return partialNumberLevel1 == cleanNumberLevel1;
        };

        /// <summary>
        /// Funksjon som bestemmer sammenheng mellom to ledd i nummeret som finnes på innsendt kalkulasjonskant.
        /// </summary>
        public static Func<ZenvoriaMenuItemTypes, ZenvoriaMenuItemTypes, string, string, ICalculationEdge, bool> Level2Match = (l1Type, l2Type, l1Number, l2Number, edge) =>
        {
            if (edge.Target == null)
            {
                return false;
            }

            // A null second-level number means there is no level-2 filter, so the check is handed
            // to Level1Match.
            if (l2Number != null) // Hvis en andre level filter finnes
            {
                string cleanNumberLevel1 = l1Number.TrimZeros();
                string cleanNumberLevel2 = l2Number.TrimZeros();
                string partialNumberLevel1 = NumberTool.GetPostNumberPartValue((ICalculationItemWithNumber)edge.Target, l1Type, true, false);
                string partialNumberLevel2 = NumberTool.GetPostNumberPartValue((ICalculationItemWithNumber)edge.Target, l2Type, true, false);

                // When the target has no level-2 part, the source's level-2 part is used instead,
                // if the source carries numbers; the level-1 part still comes from the target.
                if (String.IsNullOrEmpty(partialNumberLevel2))
                {
                    //workspace fra hierarkiet krever dette.
                    if (edge.Source is ICalculationItemWithNumber)
                    {
                        partialNumberLevel2 = NumberTool.GetPostNumberPartValue((ICalculationItemWithNumber)edge.Source, l2Type, true, false);
                    }
                }

                // With "-1" as the trimmed level-1 number, the target's level-1 part is ignored
                // and level 2 alone decides.
                if(cleanNumberLevel1 == "-1")
                {
                    //Bruker wildcard for overste nivå.
                    return partialNumberLevel2 == cleanNumberLevel2;
                }

                return partialNumberLevel1 == cleanNumberLevel1 && partialNumberLevel2 == cleanNumberLevel2;
            }
            else
            {
                // The null check on calculation settings only happens on this path, inside
                // Level1Match.
                return Level1Match(l1Type, l1Number, edge);
            }
        };

        /// <summary>
        /// Funksjon som bestemmer sammenheng mellom 3 ledd i nummeret som finnes på innsendt kalkulasjonskant.
        /// </summary>
        public static Func<ZenvoriaMenuItemTypes, ZenvoriaMenuItemTypes, ZenvoriaMenuItemTypes, string, string, string, ICalculationEdge, bool> Level3Match = (l1Type, l2Type, l3Type, l1Number, l2Number, l3Number, ca) =>
        {
            if (ca.Target == null)
            {
                return false;
            }

            // The level-3 part is compared only after levels 1 and 2 match, and it is taken from
            // the target alone, without the source fallback used for level 2.
            if (l3Number != null)
            {
                if (Level2Match(l1Type, l2Type, l1Number, l2Number, ca))
                {
                    string partialNumberLevel3 = NumberTool.GetPostNumberPartValue((ICalculationItemWithNumber)ca.Target, l3Type, true, false);
                    string cleanNumberLevel3 = l3Number.TrimZeros();
                    return partialNumberLevel3 == cleanNumberLevel3;
                }
                return false;
            }
            else
            {
                return Level2Match(l1Type, l2Type, l1Number, l2Number, ca);
            }
        };

        /// <summary>
        /// Matches an edge against a menu item at its own level, with its parents' types and numbers above it.
        /// </summary>
        public static bool LevelMatch(MenuItem item, ICalculationEdge edge)
        {
            if (item.Parent == null)
                return Level1Match(item.Type, item.Number, edge);
            if (item.Parent.Parent == null)
                return Level2Match(item.Parent.Type, item.Type, item.Parent.Number, item.Number, edge);
            return Level3Match(item.Parent.Parent.Type, item.Parent.Type, item.Type, item.Parent.Parent.Number, item.Parent.Number, item.Number, edge);
        }
    }
}
