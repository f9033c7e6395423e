/*
 * Creates MenuRoot objects that decide which item type each of up to three menu levels shows. The
 * caller can give the types directly, as an ordered sequence, or through calculation settings.
 * With settings, the types are picked from the calculation type, the code type and the subtype.
 * Any level that is not assigned keeps whatever value the parameterless MenuRoot constructor gives
 * it.
 */
using Qualeria.Calculation.Common.Interfaces;

using System.Collections.Generic;

namespace Qualeria.Calculation.Common.Menu
{
	public class ZenvoriaMenuRootFactory
	{
		public static MenuRoot ZenvoriaMenuRoot()
		{
			return new MenuRoot();
		}

		public static MenuRoot ZenvoriaMenuRoot(ICalculationSettings calculationSettings)
		{
			// Only Type, SubType and StandardCodeType are read from the settings.
			return ZenvoriaMenuRoot(calculationSettings.Type, calculationSettings.SubType, calculationSettings.StandardCodeType);
		}

		public static MenuRoot ZenvoriaMenuRoot(CalculationType calculationType, CalculationSubType calculationSubType, CodeType codeType)
		{
			var result = ZenvoriaMenuRoot();

			// First type of calculation: When building-based
			if (calculationType == CalculationType.BuildingBased)
			{
				// Building-based calculations always get BuildingPart, Floor, IsUnassigned,
				// whatever the code type and subtype are.
				result.Level1 = ZenvoriaMenuItemTypes.BuildingPart;
				result.Level2 = ZenvoriaMenuItemTypes.Floor;
				result.Level3 = ZenvoriaMenuItemTypes.IsUnassigned;
			}
			else
			{
				// Example: with ProcessCodeRail and PostCalcWithAdvancedNumbers the levels are
				// Place, Process, IsUnassigned. Any other subtype gives Place, IsUnassigned,
				// IsUnassigned.
				if (codeType == CodeType.ProcessCodeRail || codeType == CodeType.ProcessCodeRoad)
				{
					result.Level1 = ZenvoriaMenuItemTypes.Place;
					if (calculationSubType == CalculationSubType.PostCalcWithAdvancedNumbers)
					{
						result.Level2 = ZenvoriaMenuItemTypes.Process;
					}
					else
					{
						result.Level2 = ZenvoriaMenuItemTypes.IsUnassigned;
					}
				}
				else
				{
					// All other code types group by Chapter first. BuildingPart becomes the second
					// level only for PostCalcWithAdvancedNumbers.
					result.Level1 = ZenvoriaMenuItemTypes.Chapter;
					if (calculationSubType == CalculationSubType.PostCalcWithAdvancedNumbers)
					{
						result.Level2 = ZenvoriaMenuItemTypes.BuildingPart;
					}
					else
					{
						result.Level2 = ZenvoriaMenuItemTypes.IsUnassigned;
					}
				}
				result.Level3 = ZenvoriaMenuItemTypes.IsUnassigned;
			}
			return result;
		}

		public static MenuRoot ZenvoriaMenuRoot(ZenvoriaMenuItemTypes level1, ZenvoriaMenuItemTypes level2, ZenvoriaMenuItemTypes level3 = ZenvoriaMenuItemTypes.IsUnassigned)
		{
			return new MenuRoot
			{
				Level1 = level1,
				Level2 = level2,
				Level3 = level3
			};
		}

		public static MenuRoot ZenvoriaMenuRoot(IEnumerable<ZenvoriaMenuItemTypes> menuItemTypes)
		{
			var result = ZenvoriaMenuRoot();
			var ix = 1;
			// Only the first three types are used and any extra ones are skipped. Example:
			// [Chapter, Floor] sets Level1 to Chapter and Level2 to Floor, and Level3 keeps its
			// default.
			foreach (var mit in menuItemTypes)
			{
				if (ix == 1)
				{
					result.Level1 = mit;
				}
				else if (ix == 2)
				{
					result.Level2 = mit;
				}
				else if (ix == 3)
				{
					result.Level3 = mit;
				}
				ix++;
			}
			return result;
		}
	}
}
