using System.Windows;
namespace Qualeria.Calculation.TestApplication {
  /// <summary>
  /// Interaction logic for App.xaml
  /// </summary>
  public partial class App : Application {
  }
}
