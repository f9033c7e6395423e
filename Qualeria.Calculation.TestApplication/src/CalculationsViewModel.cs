/*
 * Holds the list of saved calculations, loaded once from the repository when the view model is
 * built, and the row the user selected; the open command shows that row in a modal detail window
 * that shares the same repository.
 */
using Qualeria.Calculation.Api;
using Qualeria.Calculation.Common.Dtos;
using Qualeria.Utilities;
using Zaltaren.Infrastructure.Commanding;
using System.Collections.Generic;
using System.Windows.Input;

namespace Qualeria.Calculation.TestApplication
{
    public class CalculationsViewModel : NotifyObject
    {
        private IEnumerable<CalculationListItemDto> _calculations;
        private CalculationListItemDto _selectedCalculation;
        public Repository Repository { get; }

        public IEnumerable<CalculationListItemDto> Calculations
        {
            get => _calculations;

            set
            {
                _calculations = value;
                RaisePropertyChanged(() => Calculations);
            }
        }


        public CalculationListItemDto  SelectedCalculation
        {
            get => _selectedCalculation; 
            set
            {
                _selectedCalculation = value;
                RaisePropertyChanged(() => SelectedCalculation);
            }
        }

        public ICommand OpenCalculationCommand { get; set; }

        public CalculationsViewModel(Repository repository)
        {
            Repository = repository;
            // The list is fetched only here; it is not reloaded after a detail window closes.
            Calculations = repository.ListCalculations();
            OpenCalculationCommand = new RelayCommand(OpenCalculation);
        }

        private void OpenCalculation()
        {
            // SelectedCalculation is passed as it stands, so with no row selected the detail
            // window gets null.
            var vm = new MainWindowViewModel(Repository, SelectedCalculation);
            var window = new MainWindow { ViewModel = vm };
            window.ShowDialog();
        }

        private void CreateProject()
        {
            Repository.CreateProject("CREATED FROM API TEST", "65000");
        }
    }
}
