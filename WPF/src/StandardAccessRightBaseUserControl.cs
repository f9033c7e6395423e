/*
 * Exposes an ICRUD access object as a dependency property on a user control and turns it into four
 * bindable flags: CanCreate, CanRead, CanUpdate and CanDelete. When Access is replaced, the
 * property callback hands over to OnAccessChanged. That method moves the PropertyChanged
 * subscription from the old object to the new one and announces all four flags. Later flag changes
 * reported by the attached object are relayed one at a time by Access_PropertyChanged. The flags
 * are plain getters over Access, so listeners only learn of new values through these relayed
 * notifications.
 */
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows;
using Qualeria.Utilities;
using Qualeria.Utilities.Interfaces;
using System.Runtime.CompilerServices;

namespace WPF
{
    /// <summary>
    /// Base user control for CRUD User Controls.
    /// </summary>
    public class StandardAccessRightBaseUserControl : UserControl, IAccessRightControl, INotifyPropertyChanged, INotifyPropertyChanging
    {
        /// <summary>
        /// The change callback runs whenever the effective value changes, so a binding or style
        /// assignment reaches OnAccessChanged just like the property setter.
        /// </summary>
        public static readonly DependencyProperty AccessProperty =
                                            DependencyProperty.Register("Access",
                                                                        typeof(ICRUD),
                                                                        typeof(StandardAccessRightBaseUserControl),new UIPropertyMetadata(null,OnAccessPropertyChangedCallback));
    
        public ICRUD Access
        {
            get { return this.GetThreadSafeValue<ICRUD>(AccessProperty); }
            set
            {
                this.SetThreadSafeValue(AccessProperty,value);
            }
        }

        /// <summary>
        /// False while no access object is set; otherwise mirrors the object's own flag.
        /// </summary>
        public bool CanDelete
        {
            get { return Access != null && Access.CanDelete; }
        }

        public bool CanCreate
        {
            get { return Access != null && Access.CanCreate; }
        }
    
        public bool CanUpdate
        {
            get { return Access != null && Access.CanUpdate; }
        }

        /// <summary>
        /// Unlike the other three flags, reading is allowed when Access is null, so an unassigned
        /// control shows data but offers no changes.
        /// </summary>
        public bool CanRead
        {
            get { return Access == null || Access.CanRead; }
        }


        /// <summary>
        /// The callback is static, so the cast recovers the instance whose property changed.
        /// </summary>
        protected static void OnAccessPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as StandardAccessRightBaseUserControl;
            control?.OnAccessChanged(e.OldValue as ICRUD, e.NewValue as ICRUD);
        }

        /// <summary>
        /// Overrides must call the base to keep the subscription hand-over. The old handler is
        /// removed first so the old object stops raising flags here. Notifications go out only when
        /// a new object is attached; setting Access to null just unsubscribes.
        /// </summary>
        protected virtual void OnAccessChanged(ICRUD oldValue, ICRUD newValue)
        {
            if (oldValue != null)
                oldValue.PropertyChanged -= Access_PropertyChanged;

            if (newValue != null)
            {
                newValue.PropertyChanged += this.Access_PropertyChanged;
        
                SendPropertyChanged(NotifyObject.GetPropertyName(() => CanCreate));
                SendPropertyChanged(NotifyObject.GetPropertyName(() => CanDelete));
                SendPropertyChanged(NotifyObject.GetPropertyName(() => CanRead));
                SendPropertyChanged(NotifyObject.GetPropertyName(() => CanUpdate));
            }
        }

        /// <summary>
        /// Only the four flag names are relayed, and any other property change on the access object
        /// is ignored. The first match returns, so each event produces at most one notification.
        /// </summary>
        private void Access_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == NotifyObject.GetPropertyName(() => CanCreate))
            {
                SendPropertyChanged(NotifyObject.GetPropertyName(() => CanCreate));
                return;
            }

            if (e.PropertyName == NotifyObject.GetPropertyName(() => CanDelete))
            {
                SendPropertyChanged(NotifyObject.GetPropertyName(() => CanDelete));
                return;
            }

            if (e.PropertyName == NotifyObject.GetPropertyName(() => CanRead))
            {
                SendPropertyChanged(NotifyObject.GetPropertyName(() => CanRead));
                return;
            }

            if (e.PropertyName == NotifyObject.GetPropertyName(() => CanUpdate))
            {
                SendPropertyChanged(NotifyObject.GetPropertyName(() => CanUpdate));
            }
        }

        /// <summary>
        /// Hands this control's Access on to every access-right control below it in the logical
        /// tree, e.g. the parts of a wizard page, so they show the same rights.
        /// </summary>
        public void ApplyAccessOnChildren()
        {
            ApplyAccessOnChildren(this);
        }

        private void ApplyAccessOnChildren(DependencyObject parent)
        {
            foreach (object child in LogicalTreeHelper.GetChildren(parent))
            {
                if (child is IAccessRightControl control)
                {
                    control.Access = Access;
                }

                if (child is DependencyObject dependencyObject)
                {
                    ApplyAccessOnChildren(dependencyObject);
                }
            }
        }

        #region INotify Implementation

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName lets a property setter call this without an argument and pass its own
        /// name.
        /// </summary>
        protected void SendPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangingEventHandler PropertyChanging;

        protected void SendPropertyChanging(string propertyName)
        {
            if (PropertyChanging != null)
                PropertyChanging(this, new PropertyChangingEventArgs(propertyName));
        }

        /// <summary>
        /// An empty name conventionally stands for the whole object.
        /// </summary>
        protected void SendPropertyChanging()
        {
            SendPropertyChanging(string.Empty);
        }
        #endregion
    }
}
