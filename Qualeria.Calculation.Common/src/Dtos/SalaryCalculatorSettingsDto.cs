namespace Qualeria.Calculation.Common.Dtos
{
    public class SalaryCalculatorSettingsDto
    {
        /// <summary>
        /// Grundlön i SEK
        /// </summary>
        public double Salary { get; set; }

        /// <summary>
        /// Break-even kostnad per anställd i SEK (jämviktskostnad)
        /// </summary>
        public double BreakEvenCostPerEmployee { get; set; }

        /// <summary>
        /// Grundlön med kostnader i SEK.
        /// Dvs Grundlön (Salary) plus sociala + direkta kostnader.
        /// </summary>
        public double SalaryWithCosts { get; set; }

        /// <summary>
        /// Arbetstid per dag i timmar
        /// </summary>
        public double HoursPerDay { get; set; }

        /// <summary>
        /// Variabler för kostnadsberäkning
        /// </summary>
        public double DirectCosts { get; set; }
        public double SocialCosts { get; set; }
        public double FullCostSalary { get; set; }
        public double MarkupSalary { get; set; }
        public decimal SumSalary { get; set; }

        /// <summary>
        /// Om lönefältet är låst
        /// </summary>
        public bool IsSalaryLocked { get; set; }

        /// <summary>
        /// Om break-even/jämviktskostnad är aktiverad
        /// </summary>
        public bool IsBreakEvenCostEnabled { get; set; }
    }
}
