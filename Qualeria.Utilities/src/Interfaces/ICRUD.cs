using System.ComponentModel;

namespace Qualeria.Utilities.Interfaces
{
    /// <summary>
    /// Create, read, update and delete rights on an object.
    /// </summary>
    public interface ICRUD : INotifyPropertyChanged
    {
        bool CanCreate { get; }
        bool CanRead { get; }
        bool CanUpdate { get; }
        bool CanDelete { get; }
    }
}
