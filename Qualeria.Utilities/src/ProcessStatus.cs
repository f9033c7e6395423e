namespace Qualeria.Utilities
{
    /// <summary>
    /// Outcome of starting a file with its registered handler (RegistryHelper, ZenvoriaProcessInfo).
    /// </summary>
    public enum ProcessStatus
    {
        Success,
        ErrorGeneric,
        ErrorNoDefaultApp
    }
}
