namespace Qualeria.Calculation.Common.Interfaces
{
    public class IDocument
    {
    }
}
