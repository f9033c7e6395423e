/*
 * Declares the settings a calculation carries: markups per cost kind, salary, VAT, code and number
 * formats, menu root and price index. It also holds tariff and time tariff values, NS3459
 * quotation data, floor areas, decimal precision, lock status and runtime flags. Most members are
 * settable. The get-only ones, TimeTariffAdditionSum, SalaryPieceWork, IsNS3459Quotation,
 * IsPostCalculation, IsElementCalculation and IsProcessBased, are left to the implementation.
 */
using Qualeria.Calculation.Common.Format;
using Qualeria.Calculation.Common.Menu;

namespace Qualeria.Calculation.Common.Interfaces
{
    /// <summary>
    /// The settings a calculation is computed with: markups, salary, tariffs, numbering and the state
    /// flags that steer the recalculation.
    /// </summary>
    public interface ICalculationSettings
    {
        SortMode SortMode { get; set; }
        bool UseTimeTariff { get; set; }
        bool UseNewTimeTariff { get; set; }
        double TimeAdditionTableSum { get; set; }
        double TimeTariffAdditionSum { get; }
        /// <summary>
        /// The profit markups are nullable per cost kind, so each can be unset independently of the
        /// others.
        /// </summary>
        double? ProfitSubContractor { get; set; }
        double? ProfitSalary { get; set; }
        double? ProfitMiscellaneous { get; set; }
        double? ProfitMachine { get; set; }
        double? ProfitMaterial { get; set; }
        double? ProfitSupportingMaterial { get; set; }
        double? ProfitFastener { get; set; }
        /// <summary>
        /// The advanced profit mode pairs an on-off flag with an optional building part and a data
        /// string.
        /// </summary>
        bool ProfitsAdvancedModeIsEnabled { get; set; }
        int? ProfitsAdvancedModeBuildingPart { get; set; }
        string ProfitsAdvancedModeData { get; set; }
        double Salary { get; set; }
        double SalaryPieceWork { get; }
        /// <summary>
        /// Salary calculator settings appear both as a string and as an object; this interface does
        /// not tie the two together.
        /// </summary>
        string SalaryCalculatorSettingsData { get; set; }
        SalaryCalculatorSettings SalaryCalculatorSettings { get; set; }
        double ReferenceServiceLife { get; set; }
        double? VAT { get; set; }
        CodeType StandardCodeType { get; set; }
        /// <summary>
        /// Two number formats are kept, a general one and one for elements.
        /// </summary>
        NumberFormat NumberFormat { get; set; }
        NumberFormat NumberFormatElements { get; set; }
        MenuRoot MenuRoot { get; set; }
        PriceIndex PriceIndex { get; set; }
        bool? UseIndexAdjustments { get; set; }
        bool IsTemplate { get; set; }
        bool IsCalculationItemTemplates { get; set; }
        bool IsSharedCalculationItemTemplates { get; set; }
        bool DoRateChangeEvent { get; set; }
        bool AutoCalculate { get; set; }
        bool IsCalculating { get; set; }
        bool AllowSendPropertyChanged { get; set; }
        bool IsPerformingBatchOperation { get; set; }
        /// <summary>
        /// The freight percentages for classes A to D are nullable and separate from one another.
        /// </summary>
        double? FreightClassAPercentage { get; set; }
        double? FreightClassBPercentage { get; set; }
        double? FreightClassCPercentage { get; set; }
        double? FreightClassDPercentage { get; set; }
        ICalculationItemFilter Filter { get; set; }
        /// <summary>
        /// IsNS3459Quotation is get-only, while the NS3459 version, project id, currency and
        /// project name are settable.
        /// </summary>
        bool IsNS3459Quotation { get; }
        string NS3459Version { get; set; }
        string NS3459ProjectId { get; set; }
        string NS3459Currency { get; set; }
        string NS3459ProjectName { get; set; }
        bool IsPostCalculation { get; }
        bool IsElementCalculation { get; }
        bool IsProcessBased { get; }
        CalculationType Type { get; set; }
        CalculationSubType SubType { get; set; }
        LockStatus LockStatus { get; set; }
        int? PriceDecimalPrecision { get; set; }
        int? QuantityDecimalPrecision { get; set; }
        int? GrossFloorArea { get; set; }
        int? NetFloorArea { get; set; }
        int? NetFloorHeatedArea { get; set; }
        bool? UsePlumberTariff { get; set; }
        double? PlumberTariffPercent { get; set; }
        string PlumberTariffData { get; set; }
        bool? UseElectroTariff { get; set; }
        double? ElectroTariffPercent { get; set; }
        string ElectroTariffData { get; set; }
        string EnvironmentalSettingsData { get; set; }
        /// <summary>
        /// TimeAdittionTableData is spelled this way as a member name, so implementations and
        /// callers must use it as written.
        /// </summary>
        string TimeAdittionTableData { get; set; }
        double TimeTariffAdditionShortLivedPieceWork { get; set; }
        double TimeTariffAdditionMissingSerialEffect { get; set; }
        double TimeTariffAdditionMissingRecurrence { get; set; }
        double TimeTariffAdditionMissingStandardProduct { get; set; }
        double TimeTariffAdditionTransportLargeMaterials { get; set; }
        double TimeTariffAdditionNonTariffWork { get; set; }
        GeographicLocation GeographicLocation { get; set; }
        double? TimeTariffFactorTimber { get; set; }
    }
}
