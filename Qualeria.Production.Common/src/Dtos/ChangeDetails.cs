namespace Qualeria.Production.Common.Dtos
{
    /// <summary>
    /// The details of a change, stored as JSON with the change (ChangeData)
    /// </summary>
    public class ChangeDetails
    {
    }
}
