namespace Qualeria.Production.Common.Dtos
{
    /// <summary>
    /// Settings for the cloud synchronisation of a production, stored as JSON with the production (CloudSettingsData)
    /// </summary>
    public class CloudSettings
    {
    }
}
