/*
 * Keeps its view model in DataContext and shapes the grid's generated columns: each column is
 * headed by its property's display name, and the two description columns are cancelled so they
 * never appear.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Qualeria.Calculation.TestApplication {
  /// <summary>
  /// Interaction logic for MainWindow.xaml
  /// </summary>
  public partial class MainWindow : Window {
    public MainWindowViewModel ViewModel {
      get { return this.DataContext as MainWindowViewModel; }
      set { this.DataContext = value; }
    }
    public MainWindow() {
      InitializeComponent();
    }
    void OnAutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e) {
      var descriptor = (PropertyDescriptor)e.PropertyDescriptor;
      e.Column.Header = descriptor.DisplayName;
      // The match is on the display name, not the property name, so a property given another
      // display name would no longer be hidden here.
      if (descriptor.DisplayName == "DisplayDescriptionWithExternalCommentRtf") {
        e.Cancel = true;
      }
      if (descriptor.DisplayName == "DisplayDescriptionWithExternalCommentText") {
        e.Cancel = true;
      }
    }
  }
}
