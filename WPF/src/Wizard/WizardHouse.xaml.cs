/*
 * Hosts a wizard page manager as this control's XAML content and wires three behaviours around it.
 * Choosing an entry in the history list makes the manager show that page. Elements added to
 * FooterChildren are copied into the footer panel. A change of access rights is pushed down to
 * every available page that supports access rights. The constructor must create FooterChildren and
 * subscribe to it before any footer items are added.
 */
using System;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Microsoft.Win32;

using static System.Windows.Visibility;

namespace WPF.Wizard {
    using Qualeria.Utilities.Interfaces;
    using System.Collections.ObjectModel;
    using System.Windows;

    /// <summary>
    /// Interaction logic for WizardHouse.xaml
    /// </summary>
    [ContentProperty("WizardManager")]
    public partial class WizardHouse : StandardAccessRightBaseUserControl {

        /// <summary>
        /// InitializeComponent runs first so that _footer exists before any footer item can be
        /// mirrored into it. FooterChildren is created here because its property has no default
        /// value, which also gives each instance its own collection.
        /// </summary>
        public WizardHouse() {
            this.InitializeComponent();
            this.ShowStandardBackGround = true;
            this.FooterChildren = new ObservableCollection<UIElement>();
            FooterChildren.CollectionChanged += FooterChildrenCollectionChanged;
        }

        /// <summary>
        /// Because of the ContentProperty attribute, child content written inside a WizardHouse
        /// element in XAML is assigned to this property.
        /// </summary>
        public static readonly DependencyProperty WizardManagerProperty = DependencyProperty.Register(
            "WizardManager",
            typeof(IWizardManagerAvailablePages),
            typeof(WizardHouse),
            new UIPropertyMetadata(null)
            );

        public IWizardManagerAvailablePages WizardManager {
            get {
                return (IWizardManagerAvailablePages)this.GetValue(WizardManagerProperty);
            }
            set {
                this.SetValue(WizardManagerProperty, value);
            }
        }

        public static readonly DependencyProperty HistoryVisibilityProperty = DependencyProperty.Register(
            "HistoryVisibility",
            typeof(Visibility),
            typeof(WizardHouse),
            new UIPropertyMetadata(Visibility.Visible)
            );

        public Visibility HistoryVisibility {
            get {
                return (Visibility)this.GetValue(HistoryVisibilityProperty);
            }
            set {
                this.SetValue(HistoryVisibilityProperty, value);
            }
        }

        /// <summary>
        /// The registered default is false, but the constructor sets true on every instance.
        /// </summary>
        public static readonly DependencyProperty ShowStandardBackGroundProperty = DependencyProperty.Register(
            "ShowStandardBackGround",
            typeof(Boolean),
            typeof(WizardHouse),
            new UIPropertyMetadata(false)
            );

        public Boolean ShowStandardBackGround {
            get {
                return (Boolean)this.GetValue(ShowStandardBackGroundProperty);
            }
            set {
                this.SetValue(ShowStandardBackGroundProperty, value);
            }
        }

        public static readonly DependencyProperty FooterChildrenProperty =
            DependencyProperty.Register("FooterChildren", typeof(ObservableCollection<UIElement>), typeof(WizardHouse));
        public ObservableCollection<UIElement> FooterChildren {
            get {
                return (ObservableCollection<UIElement>)this.GetValue(FooterChildrenProperty);
            }
            set {
                this.SetValue(FooterChildrenProperty, value);
            }
        }

        [Obsolete]
        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {

            // The manager is accessed as dynamic, so setting ActivePage is resolved at runtime
            // against the manager's actual type.
            dynamic selection = _historyListBox.SelectedItem;
            if (selection != null) {
                dynamic ManagerDynamic = _wizardHouse.WizardManager;
                ManagerDynamic.ActivePage = selection;
                // Clearing the selection lets the same history entry be chosen again. The event
                // this raises carries a null item, which the check above ignores.
                _wizardHouse._historyListBox.SelectedItem = null;
            }
        }

        /// <summary>
        /// WizardManager must be set before access changes. Pages that do not derive from
        /// StandardAccessRightBaseUserControl are skipped.
        /// </summary>
        override protected void OnAccessChanged(ICRUD oldValue, ICRUD newValue) {
            base.OnAccessChanged(oldValue, newValue);
            foreach (object page in this.WizardManager.GetAvailablePages()) {
                if (page is StandardAccessRightBaseUserControl control) {
                    control.Access = Access;
                    control.ApplyAccessOnChildren();
                }
            }
        }

        private void FooterChildrenCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args) {
            // Only added items are mirrored into the footer. Removing items from FooterChildren
            // leaves _footer unchanged.
            if (args.NewItems != null && args.NewItems.Count > 0) {
                foreach (UIElement element in args.NewItems) {
                    _footer.Children.Add(element);
                }
            }
        }

    }
}
