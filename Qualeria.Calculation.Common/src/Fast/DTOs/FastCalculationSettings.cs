/*
 * Holds a calculation's settings as plain properties, plus one table of time additions that is
 * kept in step with its XML text. The table is parsed from TimeAdittionTableData on first read and
 * cached in _timeAdditionTableRows. Assigning a table writes the XML back and recomputes
 * TimeAdditionTableSum from the row values. The cache is filled only while it is null, so writing
 * TimeAdittionTableData directly after the first read changes neither the cached table nor the
 * sum. The class is split into two partial declarations. The second holds the text-backed data
 * fields and the table property.
 */
using Qualeria.Calculation.Common.Dtos;
using Qualeria.Calculation.Common.Format;
using Qualeria.Calculation.Common.Interfaces;
using Qualeria.Calculation.Common.Menu;
using Qualeria.Utilities;
using Qualeria.Calculation.Common.Fast.DTOs;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Linq;
using System.Globalization;
using System.Xml.Linq;
using System.Text.Json;
using Menu = Qualeria.Calculation.Common.Menu;

namespace Qualeria.Calculation.Common.Fast.DTOs
{
    public partial class FastCalculationSettings : NotifyObject, ICalculationSettings
    {
        /// <summary>
        /// Cache for the parsed table. It stays null until the getter parses non-empty XML or the
        /// setter assigns a table.
        /// </summary>
        private TimeAdditionTableRows _timeAdditionTableRows;

        public bool AllowSendPropertyChanged { get; set; }

        public bool AutoCalculate { get; set; }

        public bool DoRateChangeEvent { get; set; }

        public double? FreightClassAPercentage { get; set; }

        public double? FreightClassBPercentage { get; set; }

        public double? FreightClassCPercentage { get; set; }

        public double? FreightClassDPercentage { get; set; }

        public bool IsCalculating { get; set; }

        public bool IsCalculationItemTemplates { get; set; }

        public bool IsSharedCalculationItemTemplates { get; set; }

        public MenuRoot MenuRoot { get; set; }

        public NumberFormat NumberFormat { get; set; }

        public NumberFormat NumberFormatElements { get; set; }

        public PriceIndex PriceIndex { get; set; }

        public bool? UseIndexAdjustments { get; set; }

        public double Salary { get; set; }

        public double SalaryPieceWork { get; set; }

        public string SalaryCalculatorSettingsData { get; set; }

        public SalaryCalculatorSettings SalaryCalculatorSettings { get; set; }

        public double ReferenceServiceLife { get; set; }

        public double? VAT { get; set; }

        public double? ProfitMachine { get; set; }

        public double? ProfitMaterial { get; set; }

        public double? ProfitMiscellaneous { get; set; }

        public int? ProfitsAdvancedModeBuildingPart { get; set; }

        public string ProfitsAdvancedModeData { get; set; }

        public bool ProfitsAdvancedModeIsEnabled { get; set; }

        public double? ProfitSalary { get; set; }

        public double? ProfitSubContractor { get; set; }

        public double? ProfitSupportingMaterial { get; set; }

        public SortMode SortMode { get; set; }

        /// <summary>
        /// The TimeAdditionTableRows setter overwrites this with the sum of its parseable row
        /// values. It is also a plain setter, so other code can overwrite it as well.
        /// </summary>
        public double TimeAdditionTableSum { get; set; }

        public double TimeTariffAdditionSum { get; set; }

        public bool UseNewTimeTariff { get; set; }

        public bool UseTimeTariff { get; set; }

        public bool? UsePlumberTariff { get; set; }

        public double? PlumberTariffPercent { get; set; }

        public string PlumberTariffData { get; set; }

        public bool? UseElectroTariff { get; set; }

        public double? ElectroTariffPercent { get; set; }

        public string ElectroTariffData { get; set; }

        public ICalculationItemFilter Filter { get; set; }

        public double? ProfitFastener { get; set; }

        public bool IsTemplate { get; set; }

        public bool IsPerformingBatchOperation { get; set; }

        public string NS3459Version { get; set; }

        public string NS3459ProjectId { get; set; }

        public string NS3459Currency { get; set; }

        public string NS3459ProjectName { get; set; }

        public bool IsNS3459Quotation { get; set; }

        public bool IsPostCalculation { get; set; }

        public bool IsElementCalculation { get; set; }

        public bool IsProcessBased { get; set; }

        public CodeType StandardCodeType { get; set; }

        public CalculationType Type { get; set; }

        public CalculationSubType SubType { get; set; }

        public LockStatus LockStatus { get; set; }

        public int? PriceDecimalPrecision { get; set; }

        public int? QuantityDecimalPrecision { get; set; }

        public int? GrossFloorArea { get; set; }

        public int? NetFloorArea { get; set; }

        public int? NetFloorHeatedArea { get; set; }
    }

    // Partial class for Data → Property synchronization
    public partial class FastCalculationSettings
    {
        // Data fields
        public string OfferTextStorage { get; set; }
        public string EnvironmentalSettingsData { get; set; }
        /// <summary>
        /// XML text behind TimeAdditionTableRows. Reading the table parses this once, and assigning
        /// the table rewrites it.
        /// </summary>
        public string TimeAdittionTableData { get; set; }

        /// <summary>
        /// Kept out of System.Text.Json output. The same data is carried as XML text in
        /// TimeAdittionTableData.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore]
        public TimeAdditionTableRows TimeAdditionTableRows
        {
            get
            {
                // Parses only when nothing is cached and text exists. A null or empty string
                // leaves the property null, and malformed XML makes XElement.Parse throw from
                // inside this getter.
                if (_timeAdditionTableRows == null && !string.IsNullOrEmpty(TimeAdittionTableData))
                {
                    _timeAdditionTableRows = XmlUtils.DeSerializeXml<TimeAdditionTableRows>(XElement.Parse(TimeAdittionTableData));
                }
                return _timeAdditionTableRows;
            }
            set
            {
                // Cache and text are updated together, so a later read returns this same instance
                // without parsing again.
                _timeAdditionTableRows = value;
                // A null table sets the text to null. If serialization yields null, the text also
                // becomes null.
                TimeAdittionTableData = value != null ? XmlUtils.SerializeXml<TimeAdditionTableRows>(value)?.ToString() : null;

                // A null or empty row list resets the sum to 0, so no total from an earlier table
                // is left behind.
                if (value?.Rows != null && value.Rows.Count > 0)
                {
                    double sum = 0;
                    foreach (var row in value.Rows)
                    {
                        // Values are parsed with InvariantCulture and NumberStyles.Any, whatever
                        // the user's locale. For example, "1.5" reads as 1.5, while "1,5" treats
                        // the comma as a group separator and reads as 15. Empty or unparseable
                        // values are skipped, so rows "2", "", "abc" and "0.5" sum to 2.5.
                        if (!string.IsNullOrEmpty(row.Value) && 
                            double.TryParse(row.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out double val))
                        {
                            sum += val;
                        }
                    }
                    TimeAdditionTableSum = sum;
                }
                else
                {
                    TimeAdditionTableSum = 0;
                }
            }
        }

        public double TimeTariffAdditionShortLivedPieceWork { get; set; }
        public double TimeTariffAdditionMissingSerialEffect { get; set; }
        public double TimeTariffAdditionMissingRecurrence { get; set; }
        public double TimeTariffAdditionMissingStandardProduct { get; set; }
        public double TimeTariffAdditionTransportLargeMaterials { get; set; }
        public double TimeTariffAdditionNonTariffWork { get; set; }
        public double BasicTimeConsumption { get; set; }

        public GeographicLocation GeographicLocation { get; set; }

        public string HouseType { get; set; }
        public string DrawingNo { get; set; }
        public DateTime? DrawingDate { get; set; }
        public DateTime? LastRevised { get; set; }
        public string Description { get; set; }
        public string Filepath { get; set; }
        public string FilepathConverted { get; set; }
        public double? TimeTariffFactorTimber { get; set; }
        public double? TimeTariffFactorMasonry { get; set; }
    }
}
