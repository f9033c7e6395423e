using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Qualeria.Utilities
{
    public static class ObservableCollectionExtensions
    {
        /// <summary>
        /// Removes every item that matches, one by one so each removal is announced.
        /// </summary>
        public static void RemoveAll<T>( this ObservableCollection<T> collection, Func<T, bool> match )
        {
            var toRemove = collection.Where( match ).ToList();
            foreach ( var item in toRemove )
            {
                collection.Remove( item );
            }
        }
    }
}
