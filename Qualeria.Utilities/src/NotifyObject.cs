using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Qualeria.Utilities
{
    /// <summary>
    /// Base class for view models and data objects that announce property changes.
    /// </summary>
    public abstract class NotifyObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Name of the property an expression such as () => Name reads.
        /// </summary>
        public static string GetPropertyName<T>( Expression<Func<T>> propertyExpression )
        {
            return ( (MemberExpression)propertyExpression.Body ).Member.Name;
        }

        protected void RaisePropertyChanged<T>( Expression<Func<T>> propertyExpression )
        {
            SendPropertyChanged( GetPropertyName( propertyExpression ) );
        }

        protected virtual void SendPropertyChanged( string propertyName )
        {
            PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( propertyName ) );
        }
    }
}
