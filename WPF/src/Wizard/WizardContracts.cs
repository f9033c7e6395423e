/*
 * The parts of a wizard manager seen from outside its type parameter: the pages for WizardHouse,
 * the shared view model, and the host's veto and reaction delegates for the wizard commands.
 */
using System.Collections;

namespace WPF.Wizard
{
    public interface IWizardManagerAvailablePages
    {
        IEnumerable GetAvailablePages();
    }

    public interface IViewModelProperty<T>
    {
        T ViewModel { get; set; }
    }

    /// <summary>
    /// Returns whether the wizard command may run (or, for Next, go on) with the view model.
    /// </summary>
    public delegate bool CanExecute<T>(T viewModel);

    public delegate void Execute<T>(T viewModel);
}
