/*
 * Abstract base holding a calculation engine, given at construction and replaceable afterwards.
 */
namespace Qualeria.Calculation.Common
{
    public abstract class UtilityBase
    {
        public ICalculationEngine CalcEngine { get; set; }

        public UtilityBase(ICalculationEngine engine)
        {
            this.CalcEngine = engine;
        }
    }
}
