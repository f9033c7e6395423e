/*
 * Weight, width and length, each nullable, so any dimension may be absent.
 */
namespace Qualeria.Calculation.Common.Interfaces
{
    public interface IHaveDimensions
    {
        double? Weight { get; set; }
        double? Width { get; set; }
        double? Length { get; set; }
    }
}
