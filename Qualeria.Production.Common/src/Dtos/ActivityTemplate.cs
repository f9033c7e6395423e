namespace Qualeria.Production.Common.Dtos
{
    /// <summary>
    /// Skabelon til timeregistrering på aktiviteter i skyen
    /// </summary>
    public class ActivityTemplate : SyncTemplate
    {
    }
}
