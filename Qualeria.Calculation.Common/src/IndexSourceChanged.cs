/*
 * Carries an index source, its price index data and a flag, with no behaviour of its own.
 */
namespace Qualeria.Calculation.Common
{
    public class IndexSourceChanged
    {
        public Integration.Registers.Ssb.IndexSource Source { get; set; }
        public Integration.Registers.Ssb.PriceIndexData Data { get; set; }
        public bool SetCurrentIndices { get; set; }
    }
}
