using Qualeria.Calculation.Api.Entity;

namespace Qualeria.Calculation.Api
{
    /// <summary>
    /// A calculation item with one of its production items, as GetProduction's join reads them.
    /// </summary>
    internal class ItemWrapper
    {
        public Ca_CalculationItem CalcItem { get; set; }
        public Pr_ProductionItem ProdItem { get; set; }
    }
}
