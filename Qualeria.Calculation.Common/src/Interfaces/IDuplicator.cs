namespace Qualeria.Calculation.Common.Interfaces
{
    /// <summary>
    /// Copies and moves parts of a calculation tree in the storage.
    /// </summary>
    public interface IDuplicator
    {
    }
}
