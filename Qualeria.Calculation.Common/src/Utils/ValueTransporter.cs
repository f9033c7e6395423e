/*
 * Copies values from one calculation object onto another, one interface facet at a time. Each item
 * method casts both arguments to the same interface with `as` and copies only when both casts
 * succeed, so a null or a non-matching argument leaves the target untouched without an exception.
 * The methods share no state and do not call each other, so a caller copying a whole item can run
 * whichever facet methods apply in any order. Only TransferNumberValues reports back, telling
 * whether the number changed. Two settings overloads copy calculation settings onto either a
 * FastCalculationSettings, with flags that pick which groups to copy, or an ICalculation, with no
 * flags.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Qualeria.Calculation.Common.Fast.DTOs;
using Qualeria.Calculation.Common.Format;
using Qualeria.Calculation.Common.Interfaces;
using Qualeria.Utilities;

namespace Qualeria.Calculation.Common.Utils
{
    /// <summary>
    /// Has only static methods and no fields, so it is never instantiated and no values carry over
    /// between calls.
    /// </summary>
    public class ValueTransporter
    {
        /// <summary>
        /// Tar verdiene fra en IGroup og legger dem til i en annen Group.
        /// </summary>
        public static void TransferGroupValues(ICalculationItem from, ICalculationItem to)
        {
            // With `as`, a source that is not a group, or a null source, gives null here and the
            // method simply returns. The same pattern guards every item method below.
            IGroup fromGroup = from as IGroup;

            if (fromGroup != null)
            {
                IGroup toGroup = to as IGroup;

                if (toGroup != null)
                {
                    toGroup.ItemSubType = fromGroup.ItemSubType;
                    toGroup.ChangeStatus = fromGroup.ChangeStatus;
                    toGroup.IsAcceptedChange = fromGroup.IsAcceptedChange;
                }
            }
        }
        /// <summary>
        /// Copies the four NS3459 identification fields as one set. If either side lacks
        /// IHaveNS3459ID, none of them is copied.
        /// </summary>
        public static void TransferNS3459Values(ICalculationItem from, ICalculationItem to)
        {
            IHaveNS3459ID fromCIwithNS3459 = from as IHaveNS3459ID;

            if (fromCIwithNS3459 != null)
            {
                IHaveNS3459ID toCIwithNS3459 = to as IHaveNS3459ID;

                if (toCIwithNS3459 != null)
                {
                    toCIwithNS3459.NS3459ID = fromCIwithNS3459.NS3459ID;
                    toCIwithNS3459.CodeName = fromCIwithNS3459.CodeName;
                    toCIwithNS3459.CodeRevision = fromCIwithNS3459.CodeRevision;
                    toCIwithNS3459.NS3459Number = fromCIwithNS3459.NS3459Number;
                }
            }
        }

        /// <summary>
        /// Copies the user description and both comment fields together. If either item lacks
        /// IHaveDescription, the target's text is left as it was.
        /// </summary>
        public static void TransferDescriptionValues(ICalculationItem from, ICalculationItem to)
        {
            IHaveDescription fromCIwithDescr = from as IHaveDescription;

            if (fromCIwithDescr != null)
            {
                IHaveDescription toCIwithDescr = to as IHaveDescription;

                if (toCIwithDescr != null)
                {
                    toCIwithDescr.UserDescription = fromCIwithDescr.UserDescription;
                    toCIwithDescr.ExternalComment = fromCIwithDescr.ExternalComment;
                    toCIwithDescr.InternalComment = fromCIwithDescr.InternalComment;
                }
            }
        }

        /// <summary>
        /// Copies the area calculation type and, in most cases, the IFC drawing link from source to
        /// target.
        /// </summary>
        public static void TransferIfcValues(ICalculationItem from, ICalculationItem to)
        {
            IHaveIfcConnection fromCIwithIfc = from as IHaveIfcConnection;

            if (fromCIwithIfc != null)
            {
                IHaveIfcConnection toCIwithIfc = to as IHaveIfcConnection;

                if (toCIwithIfc != null)
                {
                    // Assigned before the early return below, so it is transferred even when the
                    // drawing link is skipped.
                    toCIwithIfc.AreaCalculationType = fromCIwithIfc.AreaCalculationType;

                    // A FastItem source with a null or empty drawing ID returns here before the
                    // drawing fields are touched, so a link already on the target is kept. Any
                    // other source type copies the three fields even when they are empty, which
                    // can clear the target's link.
                    if (from is FastItem && string.IsNullOrEmpty(fromCIwithIfc.IfcDrawingID))
                    {
                        return;
                    }

                    toCIwithIfc.IfcDrawingID = fromCIwithIfc.IfcDrawingID;
                    toCIwithIfc.IfcDrawingType = fromCIwithIfc.IfcDrawingType;
                    toCIwithIfc.IfcReference = fromCIwithIfc.IfcReference;
                }
            }
        }

        /// <summary>
        /// Returns true only when Number was copied and the target's previous Number differed from
        /// the source's. It returns false when skipCopyNumber is true or when either item lacks
        /// IHaveNumber. TradeNr, TradeName, BuildingPartNumber and BuildingTypeID are copied
        /// whatever skipCopyNumber says.
        /// </summary>
        public static bool TransferNumberValues(ICalculationItem from, ICalculationItem to, bool skipCopyNumber = false)
        {
            var hasCalculated = false;
            IHaveNumber fromIHaveNumber = from as IHaveNumber;

            if (fromIHaveNumber != null)
            {
                IHaveNumber toIHaveNumber = to as IHaveNumber;

                if (toIHaveNumber != null)
                {
                    if (skipCopyNumber == false)
                    {
                        // The comparison must come before the assignment on the next line, because
                        // afterwards both sides are always equal. Example: if the target's Number
                        // differs from the source's, the result is true. If they already match,
                        // the result is false, although the assignment still runs.
                        hasCalculated = toIHaveNumber.Number != fromIHaveNumber.Number;

                        toIHaveNumber.Number = fromIHaveNumber.Number;

                        // NumberDetails is saved to an XElement and loaded back, so the target
                        // gets an object rebuilt from that XML rather than the source's own
                        // reference. A null NumberDetails on the source leaves the target's
                        // existing details in place instead of clearing them.
                        if (fromIHaveNumber.NumberDetails != null)
                        {
                            XElement nd = fromIHaveNumber.NumberDetails.Save();
                            toIHaveNumber.NumberDetails = NumberDetails.Load(nd);
                        }
                    }

                    // TradeNr is outside the skipCopyNumber block, so it is copied even when the
                    // number itself is skipped.
                    toIHaveNumber.TradeNr = fromIHaveNumber.TradeNr;

                    // TradeName exists only on FastItemWithNumber, so it is copied only when both
                    // source and target are that type.
                    var fastItemWithNumber = fromIHaveNumber as FastItemWithNumber;

                    if (fastItemWithNumber != null)
                    {
                        var toFastItemWithNumber = toIHaveNumber as FastItemWithNumber;

                        if (toFastItemWithNumber != null)
                        {
                            toFastItemWithNumber.TradeName = fastItemWithNumber.TradeName;
                        }
                    }

                    toIHaveNumber.BuildingPartNumber = fromIHaveNumber.BuildingPartNumber;

                    // Any exception from reading or setting BuildingTypeID is caught and ignored.
                    // This is the last step, so every earlier copy has already happened and the
                    // return value is not affected.
                    try
                    {
                        toIHaveNumber.BuildingTypeID = fromIHaveNumber.BuildingTypeID;
                    }
                    catch
                    {
                    }
                }
            }

            return hasCalculated;
        }

        /// <summary>
        /// Runs three independent checks, for IHaveCode, IHaveNS8360ID and IResource. An item that
        /// implements several of them gets each matching set copied, and a failed cast in one check
        /// does not stop the others.
        /// </summary>
        public static void TransferCodeValues(ICalculationItem from, ICalculationItem to)
        {
            IHaveCode fromCIwithCode = from as IHaveCode;
            IHaveCode toCIwithCode;

            if (fromCIwithCode != null)
            {
                toCIwithCode = to as IHaveCode;

                if (toCIwithCode != null)
                {
                    toCIwithCode.Code = fromCIwithCode.Code;
                    toCIwithCode.CodeType = fromCIwithCode.CodeType;
                    toCIwithCode.CodeUserSelection = fromCIwithCode.CodeUserSelection;
                }
            }

            IHaveNS8360ID fromCIwithNS = from as IHaveNS8360ID;

            if (fromCIwithNS != null)
            {
                IHaveNS8360ID toCIwithNS = to as IHaveNS8360ID;

                if (toCIwithNS != null)
                {
                    toCIwithNS.NS8360ID = fromCIwithNS.NS8360ID;
                }
            }

            // For two IResource items, Code is assigned again through IResource after any
            // IHaveCode copy above, so this assignment is the last one made.
            IResource fromResource = from as IResource;

            if (fromResource != null)
            {
                IResource toResource = to as IResource;

                if (toResource != null)
                {
                    toResource.Code = fromResource.Code;
                }
            }
        }

        /// <summary>
        /// Copies the fire class and U-value only when both items implement IElement.
        /// </summary>
        public static void TransferElementValues(ICalculationItem from, ICalculationItem to)
        {
            IElement fromCIwithElement = from as IElement;

            if (fromCIwithElement != null)
            {
                IElement toCIwithElement = to as IElement;

                if (toCIwithElement != null)
                {
                    toCIwithElement.FireClass = fromCIwithElement.FireClass;
                    toCIwithElement.UValue = fromCIwithElement.UValue;
                }
            }
        }

        /// <summary>
        /// The parameters are typed as edges rather than cast, so null is checked explicitly. A
        /// null on either side makes the call a no-op, with no values copied and no flag reset.
        /// </summary>
        public static void TransferEdgeValues(ICalculationEdge from, ICalculationEdge to)
        {
            if (from == null || to == null)
            {
                return;
            }

            // Copies consumption, time and cost figures, then price, environmental, quantity and
            // link fields, in a fixed order.
            to.Consumption = from.Consumption;
            to.TimeConsumption = from.TimeConsumption;
            to.UnitTimeConsumption = from.UnitTimeConsumption;
            to.TimeConsumptionGross = from.TimeConsumptionGross;
            to.UnitFullCost = from.UnitFullCost;
            to.UnitSalesPrice = from.UnitSalesPrice;
            to.TariffData = from.TariffData;
            to.FullCost = from.FullCost;

            to.SalaryCost = from.SalaryCost;
            to.MaterialCost = from.MaterialCost;
            to.SubcontractorCost = from.SubcontractorCost;
            to.SalesPrice = from.SalesPrice;

            to.Gwp = from.Gwp;
            to.Weight = from.Weight;

            to.Order = from.Order;
            to.QuantityZenvoria = from.QuantityZenvoria;
            to.QuantityString = from.QuantityString;
            to.QuantityTariff = from.QuantityTariff;
            to.QuantityDelta = from.QuantityDelta;
            to.Capasity = from.Capasity;
            to.Factor = from.Factor;
            to.QuantityAmendment = from.QuantityAmendment;
            to.Quantity = from.Quantity;
            to.IsOptional = from.IsOptional;
            to.ConnectedCalculationItemId = from.ConnectedCalculationItemId;
            to.ConsumptionIsLocked = from.ConsumptionIsLocked;

            // After copying, the dirty flag is reset on the source edge, not on the target. It is
            // reset only when the source derives from DirtyNotifier.
            if (from is DirtyNotifier)
            {
                ((DirtyNotifier)from).IsDirty = false;
            }
        }

        /// <summary>
        /// Copies calculation settings onto a FastCalculationSettings. Calculation state, sorting,
        /// precision, freight percentages, number formats, quotation flags, NS3459 project data,
        /// floor areas and environmental data are always copied. The four flags gate menu and
        /// filter, price index, markup with salary calculator and time addition table, and tariffs
        /// including VAT and Salary. With all flags false, the target keeps its own values for
        /// those groups.
        /// </summary>
        public static void TransferCalculationSettings(ICalculationSettings source, FastCalculationSettings target, bool updateMenu, bool updateTariff, bool updateIndex, bool updateMarkup)
        {
            target.IsCalculating = source.IsCalculating;
            target.AutoCalculate = source.AutoCalculate;
            target.AllowSendPropertyChanged = source.AllowSendPropertyChanged;
            target.DoRateChangeEvent = source.DoRateChangeEvent;

            target.SortMode = source.SortMode;
            target.PriceDecimalPrecision = source.PriceDecimalPrecision;
            target.QuantityDecimalPrecision = source.QuantityDecimalPrecision;

            if (updateMenu)
            {
                target.MenuRoot = source.MenuRoot;
                target.Filter = source.Filter;
            }

            if (updateIndex)
            {
                target.PriceIndex = source.PriceIndex;
                target.UseIndexAdjustments = source.UseIndexAdjustments;
            }

            target.FreightClassAPercentage = source.FreightClassAPercentage;
            target.FreightClassBPercentage = source.FreightClassBPercentage;
            target.FreightClassCPercentage = source.FreightClassCPercentage;
            target.FreightClassDPercentage = source.FreightClassDPercentage;
            target.IsCalculationItemTemplates = source.IsCalculationItemTemplates;
            target.IsSharedCalculationItemTemplates = source.IsSharedCalculationItemTemplates;
            // Both number formats are assigned directly here. The ICalculation overload below
            // instead round-trips them through XML to build a separate copy for the target.
            target.NumberFormat = source.NumberFormat;
            target.NumberFormatElements = source.NumberFormatElements;

            if (updateMarkup)
            {
                target.ProfitMachine = source.ProfitMachine;
                target.ProfitMaterial = source.ProfitMaterial;
                target.ProfitMiscellaneous = source.ProfitMiscellaneous;
                target.ProfitsAdvancedModeBuildingPart = source.ProfitsAdvancedModeBuildingPart;
                target.ProfitsAdvancedModeData = source.ProfitsAdvancedModeData;
                target.ProfitsAdvancedModeIsEnabled = source.ProfitsAdvancedModeIsEnabled;
                target.ProfitSalary = source.ProfitSalary;
                target.ProfitSubContractor = source.ProfitSubContractor;
                target.ProfitSupportingMaterial = source.ProfitSupportingMaterial;
                target.ProfitFastener = source.ProfitFastener;
                target.SalaryCalculatorSettingsData = source.SalaryCalculatorSettingsData;
                target.SalaryCalculatorSettings = source.SalaryCalculatorSettings;
                target.TimeAdittionTableData = source.TimeAdittionTableData;
                target.TimeAdditionTableSum = source.TimeAdditionTableSum;
            }

            // VAT and Salary sit inside this block, so a call with updateTariff false keeps the
            // target's VAT and salary too.
            if (updateTariff)
            {
                target.UseTimeTariff = source.UseTimeTariff;
                target.UseNewTimeTariff = source.UseNewTimeTariff;
                target.TimeTariffAdditionSum = source.TimeTariffAdditionSum;
                target.TimeTariffFactorTimber = source.TimeTariffFactorTimber;

                // TimeTariffFactorMasonry is read through ICalculation when the source is one, and
                // otherwise through FastCalculationSettings. A source that is neither leaves the
                // target's masonry factor unchanged.
                var ics = source as ICalculation;

                if (ics != null)
                {
                    target.TimeTariffFactorMasonry = ics.TimeTariffFactorMasonry;
                }
                else
                {
                    var fcs = source as FastCalculationSettings;
                    if (fcs != null)
                    {
                        target.TimeTariffFactorMasonry = fcs.TimeTariffFactorMasonry;
                    }
                }

                target.VAT = source.VAT;
                target.Salary = source.Salary;
                target.UsePlumberTariff = source.UsePlumberTariff;
                target.PlumberTariffPercent = source.PlumberTariffPercent;
                target.PlumberTariffData = source.PlumberTariffData;
                target.UseElectroTariff = source.UseElectroTariff;
                target.ElectroTariffPercent = source.ElectroTariffPercent;
                target.ElectroTariffData = source.ElectroTariffData;

                target.TimeTariffAdditionMissingRecurrence = source.TimeTariffAdditionMissingRecurrence;
                target.TimeTariffAdditionMissingSerialEffect = source.TimeTariffAdditionMissingSerialEffect;
                target.TimeTariffAdditionMissingStandardProduct = source.TimeTariffAdditionMissingStandardProduct;
                target.TimeTariffAdditionNonTariffWork = source.TimeTariffAdditionNonTariffWork;
                target.TimeTariffAdditionShortLivedPieceWork = source.TimeTariffAdditionShortLivedPieceWork;
                target.TimeTariffAdditionTransportLargeMaterials = source.TimeTariffAdditionTransportLargeMaterials;
            }

            target.IsElementCalculation = source.IsElementCalculation;
            target.IsNS3459Quotation = source.IsNS3459Quotation;
            target.IsPerformingBatchOperation = source.IsPerformingBatchOperation;
            target.IsPostCalculation = source.IsPostCalculation;
            target.IsProcessBased = source.IsProcessBased;
            target.IsTemplate = source.IsTemplate;
            target.StandardCodeType = source.StandardCodeType;
            target.SubType = source.SubType;
            target.Type = source.Type;
            target.NS3459Version = source.NS3459Version;
            target.NS3459ProjectId = source.NS3459ProjectId;
            target.NS3459Currency = source.NS3459Currency;
            target.NS3459ProjectName = source.NS3459ProjectName;
            target.LockStatus = source.LockStatus;
            target.GrossFloorArea = source.GrossFloorArea;
            target.NetFloorArea = source.NetFloorArea;
            target.NetFloorHeatedArea = source.NetFloorHeatedArea;

            // Description, house type and drawing number are copied only when the source is a full
            // ICalculation. A settings-only source leaves these target fields as they were.
            var ic = source as ICalculation;

            if (ic != null)
            {
                target.Description = ic.Description;
                target.HouseType = ic.HouseType;
                target.DrawingNo = ic.DrawingNo;
            }

            // Service life, environmental settings data and geographic location are copied last
            // and unconditionally, whatever the flags.
            target.ReferenceServiceLife = source.ReferenceServiceLife;
            target.EnvironmentalSettingsData = source.EnvironmentalSettingsData;
            target.GeographicLocation = source.GeographicLocation;
        }

        /// <summary>
        /// Copies calculation settings onto an ICalculation with no flags, so the menu, index,
        /// markup and tariff groups are always copied. Some fields that the other overload handles
        /// are not assigned here, among them Filter, TimeTariffAdditionSum, Description, and the
        /// IsElementCalculation, IsNS3459Quotation, IsPostCalculation and IsProcessBased flags.
        /// Those keep whatever the target held.
        /// </summary>
        public static void TransferCalculationSettings(ICalculationSettings source, ICalculation target)
        {
            target.AllowSendPropertyChanged = source.AllowSendPropertyChanged;
            target.AutoCalculate = source.AutoCalculate;
            target.DoRateChangeEvent = source.DoRateChangeEvent;
            target.FreightClassAPercentage = source.FreightClassAPercentage;
            target.FreightClassBPercentage = source.FreightClassBPercentage;
            target.FreightClassCPercentage = source.FreightClassCPercentage;
            target.FreightClassDPercentage = source.FreightClassDPercentage;
            target.IsCalculating = source.IsCalculating;
            target.MenuRoot = source.MenuRoot;
            // Serializing to XML and deserializing back gives the target a NumberFormat built from
            // the source's serialized state. Later edits to one number format object then do not
            // show up in the other.
            target.NumberFormat = XmlUtils.DeSerializeXml<NumberFormat>(XmlUtils.SerializeXml(source.NumberFormat));
            target.NumberFormatElements = XmlUtils.DeSerializeXml<NumberFormat>(XmlUtils.SerializeXml(source.NumberFormatElements));
            target.PriceIndex = source.PriceIndex;
            target.UseIndexAdjustments = source.UseIndexAdjustments;

            target.ProfitMachine = source.ProfitMachine;
            target.ProfitMaterial = source.ProfitMaterial;
            target.ProfitMiscellaneous = source.ProfitMiscellaneous;
            target.ProfitsAdvancedModeBuildingPart = source.ProfitsAdvancedModeBuildingPart;
            target.ProfitsAdvancedModeData = source.ProfitsAdvancedModeData;
            target.ProfitsAdvancedModeIsEnabled = source.ProfitsAdvancedModeIsEnabled;
            target.ProfitSalary = source.ProfitSalary;
            target.ProfitSubContractor = source.ProfitSubContractor;
            target.ProfitSupportingMaterial = source.ProfitSupportingMaterial;
            target.ProfitFastener = source.ProfitFastener;

            target.SortMode = source.SortMode;
            target.TimeAdditionTableSum = source.TimeAdditionTableSum;
            target.UseTimeTariff = source.UseTimeTariff;
            target.UseNewTimeTariff = source.UseNewTimeTariff;

            target.IsPerformingBatchOperation = source.IsPerformingBatchOperation;
            target.IsTemplate = source.IsTemplate;
            target.StandardCodeType = source.StandardCodeType;
            target.Salary = source.Salary;
            target.SubType = source.SubType;
            target.Type = source.Type;
            target.VAT = source.VAT;
            target.NS3459Version = source.NS3459Version;
            target.NS3459ProjectId = source.NS3459ProjectId;
            target.NS3459Currency = source.NS3459Currency;
            target.NS3459ProjectName = source.NS3459ProjectName;
            target.LockStatus = source.LockStatus;
            target.PriceDecimalPrecision = source.PriceDecimalPrecision;
            target.QuantityDecimalPrecision = source.QuantityDecimalPrecision;
            target.GrossFloorArea = source.GrossFloorArea;
            target.NetFloorArea = source.NetFloorArea;
            target.NetFloorHeatedArea = source.NetFloorHeatedArea;

            target.UsePlumberTariff = source.UsePlumberTariff;
            target.PlumberTariffPercent = source.PlumberTariffPercent;
            target.PlumberTariffData = source.PlumberTariffData;
            target.UseElectroTariff = source.UseElectroTariff;
            target.ElectroTariffPercent = source.ElectroTariffPercent;
            target.ElectroTariffData = source.ElectroTariffData;

            // A FastCalculationSettings source supplies both timber and masonry factors.
            // Otherwise, an ICalculation source supplies only the masonry factor. A source that is
            // neither leaves the masonry factor unchanged here.
            var fc = source as FastCalculationSettings;

            if (fc != null)
            {
                target.TimeTariffFactorTimber = fc.TimeTariffFactorTimber;
                target.TimeTariffFactorMasonry = fc.TimeTariffFactorMasonry;
            }
            else
            {
                var ic = source as ICalculation;
                if (ic != null)
                {
                    target.TimeTariffFactorMasonry = ic.TimeTariffFactorMasonry;
                }
            }

            // Salary calculator settings, service life, environmental data and the time addition
            // table data are copied by plain assignment, without the XML round trip used for the
            // number formats.
            target.SalaryCalculatorSettingsData = source.SalaryCalculatorSettingsData;
            target.SalaryCalculatorSettings = source.SalaryCalculatorSettings;
            target.ReferenceServiceLife = source.ReferenceServiceLife;
            target.EnvironmentalSettingsData = source.EnvironmentalSettingsData;
            target.TimeAdittionTableData = source.TimeAdittionTableData;

            target.TimeTariffAdditionMissingRecurrence = source.TimeTariffAdditionMissingRecurrence;
            target.TimeTariffAdditionMissingSerialEffect = source.TimeTariffAdditionMissingSerialEffect;
            target.TimeTariffAdditionMissingStandardProduct = source.TimeTariffAdditionMissingStandardProduct;
            target.TimeTariffAdditionNonTariffWork = source.TimeTariffAdditionNonTariffWork;
            target.TimeTariffAdditionShortLivedPieceWork = source.TimeTariffAdditionShortLivedPieceWork;
            target.TimeTariffAdditionTransportLargeMaterials = source.TimeTariffAdditionTransportLargeMaterials;
            // This assignment runs after the branch above, so the timber factor always ends as the
            // value read through ICalculationSettings. Any value set in the
            // FastCalculationSettings branch is overwritten.
            target.TimeTariffFactorTimber = source.TimeTariffFactorTimber;

            // Geographic location is the final assignment and is copied for every source.
            target.GeographicLocation = source.GeographicLocation;
        }
    }
}
