/*
 * Gives a window the same access-right flags as the user-control base: an ICRUD object set through
 * Access drives CanCreate, CanRead, CanUpdate and CanDelete. Instead of a metadata callback, an
 * override of OnPropertyChanged watches for Access changes, moves the PropertyChanged subscription
 * to the new object and announces all four flags. IAccessRightControl_PropertyChanged then relays
 * later single-flag changes. The constructors apply the standard icon and then assign the access
 * object.
 */
using Qualeria.Utilities.Interfaces;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace WPF
{
  public class StandardAccessRightBaseWindow : Window, IAccessRightControl, INotifyPropertyChanged, INotifyPropertyChanging
  {
      public static readonly DependencyProperty AccessProperty =
                                          DependencyProperty.Register("Access",
                                                                      typeof(ICRUD),
                                                                      typeof(StandardAccessRightBaseWindow),new UIPropertyMetadata(null));

      public ICRUD Access
      {
          get { return this.GetThreadSafeValue<ICRUD>(AccessProperty); }
          set
          {
              this.SetThreadSafeValue(AccessProperty,value);
          }
      }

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
      /// Reading is allowed when no access object is set, while the other three flags are denied.
      /// </summary>
      public bool CanRead
      {
          get { return Access == null || Access.CanRead; }
      }

      /// <summary>
      /// Passing null leaves Access at its registered default of null, so no change fires and every
      /// flag starts in its no-access state.
      /// </summary>
      public StandardAccessRightBaseWindow()
          : this(null)
      { }

      public StandardAccessRightBaseWindow(ICRUD access)
      {
          UIHelper.SetStandardIcon(this);
          Access = access;
      }

      /// <summary>
      /// Every dependency-property change on the window passes through here, so the AccessProperty
      /// check filters out the rest. The is-checks are false for null, so clearing Access only
      /// unsubscribes and raises no flag notifications.
      /// </summary>
      protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
      {
          base.OnPropertyChanged(e);
          if (e.Property == AccessProperty)
          {
              if (e.OldValue is ICRUD)
                  ((ICRUD)e.OldValue).PropertyChanged -= IAccessRightControl_PropertyChanged; ;

              if (e.NewValue is ICRUD)
              {
                  ((ICRUD)e.NewValue).PropertyChanged += IAccessRightControl_PropertyChanged;

                  SendPropertyChanged("CanCreate");
                  SendPropertyChanged("CanDelete");
                  SendPropertyChanged("CanRead");
                  SendPropertyChanged("CanUpdate");
              }
          }
      }
      /// <summary>
      /// The four literal names must match the flag properties above; renaming a flag without
      /// updating its string silently stops its notifications.
      /// </summary>
      private void IAccessRightControl_PropertyChanged(object sender, PropertyChangedEventArgs e)
      {
          if (e.PropertyName == "CanCreate")
          {
              SendPropertyChanged("CanCreate");
              return;
          }
          if (e.PropertyName == "CanDelete")
          {
              SendPropertyChanged("CanDelete");
              return;
          }
          if (e.PropertyName == "CanRead")
          {
              SendPropertyChanged("CanRead");
              return;
          }
          if (e.PropertyName == "CanUpdate")
          {
              SendPropertyChanged("CanUpdate");
              return;
          }
      }

      #region INotify Implementation
      /// <summary>
      /// The events start with empty handlers, so the Send methods invoke them without a null
      /// check.
      /// </summary>
      public new event PropertyChangedEventHandler PropertyChanged = (a, b) => { };
      public new event PropertyChangingEventHandler PropertyChanging = (a, b) => { };

      protected void SendPropertyChanged(String propertyName)
      {
          PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }

      protected void SendPropertyChanging(String propertyName)
      {
          PropertyChanging(this, new PropertyChangingEventArgs(propertyName));
      }

      /// <summary>
      /// An empty name conventionally stands for the whole object.
      /// </summary>
      protected void SendPropertyChanging()
      {
          SendPropertyChanging(String.Empty);
      }
      #endregion

  }
}
