/*
 * Stores the settings that a Calculation reads while it recalculates. Calculation reads
 * AutoCalculate, IsTemplate and ProfitsAdvancedModeIsEnabled from it, and subscribes to its
 * PropertyChanged event so that a SortMode change rebuilds Root's filtered edges. Almost every
 * member is an auto-property with no validation, and the class does not derive one value from
 * another. Filter, PriceDecimalPrecision and QuantityDecimalPrecision are also implemented
 * explicitly for ICalculationSettings. Those implementations convert between the interface's types
 * and the stored ones, so values read back through the interface can differ from the values
 * written through it.
 */
using System;
using Qualeria.Calculation.Common.Format;
using Qualeria.Calculation.Common.Interfaces;
using Qualeria.Calculation.Common.Menu;
using Qualeria.Calculation.Common.Utils;
using Qualeria.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QuickGraph;
namespace Qualeria.Calculation.Common.Dtos
{
    /// <getter>
    /// Gets or sets settings used in CalculationDto
    /// </getter>
    /// <setter>
    /// Gets or sets settings used in CalculationDto
    /// </setter>
    public class CalculationSettings : NotifyObject, ICalculationSettings
    {
        /// <include file='CalculationDtoSettings.doc.xml' path='doc/members/member[@name="P:Qualeria.OfferV2.DataTransferObjects.CalculationDtoSettings.AllowSendPropertyChanged"]/*' />
        public bool AllowSendPropertyChanged { get; set; }

        /// <include file='CalculationDtoSettings.doc.xml' path='doc/members/member[@name="P:Qualeria.OfferV2.DataTransferObjects.CalculationDtoSettings.AutoCalculate"]/*' />
        public bool AutoCalculate { get; set; }

        /// <include file='CalculationDtoSettings.doc.xml' path='doc/members/member[@name="P:Qualeria.OfferV2.DataTransferObjects.CalculationDtoSettings.DoRateChangeEvent"]/*' />
        public bool DoRateChangeEvent { get; set; }

        /// <include file='CalculationDtoSettings.doc.xml' path='doc/members/member[@name="P:Qualeria.OfferV2.DataTransferObjects.CalculationDtoSettings.FreightClassAPercentage"]/*' />
        public double? FreightClassAPercentage { get; set; }

        /// <include file='CalculationDtoSettings.doc.xml' path='doc/members/member[@name="P:Qualeria.OfferV2.DataTransferObjects.CalculationDtoSettings.FreightClassBPercentage"]/*' />
        public double? FreightClassBPercentage { get; set; }

        /// <include file='CalculationDtoSettings.doc.xml' path='doc/members/member[@name="P:Qualeria.OfferV2.DataTransferObjects.CalculationDtoSettings.FreightClassCPercentage"]/*' />
        public double? FreightClassCPercentage { get; set; }

        /// <include file='CalculationDtoSettings.doc.xml' path='doc/members/member[@name="P:Qualeria.OfferV2.DataTransferObjects.CalculationDtoSettings.FreightClassDPercentage"]/*' />
        public double? FreightClassDPercentage { get; set; }

        /// <include file='CalculationDtoSettings.doc.xml' path='doc/members/member[@name="P:Qualeria.OfferV2.DataTransferObjects.CalculationDtoSettings.IsCalculating"]/*' />
        public bool IsCalculating { get; set; }

        /// <include file='CalculationDtoSettings.doc.xml' path='doc/members/member[@name="P:Qualeria.OfferV2.DataTransferObjects.CalculationDtoSettings.IsCalculationItemTemplates"]/*' />
        public bool IsCalculationItemTemplates { get; set; }

        /// <include file='CalculationDtoSettings.doc.xml' path='doc/members/member[@name="P:Qualeria.OfferV2.DataTransferObjects.CalculationDtoSettings.IsSharedCalculationItemTemplates"]/*' />
        public bool IsSharedCalculationItemTemplates { get; set; }

        /// <include file='CalculationDtoSettings.doc.xml' path='doc/members/member[@name="P:Qualeria.OfferV2.DataTransferObjects.CalculationDtoSettings.MenuRoot"]/*' />
        public MenuRoot MenuRoot { get; set; }

        /// <include file='CalculationDtoSettings.doc.xml' path='doc/members/member[@name="P:Qualeria.OfferV2.DataTransferObjects.CalculationDtoSettings.NumberFormat"]/*' />
        public NumberFormat NumberFormat { get; set; }

        /// <include file='CalculationDtoSettings.doc.xml' path='doc/members/member[@name="P:Qualeria.OfferV2.DataTransferObjects.CalculationDtoSettings.NumberFormatElements"]/*' />
        public NumberFormat NumberFormatElements { get; set; }

        /// <include file='CalculationDtoSettings.doc.xml' path='doc/members/member[@name="P:Qualeria.OfferV2.DataTransferObjects.CalculationDtoSettings.PriceIndex"]/*' />
        public PriceIndex PriceIndex { get; set; }

        /// <include file='CalculationDtoSettings.doc.xml' path='doc/members/member[@name="P:Qualeria.OfferV2.DataTransferObjects.CalculationDtoSettings.Salary"]/*' />
        public double Salary { get; set; }

        /// <include file='CalculationDtoSettings.doc.xml' path='doc/members/member[@name="P:Qualeria.OfferV2.DataTransferObjects.CalculationDtoSettings.VAT"]/*' />
        public double? VAT { get; set; }

        /// <include file='CalculationDtoSettings.doc.xml' path='doc/members/member[@name="P:Qualeria.OfferV2.DataTransferObjects.CalculationDtoSettings.ProfitMachine"]/*' />
        public double? ProfitMachine { get; set; }

        /// <include file='CalculationDtoSettings.doc.xml' path='doc/members/member[@name="P:Qualeria.OfferV2.DataTransferObjects.CalculationDtoSettings.ProfitMaterial"]/*' />
        public double? ProfitMaterial { get; set; }

        /// <include file='CalculationDtoSettings.doc.xml' path='doc/members/member[@name="P:Qualeria.OfferV2.DataTransferObjects.CalculationDtoSettings.ProfitMiscellaneous"]/*' />
        public double? ProfitMiscellaneous { get; set; }

        /// <include file='CalculationDtoSettings.doc.xml' path='doc/members/member[@name="P:Qualeria.OfferV2.DataTransferObjects.CalculationDtoSettings.ProfitsAdvancedModeBuildingPart"]/*' />
        public int? ProfitsAdvancedModeBuildingPart { get; set; }

        /// <include file='CalculationDtoSettings.doc.xml' path='doc/members/member[@name="P:Qualeria.OfferV2.DataTransferObjects.CalculationDtoSettings.ProfitsAdvancedModeData"]/*' />
        public string ProfitsAdvancedModeData { get; set; }

        /// <include file='CalculationDtoSettings.doc.xml' path='doc/members/member[@name="P:Qualeria.OfferV2.DataTransferObjects.CalculationDtoSettings.ProfitsAdvancedModeIsEnabled"]/*' />
        public bool ProfitsAdvancedModeIsEnabled { get; set; }

        /// <include file='CalculationDtoSettings.doc.xml' path='doc/members/member[@name="P:Qualeria.OfferV2.DataTransferObjects.CalculationDtoSettings.ProfitSalary"]/*' />
        public double? ProfitSalary { get; set; }

        /// <include file='CalculationDtoSettings.doc.xml' path='doc/members/member[@name="P:Qualeria.OfferV2.DataTransferObjects.CalculationDtoSettings.ProfitSubContractor"]/*' />
        public double? ProfitSubContractor { get; set; }

        /// <include file='CalculationDtoSettings.doc.xml' path='doc/members/member[@name="P:Qualeria.OfferV2.DataTransferObjects.CalculationDtoSettings.ProfitSupportingMaterial"]/*' />
        public double? ProfitSupportingMaterial { get; set; }

        /// <include file='CalculationDtoSettings.doc.xml' path='doc/members/member[@name="P:Qualeria.OfferV2.DataTransferObjects.CalculationDtoSettings.SortMode"]/*' />
        public SortMode SortMode { get; set; }

        /// <include file='CalculationDtoSettings.doc.xml' path='doc/members/member[@name="P:Qualeria.OfferV2.DataTransferObjects.CalculationDtoSettings.TimeAdditionTableSum"]/*' />
        public double TimeAdditionTableSum { get; set; }

        /// <include file='CalculationDtoSettings.doc.xml' path='doc/members/member[@name="P:Qualeria.OfferV2.DataTransferObjects.CalculationDtoSettings.TimeTariffAdditionSum"]/*' />
        public double TimeTariffAdditionSum { get; set; }

        /// <include file='CalculationDtoSettings.doc.xml' path='doc/members/member[@name="P:Qualeria.OfferV2.DataTransferObjects.CalculationDtoSettings.UseNewTimeTariff"]/*' />
        public bool UseNewTimeTariff { get; set; }

        /// <include file='CalculationDtoSettings.doc.xml' path='doc/members/member[@name="P:Qualeria.OfferV2.DataTransferObjects.CalculationDtoSettings.UseTimeTariff"]/*' />
        public bool UseTimeTariff { get; set; }

        /// <include file='CalculationDtoSettings.doc.xml' path='doc/members/member[@name="P:Qualeria.OfferV2.DataTransferObjects.CalculationDtoSettings.Filter"]/*' />
        public CalculationItemFilter Filter { get; set; }

        /// <include file='CalculationDtoSettings.doc.xml' path='doc/members/member[@name="P:Qualeria.OfferV2.DataTransferObjects.CalculationDtoSettings.ProfitFastener"]/*' />
        public double? ProfitFastener { get; set; }

        /// <include file='CalculationDtoSettings.doc.xml' path='doc/members/member[@name="P:Qualeria.OfferV2.DataTransferObjects.CalculationDtoSettings.IsTemplate"]/*' />
        public bool IsTemplate { get; set; }

        /// <include file='CalculationDtoSettings.doc.xml' path='doc/members/member[@name="P:Qualeria.OfferV2.DataTransferObjects.CalculationDtoSettings.IsPerformingBatchOperation"]/*' />
        public bool IsPerformingBatchOperation { get; set; }

        /// <include file='CalculationDtoSettings.doc.xml' path='doc/members/member[@name="P:Qualeria.OfferV2.DataTransferObjects.CalculationDtoSettings.NS3459Version"]/*' />
        public string NS3459Version { get; set; }

        /// <include file='CalculationDtoSettings.doc.xml' path='doc/members/member[@name="P:Qualeria.OfferV2.DataTransferObjects.CalculationDtoSettings.IsNS3459Quotation"]/*' />
        public bool IsNS3459Quotation { get; set; }

        /// <include file='CalculationDtoSettings.doc.xml' path='doc/members/member[@name="P:Qualeria.OfferV2.DataTransferObjects.CalculationDtoSettings.IsPostCalculation"]/*' />
        public bool IsPostCalculation { get; set; }

        /// <include file='CalculationDtoSettings.doc.xml' path='doc/members/member[@name="P:Qualeria.OfferV2.DataTransferObjects.CalculationDtoSettings.IsElementCalculation"]/*' />
        public bool IsElementCalculation { get; set; }

        /// <include file='CalculationDtoSettings.doc.xml' path='doc/members/member[@name="P:Qualeria.OfferV2.DataTransferObjects.CalculationDtoSettings.IsProcessBased"]/*' />
        public bool IsProcessBased { get; set; }

        /// <include file='CalculationDtoSettings.doc.xml' path='doc/members/member[@name="P:Qualeria.OfferV2.DataTransferObjects.CalculationDtoSettings.StandardCodeType"]/*' />
        public CodeType StandardCodeType { get; set; }

        /// <include file='CalculationDtoSettings.doc.xml' path='doc/members/member[@name="P:Qualeria.OfferV2.DataTransferObjects.CalculationDtoSettings.Type"]/*' />
        public CalculationType Type { get; set; }

        /// <include file='CalculationDtoSettings.doc.xml' path='doc/members/member[@name="P:Qualeria.OfferV2.DataTransferObjects.CalculationDtoSettings.SubType"]/*' />
        public CalculationSubType SubType { get; set; }

        /// <include file='CalculationDtoSettings.doc.xml' path='doc/members/member[@name="P:Qualeria.OfferV2.DataTransferObjects.CalculationDtoSettings.LockStatus"]/*' />
        public LockStatus LockStatus { get; set; }

        /// <include file='CalculationDtoSettings.doc.xml' path='doc/members/member[@name="P:Qualeria.OfferV2.DataTransferObjects.CalculationDtoSettings.PriceDecimalPrecision"]/*' />
        public int PriceDecimalPrecision { get; set; }

        /// <include file='CalculationDtoSettings.doc.xml' path='doc/members/member[@name="P:Qualeria.OfferV2.DataTransferObjects.CalculationDtoSettings.QuantityDecimalPrecision"]/*' />
        public int QuantityDecimalPrecision { get; set; }

        /// <include file='CalculationDtoSettings.doc.xml' path='doc/members/member[@name="P:Qualeria.OfferV2.DataTransferObjects.CalculationDtoSettings.GrossFloorArea"]/*' />
        public int? GrossFloorArea { get; set; }

        /// <include file='CalculationDtoSettings.doc.xml' path='doc/members/member[@name="Inst"]/*' />
        public CalculationSettings()
        {
        }

        /// <summary>
        /// The interface property has no field of its own: it reads and writes the public Filter
        /// property, so both names always refer to the same stored filter.
        /// </summary>
        ICalculationItemFilter ICalculationSettings.Filter
        {
            get => Filter;
            // The as-cast stores null for any ICalculationItemFilter that is not a
            // CalculationItemFilter. Assigning such a filter through the interface therefore
            // clears the current filter rather than keeping it.
            set => Filter = value as CalculationItemFilter;
        }

        /// <summary>
        /// The interface declares this as int?, but the class stores a plain int. A read through
        /// the interface is therefore never null.
        /// </summary>
        int? ICalculationSettings.PriceDecimalPrecision
        {
            get => PriceDecimalPrecision;
            // Null becomes 0. For example, setting null through the interface and then reading the
            // value back gives 0, which cannot be told apart from an explicit 0.
            set => PriceDecimalPrecision = value ?? 0;
        }

        /// <summary>
        /// This is the same int? to int adaptation as PriceDecimalPrecision, with the same result:
        /// null is stored as 0.
        /// </summary>
        int? ICalculationSettings.QuantityDecimalPrecision
        {
            // The getter widens the stored int to int?, so it always returns a value.
            get => QuantityDecimalPrecision;
            set => QuantityDecimalPrecision = value ?? 0;
        }

        public double SalaryPieceWork { get; set; }

        /// <summary>
        /// This string and the SalaryCalculatorSettings object below are separate auto-properties.
        /// Nothing in this class keeps them in step, so a caller that sets one has to update the
        /// other itself.
        /// </summary>
        public string SalaryCalculatorSettingsData { get; set; }

        /// <summary>
        /// This reference is kept as given and is not built from SalaryCalculatorSettingsData.
        /// </summary>
        public SalaryCalculatorSettings SalaryCalculatorSettings { get; set; }

        public double ReferenceServiceLife { get; set; }

        /// <summary>
        /// This is a nullable bool, so an unset value stays distinct from false. Any code that
        /// reads it has to decide how to treat null.
        /// </summary>
        public bool? UseIndexAdjustments { get; set; }

        public string NS3459ProjectId { get; set; }

        public string NS3459Currency { get; set; }

        public string NS3459ProjectName { get; set; }

        /// <summary>
        /// Unlike the GrossFloorArea property above, which is also an int?, this area and the
        /// heated one below are separate auto-properties. The class does not derive them from each
        /// other.
        /// </summary>
        public int? NetFloorArea { get; set; }

        public int? NetFloorHeatedArea { get; set; }

        /// <summary>
        /// This is nullable like UseIndexAdjustments, so null and false are distinct states. The
        /// percentage and the data string that follow it are stored independently of this flag.
        /// </summary>
        public bool? UsePlumberTariff { get; set; }

        /// <summary>
        /// The percentage is nullable, so a missing value is null rather than 0. Any computation
        /// that uses it must handle null first.
        /// </summary>
        public double? PlumberTariffPercent { get; set; }

        /// <summary>
        /// The tariff data is kept as a raw string, and this class does not parse or check it.
        /// </summary>
        public string PlumberTariffData { get; set; }

        /// <summary>
        /// This mirrors the plumber tariff trio: a nullable switch, a nullable percentage and a raw
        /// data string. None of the three is tied to the others here.
        /// </summary>
        public bool? UseElectroTariff { get; set; }

        public double? ElectroTariffPercent { get; set; }

        public string ElectroTariffData { get; set; }

        /// <summary>
        /// This is an opaque string that the class stores as given, with no parsing.
        /// </summary>
        public string EnvironmentalSettingsData { get; set; }

        /// <summary>
        /// The spelling of this property's name differs from TimeAdditionTableSum above. Serialized
        /// data is matched against the name as written here, so renaming it would change which key
        /// is read and written.
        /// </summary>
        public string TimeAdittionTableData { get; set; }

        /// <summary>
        /// This and the following TimeTariffAddition values are non-nullable doubles, so each one
        /// reads 0 until it is assigned. They are separate from TimeTariffAdditionSum above, which
        /// is not computed from them.
        /// </summary>
        public double TimeTariffAdditionShortLivedPieceWork { get; set; }

        public double TimeTariffAdditionMissingSerialEffect { get; set; }

        public double TimeTariffAdditionMissingRecurrence { get; set; }

        public double TimeTariffAdditionMissingStandardProduct { get; set; }

        public double TimeTariffAdditionTransportLargeMaterials { get; set; }

        public double TimeTariffAdditionNonTariffWork { get; set; }

        /// <summary>
        /// This is a reference type, so it stays null unless it is assigned, because the
        /// constructor sets nothing.
        /// </summary>
        public GeographicLocation GeographicLocation { get; set; }

        /// <summary>
        /// This timber factor is nullable, unlike the non-nullable addition values above, so an
        /// unset factor reads as null rather than 0.
        /// </summary>
        public double? TimeTariffFactorTimber { get; set; }
    }
}
