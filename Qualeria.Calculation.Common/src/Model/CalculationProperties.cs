/*
 * Holds one calculation's settings as plain auto-properties with no validation or logic, so each
 * value is whatever was last assigned. It implements ICalculationSettings. Its Type, SubType and
 * StandardCodeType are what ZenvoriaMenuRootFactory reads to choose menu levels. Nothing here
 * rebuilds MenuRoot when those three change. Nullable numbers and flags have a null state that is
 * separate from zero or false.
 */
using System;

using Qualeria.Calculation.Common.Interfaces;
using Qualeria.Calculation.Common.Dtos;
using Qualeria.Calculation.Common.Format;
using Qualeria.Calculation.Common.Menu;

namespace Qualeria.Calculation.Common.Model
{
    public class CalculationProperties : ICalculationSettings
    {
        /// <summary>
        /// This is Guid.Empty until assigned, because nothing in this class generates an id.
        /// </summary>
        public Guid CalculationId { get; set; }
        public string Name { get; set; }
        public string FilepathConverted { get; set; }
        public string Number { get; set; }
        public DateTime? TenderDate { get; set; }
        public SortMode SortMode { get; set; }
        public bool UseTimeTariff { get; set; }
        public bool UseNewTimeTariff { get; set; }

        /// <summary>
        /// Both sums are stored values. Nothing here recomputes them from the time-tariff addition
        /// properties or from TimeAdittionTableData when those change.
        /// </summary>
        public double TimeAdditionTableSum { get; set; }
        public double TimeTariffAdditionSum { get; set; }

        /// <summary>
        /// Calculation's ProfitSubContractor
        /// </summary>
        public double? ProfitSubContractor { get; set; }

        /// <summary>
        /// Calculation's ProfitSalary
        /// </summary>
        public double? ProfitSalary { get; set; }

        /// <summary>
        /// Calculation's ProfitMiscellaneous
        /// </summary>
        public double? ProfitMiscellaneous { get; set; }

        /// <summary>
        /// Calculation's ProfitMachine
        /// </summary>
        public double? ProfitMachine { get; set; }

        /// <summary>
        /// Calculation's ProfitMaterial
        /// </summary>
        public double? ProfitMaterial { get; set; }

        /// <summary>
        /// Calculation's ProfitSupportingMaterial
        /// </summary>
        public double? ProfitSupportingMaterial { get; set; }

        /// <summary>
        /// Calculation's ProfitFastener
        /// </summary>
        public double? ProfitFastener { get; set; }

        /// <summary>
        /// Calculation's determined markup computation mode
        /// </summary>
        public bool ProfitsAdvancedModeIsEnabled { get; set; }
        /// <summary>
        /// These are separate from ProfitsAdvancedModeIsEnabled, so setting that flag neither fills
        /// nor clears them.
        /// </summary>
        public int? ProfitsAdvancedModeBuildingPart { get; set; }
        public string ProfitsAdvancedModeData { get; set; }

        public double Salary { get; set; }
        public double SalaryPieceWork { get; set; }
        /// <summary>
        /// SalaryCalculatorSettingsData and SalaryCalculatorSettings are independent properties,
        /// and assigning one does not update the other.
        /// </summary>
        public string SalaryCalculatorSettingsData { get; set; }
        public SalaryCalculatorSettings SalaryCalculatorSettings { get; set; }
        public double ReferenceServiceLife { get; set; }
        /// <summary>
        /// A null VAT is a separate state from a rate of zero.
        /// </summary>
        public double? VAT { get; set; }
        public CodeType StandardCodeType { get; set; }

        public NumberFormat NumberFormat { get; set; }
        public NumberFormat NumberFormatElements { get; set; }
        /// <summary>
        /// MenuRoot is stored, not derived. ZenvoriaMenuRootFactory can build one from this
        /// object's Type, SubType and StandardCodeType.
        /// </summary>
        public MenuRoot MenuRoot { get; set; }
        public PriceIndex PriceIndex { get; set; }
        public bool? UseIndexAdjustments { get; set; }
        public bool IsTemplate { get; set; }
        public bool IsCalculationItemTemplates { get; set; }
        public bool IsSharedCalculationItemTemplates { get; set; }


        /// <summary>
        /// These flags are plain booleans and this class does not react to them. Any effect comes
        /// from the code that reads them.
        /// </summary>
        public bool DoRateChangeEvent { get; set; }
        public bool AutoCalculate { get; set; }
        public bool IsCalculating { get; set; }
        public bool AllowSendPropertyChanged { get; set; }

        public bool IsPerformingBatchOperation { get; set; }

        /// <summary>
        /// Each freight percentage is nullable, so an unset class reads as null rather than 0.
        /// </summary>
        public double? FreightClassAPercentage { get; set; }
        public double? FreightClassBPercentage { get; set; }
        public double? FreightClassCPercentage { get; set; }
        public double? FreightClassDPercentage { get; set; }

        /// <summary>
        /// Filter is null until assigned.
        /// </summary>
        public ICalculationItemFilter Filter { get; set; }

        public bool IsNS3459Quotation { get; set; }
        public string NS3459Version { get; set; }
        public string NS3459ProjectId { get; set; }
        public string NS3459Currency { get; set; }
        public string NS3459ProjectName { get; set; }
        /// <summary>
        /// These three flags are stored apart from Type and SubType, and nothing here keeps them
        /// consistent with those.
        /// </summary>
        public bool IsPostCalculation { get; set; }
        public bool IsElementCalculation { get; set; }
        public bool IsProcessBased { get; set; }
        public CalculationType Type { get; set; }
        public CalculationSubType SubType { get; set; }
        public LockStatus LockStatus { get; set; }
        /// <summary>
        /// A null precision is a separate state from zero decimal digits.
        /// </summary>
        public int? PriceDecimalPrecision { get; set; }
        public int? QuantityDecimalPrecision { get; set; }
        public int? GrossFloorArea { get; set; }
        public int? NetFloorArea { get; set; }
        public int? NetFloorHeatedArea { get; set; }
        /// <summary>
        /// For each tariff, the nullable on flag, the nullable percent and the data string are
        /// independent, so turning the flag on does not fill the other two.
        /// </summary>
        public bool? UsePlumberTariff { get; set; }
        public double? PlumberTariffPercent { get; set; }
        public string PlumberTariffData { get; set; }
        public bool? UseElectroTariff { get; set; }
        public double? ElectroTariffPercent { get; set; }
        public string ElectroTariffData { get; set; }
        public string EnvironmentalSettingsData { get; set; }
        public string TimeAdittionTableData { get; set; }
        /// <summary>
        /// These additions are non-nullable and default to 0. TimeTariffFactorTimber below can be
        /// null.
        /// </summary>
        public double TimeTariffAdditionShortLivedPieceWork { get; set; }
        public double TimeTariffAdditionMissingSerialEffect { get; set; }
        public double TimeTariffAdditionMissingRecurrence { get; set; }
        public double TimeTariffAdditionMissingStandardProduct { get; set; }
        public double TimeTariffAdditionTransportLargeMaterials { get; set; }
        public double TimeTariffAdditionNonTariffWork { get; set; }
        public double? TimeTariffFactorTimber { get; set; }

        public double BasicTimeConsumption { get; set; }
        public GeographicLocation GeographicLocation { get; set; }
        public string HouseType { get; set; }
        public string DrawingNo { get; set; }
        public DateTime? DrawingDate { get; set; }
        public DateTime? LastRevised { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// These update flags default to false, and this class does not act on them.
        /// </summary>
        public bool UpdateMarkup { get; set; }
        public bool UpdateStandardCodeType { get; set; }
        public bool UpdateTariff { get; set; }
    }
}
