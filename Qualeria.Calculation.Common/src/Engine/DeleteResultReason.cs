namespace Qualeria.Calculation.Common.Engine
{
    /// <summary>
    /// Why an item may not be deleted.
    /// </summary>
    public enum DeleteResultReason
    {
        None = 0,
        ConnectedToProgressItem = 1
    }
}
