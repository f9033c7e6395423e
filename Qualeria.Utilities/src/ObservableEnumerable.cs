using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Qualeria.Utilities
{
    /// <summary>
    /// A read-only view of a sequence. When the sequence is itself an observable collection, its
    /// changes are passed on.
    /// </summary>
    public class ObservableEnumerable<T> : IEnumerable<T>, INotifyCollectionChanged
    {
        private readonly IEnumerable<T> _source;

        public ObservableEnumerable( IEnumerable<T> source )
        {
            _source = source;
            if ( _source is INotifyCollectionChanged observable )
            {
                observable.CollectionChanged += ( sender, e ) => CollectionChanged?.Invoke( this, e );
            }
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public IEnumerator<T> GetEnumerator()
        {
            return _source.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
