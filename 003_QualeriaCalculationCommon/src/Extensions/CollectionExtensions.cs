using System.Collections.ObjectModel;

namespace Qualeria.Calculation.Common.Extensions
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Removes every item the predicate picks from an observable collection, one Remove each.
        /// </summary>
        public static void RemoveAll<T>(this ObservableCollection<T> collection, Func<T, bool> predicate)
        {
            foreach (var item in collection.Where(predicate).ToList())
                collection.Remove(item);
        }
    }
}
