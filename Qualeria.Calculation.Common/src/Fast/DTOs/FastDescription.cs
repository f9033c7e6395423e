/*
 * Numbered description item that adds no members and only hands the item-type character 'D' to its
 * base.
 */
using Qualeria.Calculation.Common.Extensions;
using Qualeria.Calculation.Common.Utils;
using Newtonsoft.Json;
using Qualeria.Calculation.Common.Interfaces;

namespace Qualeria.Calculation.Common.Fast.DTOs {
  public class FastDescription : FastItemWithNumber, Interfaces.IDescription {
    public FastDescription() : base('D') { }
  }
}
