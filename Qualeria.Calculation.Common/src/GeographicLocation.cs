namespace Qualeria.Calculation.Common
{
    /// <summary>
    /// Where the building of a calculation stands; kept with the calculation settings and copied by value.
    /// </summary>
    public class GeographicLocation
    {
    }
}
