using Qualeria.Calculation.Common.Extensions;
using Qualeria.Calculation.Common.Utils;
using Qualeria.PriceBank.Contracts.Connections;
using Newtonsoft.Json;
using Qualeria.Utilities.Extensions;
using Qualeria.Calculation.Common.Interfaces;

namespace Qualeria.Calculation.Common.Fast.DTOs {
  public class FastDescription : FastItemWithNumber, Interfaces.IDescription {
    public FastDescription() : base('D') { }
  }
}
