/*
 * Extends database settings with settable server and database names and supports property-change
 * notification.
 */
using System.ComponentModel;

namespace Qualeria.Calculation.Common.Interfaces
{
    public interface IServerBasedDatabasedSettings : IDatabaseSettings, INotifyPropertyChanged
    {
        string Database { get; set; }

        string Server { get; set; }
    }
}
