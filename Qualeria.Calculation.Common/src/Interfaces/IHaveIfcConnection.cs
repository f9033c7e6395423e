/*
 * Holds settable IFC drawing ID, reference and drawing type strings, plus an integer area
 * calculation type.
 */
namespace Qualeria.Calculation.Common.Interfaces
{
    public interface IHaveIfcConnection
    {
        string IfcDrawingID { get; set; }

        string IfcReference { get; set; }

        string IfcDrawingType { get; set; }

        int AreaCalculationType { get; set; }
    }
}
