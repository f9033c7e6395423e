/*
 * Holds the measured sizes of an element as settable numbers, with the floor number defaulting to
 * 1.
 */
namespace Qualeria.Calculation.Common.IFC
{
  public class DimensionsHelper
  {
    public double Area { get; set; }
    public double Length { get; set; }
    public double Width { get; set; }
    public double Height { get; set; }
    public double Weight { get; set; }
    public int FloorNumber { get; set; } = 1;

    public double Volume { get; set; }
  }
}
