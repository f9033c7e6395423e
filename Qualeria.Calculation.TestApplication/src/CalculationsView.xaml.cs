/*
 * Keeps its view model in DataContext, so assigning ViewModel sets the binding source that the
 * window's controls inherit; reading it gives null for any other context.
 */
using Qualeria.Production.Common;
using System.Windows;
namespace Qualeria.Calculation.TestApplication {
  /// <summary>
  /// Interaction logic for CalculationsView.xaml
  /// </summary>
  public partial class CalculationsView : Window {
    public CalculationsViewModel ViewModel {
      get { return this.DataContext as CalculationsViewModel; }
      set { this.DataContext = value; }
    }
    public CalculationsView() {
      InitializeComponent();
    }
  }
}
