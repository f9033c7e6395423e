/*
 * Holds one item's labour cost settings, kept as a JSON string on a MarkupItem, and derives an
 * hourly wage, cost factors and a marked-up total from them. Load and Save convert between string
 * and object, turning failures into null or an empty string instead of exceptions.
 * SetSalaryDataForMarkupItem chains them: it loads the settings or builds defaults, copies the
 * derived values onto the item and saves back. Every change to an input goes through
 * CalculateSalaryAndSumSalary, which rebuilds the dependent fields.
 */
using Qualeria.Calculation.Common.Markup;
using Qualeria.Calculation.Common.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace Qualeria.Calculation.Common
{
    public class SalaryCalculatorSettings
    {
        public static Guid SettingsId => Guid.Parse("{6545C206-A550-464A-B280-210B488ED3B7}");

        public double Salary { get; set; }

        public double SalaryWithCosts { get; set; }

        public double BreakEvenCostPerEmployee { get; set; }

        public double HoursPerDay { get; set; }

        public double DirectCosts { get; set; }

        public double SocialCosts { get; set; }

        public decimal FullCostSalary { get; set; }

        public decimal MarkupSalary { get; set; }

        public decimal SumSalary { get; set; }

        public bool IsSalaryLocked { get; set; }

        public bool IsBreakEvenCostEnabled { get; set; }
        public bool IsBreakEvenCostAddedToMarkupSalary { get; set; }

        /// <summary>
        /// Returns an empty string both for a null argument and when serialization throws.
        /// Reference handling adds $id entries to the JSON, and null properties are left out.
        /// </summary>
        public static string Save(SalaryCalculatorSettings settings)
        {
            if (settings == null)
            {
                return string.Empty;
            }

            string result = string.Empty;

            try
            {
                result = JsonConvert.SerializeObject(
                    settings,
                    Formatting.Indented,
                    new JsonSerializerSettings
                    {
                        PreserveReferencesHandling = PreserveReferencesHandling.All,
                        TypeNameHandling = TypeNameHandling.None,
                        NullValueHandling = NullValueHandling.Ignore
                    }
                );
            }
            catch 
            {
                result = string.Empty;
            }

            return result;
        }

        public static bool SetSalaryDataForMarkupItem(
            MarkupItem markupItem, 
            string calculationSettingsString = null)
        {
            if (markupItem == null)
            {
                return false;
            }

            // An explicit settings string wins over the item's stored data. Defaults are built
            // only when neither one loads: the item's price becomes the full cost salary, and its
            // salary markup, or 0 when it has none, becomes MarkupSalary. Settings that do load
            // keep their own values and ignore the current price and markup.
            var data = LoadOrCreateIfEmpty(
                calculationSettingsString ?? markupItem.SalaryCalculatorData,
                (double)markupItem.Price,
                markupItem.GetMarkup(ResourceKind.Salary) ?? 0.0);

            markupItem.PricePieceWork = (decimal)data.Salary;
            markupItem.SocialCostFactor = data.GetSocialCostFactor();
            markupItem.SocialAndDirecCostFactor = data.GetSocialAndDirecCostFactor();
            // Saving again keeps fields that the recalculation may have changed, such as Salary or
            // DirectCosts.
            markupItem.SalaryCalculatorData = Save(data);
            return true;
        }

        public static SalaryCalculatorSettings LoadOrCreateIfEmpty(string settingsString, double salary, double profit = 0)
        {
            var settings = Load(settingsString);
            if (settings == null)
            {
                settings = new SalaryCalculatorSettings();
                settings.SetDefaultValues(salary, profit);
            }
            return settings;
        }

        /// <summary>
        /// Gives null for empty or unparsable input instead of throwing. LoadOrCreateIfEmpty relies
        /// on that null to fall back to defaults.
        /// </summary>
        public static SalaryCalculatorSettings Load(string settingsString)
        {
            if (string.IsNullOrEmpty(settingsString))
            {
                return null;
            }

            SalaryCalculatorSettings settings = null;

            try
            {
                settings = JsonConvert.DeserializeObject<SalaryCalculatorSettings>(settingsString);
            }
            catch
            {
                return null;
            }

            return settings;
        }

        /// <summary>
        /// With setPercentages false, the current hours and cost percentages stay. A null
        /// isSalaryLocked keeps the current lock. Salary and markup must be set before the
        /// recalculation, because it derives the other fields from them.
        /// </summary>
        public void SetDefaultValues(double salary, double markupSalary, bool? isSalaryLocked = null, bool setPercentages = true)
        {
            if (setPercentages)
            {
                var isDanishUser = Calculator.IsDanishUser;

                this.HoursPerDay = 7.5;
                this.DirectCosts = (isDanishUser ? 35.74 : 54);
                this.SocialCosts = (isDanishUser ? 47.34 : 30.40);
            }

            if (isSalaryLocked != null)
            {
                this.IsSalaryLocked = isSalaryLocked.Value;
            }

            this.FullCostSalary = (decimal)salary;
            this.MarkupSalary = (decimal)markupSalary;
            CalculateSalaryAndSumSalary(this);
        }

        /// <summary>
        /// Changes the results only when IsBreakEvenCostEnabled is set, because the recalculation
        /// subtracts the amount only then.
        /// </summary>
        public void UpdateBreakEvenCost(double breakEvenCostPerEmployee)
        {
            this.BreakEvenCostPerEmployee = breakEvenCostPerEmployee;
            CalculateSalaryAndSumSalary(this);
        }

        public double GetSocialCostFactor()
        {
            return 1.0 + (this.SocialCosts / 100.0);
        }

        public double GetDirecCostFactor()
        {
            return 1.0 + (this.DirectCosts / 100.0);
        }

        /// <summary>
        /// Example: DirectCosts 54 and SocialCosts 30.4 give 1.54 × 1.304 = 2.00816.
        /// </summary>
        public double GetSocialAndDirecCostFactor()
        {
            var socialFactor = GetSocialCostFactor();
            var direcFactor = GetDirecCostFactor();
            return socialFactor * direcFactor;
        }

        /// <summary>
        /// Rebuilds SalaryWithCosts, then either Salary or DirectCosts depending on the lock, and
        /// finally SumSalary as FullCostSalary times 1 + MarkupSalary / 100. The break-even
        /// deduction does not enter SumSalary. Example: FullCostSalary 300 and MarkupSalary 20 give
        /// SumSalary 360.
        /// </summary>
        public static void CalculateSalaryAndSumSalary(SalaryCalculatorSettings settings)
        {
            // Factors
            decimal factor1 = new decimal(1 + settings.DirectCosts / 100.0);
            decimal factor2 = new decimal(1 + settings.SocialCosts / 100.0);

            // Calculate MarkupLabor:
            decimal markupFactor = 1 + settings.MarkupSalary / 100;
            settings.SalaryWithCosts = settings.IsBreakEvenCostEnabled 
                ? (double)settings.FullCostSalary - settings.BreakEvenCostPerEmployee
                : (double)settings.FullCostSalary;

            // When locked, Salary stays fixed and DirectCosts is adjusted instead, whenever Salary
            // times both factors no longer matches SalaryWithCosts to one decimal. Example: Salary
            // 150, SalaryWithCosts 300 and SocialCosts 30.4 give 2 / 1.304 ≈ 1.53374, so
            // DirectCosts becomes 53.3742. A Salary of 0 makes the factor 0, so DirectCosts
            // becomes -100.
            if (settings.IsSalaryLocked)
            {
                var a = Math.Round(new decimal(settings.Salary) * factor1 * factor2, 1);
                var b = (decimal)Math.Round(settings.SalaryWithCosts, 1);
                var sameValue = a == b;

                if (!sameValue)
                {
                    factor1 = new decimal(settings.Salary.Equals(0) ? 0.0 : (settings.SalaryWithCosts / settings.Salary));
                    factor1 /= factor2;

                    settings.DirectCosts = (double)((factor1 - 1) * 100);
                    settings.DirectCosts = Math.Round(settings.DirectCosts, 4);
                }
            }
            else // Unlocked mode: We recalculate the salary even though it may not have been changed.
            { 
                // Salary is SalaryWithCosts divided by both factors, so 300 with factors 1.54 and
                // 1.304 gives about 149.39, also when HoursPerDay is 0.
                settings.Salary = settings.SalaryWithCosts / ((double)factor1 * (double)factor2);
            }

            // SumLaborCost
            settings.SumSalary = settings.FullCostSalary * markupFactor;
        }
    }
}
