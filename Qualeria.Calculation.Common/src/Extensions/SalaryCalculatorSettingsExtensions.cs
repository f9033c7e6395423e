/*
 * Extension method that copies each field of a SalaryCalculatorSettings into a new
 * SalaryCalculatorSettingsDto one to one; calling it on a null settings throws when the first
 * property is read.
 */
using Qualeria.Calculation.Common.Dtos;

namespace Qualeria.Calculation.Common.Extensions;

public static class SalaryCalculatorSettingsExtensions
{
    public static SalaryCalculatorSettingsDto ToDTO(this SalaryCalculatorSettings settings)
    {
        return new SalaryCalculatorSettingsDto
        {
            Salary = settings.Salary,
            SalaryWithCosts = settings.SalaryWithCosts,
            BreakEvenCostPerEmployee = settings.BreakEvenCostPerEmployee,
            HoursPerDay = settings.HoursPerDay,
            DirectCosts = settings.DirectCosts,
            SocialCosts = settings.SocialCosts,
            FullCostSalary = (double)settings.FullCostSalary,
            MarkupSalary = (double)settings.MarkupSalary,
            SumSalary = settings.SumSalary,
            IsSalaryLocked = settings.IsSalaryLocked,
            IsBreakEvenCostEnabled = settings.IsBreakEvenCostEnabled
        };
    }
}
