/*
 * A named series of index values. The constructor starts Indices as an empty list, so converters
 * can add to it straight away.
 */
using System.Collections.Generic;

namespace Qualeria.Integration.Registers.Ssb
{
    public class PriceIndexData
    {
        public List<IndexValue> Indices { get; set; }
        public string Name { get; set; }

        public PriceIndexData()
        {
            Indices = new List<IndexValue>();
        }
    }
}
