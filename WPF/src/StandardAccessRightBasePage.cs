/*
 * A base page that exposes one ICRUD access object as four boolean rights for binding. Setting
 * Access moves this page's subscription from the old object to the new one and announces all four
 * rights. After that, change notices for those rights from the access object are passed on as this
 * page's own.
 */
using Qualeria.Utilities.Interfaces;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace WPF
{
    public class StandardAccessRightBasePage : Page, IAccessRightControl, INotifyPropertyChanged, INotifyPropertyChanging
    {
        public event PropertyChangingEventHandler PropertyChanging = delegate { };

        public static readonly DependencyProperty ParentPageProperty =
            DependencyProperty.Register(
                nameof(ParentPage),
                typeof(Page),
                typeof(StandardAccessRightBasePage),
                new UIPropertyMetadata(null)
            );

        public Page ParentPage
        {
            get { return (Page)GetValue(ParentPageProperty); }
            set { SetValue(ParentPageProperty, value); }
        }

        public static readonly DependencyProperty AccessProperty =
            DependencyProperty.Register(
                nameof(Access),
                typeof(ICRUD),
                typeof(StandardAccessRightBasePage),
                new UIPropertyMetadata(null)
            );

        public ICRUD Access
        {
            get { return this.GetThreadSafeValue<ICRUD>(AccessProperty); }
            set { this.SetThreadSafeValue(AccessProperty, value); }
        }

        /// <summary>
        /// Create, delete and update are denied while Access is null.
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
        /// Unlike the other rights, read is granted while Access is null.
        /// </summary>
        public bool CanRead
        {
            get { return Access == null || Access.CanRead; }
        }

        public StandardAccessRightBasePage()
        {
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == AccessProperty)
            {
                // Unhooking the previous object stops a replaced access object from driving this
                // page's notifications. When Access becomes null, the old object is only unhooked
                // and no right is announced.
                if (e.OldValue is ICRUD)
                    (e.OldValue as ICRUD).PropertyChanged -= IAccessRightControl_PropertyChanged;

                if (e.NewValue is ICRUD)
                {
                    (e.NewValue as ICRUD).PropertyChanged += IAccessRightControl_PropertyChanged;

                    // All four rights are announced because the new object may differ from the old
                    // one in any of them.
                    SendPropertyChanged(nameof(CanCreate));
                    SendPropertyChanged(nameof(CanDelete));
                    SendPropertyChanged(nameof(CanRead));
                    SendPropertyChanged(nameof(CanUpdate));
                }
            }
        }

        /// <summary>
        /// Only the four right names are passed on; any other property change on the access object
        /// is ignored.
        /// </summary>
        private void IAccessRightControl_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(CanCreate))
                SendPropertyChanged(nameof(CanCreate));
            else if (e.PropertyName == nameof(CanDelete))
                SendPropertyChanged(nameof(CanDelete));
            else if (e.PropertyName == nameof(CanRead))
                SendPropertyChanged(nameof(CanRead));
            else if (e.PropertyName == nameof(CanUpdate))
                SendPropertyChanged(nameof(CanUpdate));
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With no argument, CallerMemberName fills in the calling member's name. Unlike
        /// PropertyChanging, this event has no empty default handler, hence the null check.
        /// </summary>
        protected void SendPropertyChanged([CallerMemberName]string propertyName = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void SendPropertyChanging(string propertyName)
        {
            PropertyChanging(this, new PropertyChangingEventArgs(propertyName));
        }

        protected void SendPropertyChanging()
        {
            SendPropertyChanging(string.Empty);
        }
        #endregion
    }
}
