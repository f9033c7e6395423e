namespace Qualeria.Calculation.Common.Dtos
{
    /// <summary>
    ///     The details of an <see cref="Order"/>; nothing reads them yet.
    /// </summary>
    public class OrderDetails
    {
    }
}
