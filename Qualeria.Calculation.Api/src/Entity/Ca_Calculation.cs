/*
 * Entity row for one calculation: owner, name and project link, plus settings columns such as sort
 * mode, freight class and profit percentages, number formats, VAT and salary. LoadCalculation
 * reads this row and builds the calculation's settings from it. Nullable columns may be empty in
 * the database, so any code reading them has to supply its own default.
 */
namespace Qualeria.Calculation.Api.Entity
{
    using System;
    
    public partial class Ca_Calculation
    {
        public System.Guid ID { get; set; }
        public System.Guid OwnerID { get; set; }
        public string Name { get; set; }
        public Nullable<int> SortMode { get; set; }
        public string BuildingPartMenu { get; set; }
        public string PriceIndexData { get; set; }
        public Nullable<double> FreightClassAPercentage { get; set; }
        public Nullable<double> FreightClassBPercentage { get; set; }
        public Nullable<double> FreightClassCPercentage { get; set; }
        public Nullable<double> FreightClassDPercentage { get; set; }
        public string NumberFormat { get; set; }
        public string NumberFormatElements { get; set; }
        public Nullable<double> ProfitMachine { get; set; }
        public Nullable<double> ProfitMaterial { get; set; }
        public Nullable<double> ProfitMiscellaneous { get; set; }
        public Nullable<double> ProfitSalary { get; set; }
        public Nullable<double> ProfitSupportingMaterial { get; set; }
        public Nullable<double> ProfitFastener { get; set; }
        public Nullable<int> ProfitsAdvancedModeBuildingPart { get; set; }
        public string ProfitsAdvancedModeData { get; set; }
        /// <summary>
        /// ProfitsAdvancedModeIsEnabled, Salary, Type, SubType and StandardCodeType are not
        /// nullable, so every row has a value for them.
        /// </summary>
        public bool ProfitsAdvancedModeIsEnabled { get; set; }
        public Nullable<double> VAT { get; set; }
        public double Salary { get; set; }
        public int Type { get; set; }
        public int SubType { get; set; }
        public int StandardCodeType { get; set; }
        public Nullable<bool> IsTemplate { get; set; }
        public string NS3459Version { get; set; }
        public Nullable<int> LockStatus { get; set; }
    
        /// <summary>
        /// LoadCalculation reads ProjectID through this navigation and uses Guid.Empty when it is
        /// null.
        /// </summary>
        public virtual Ca_CalculationProject Ca_CalculationProject { get; set; }
    }
}
