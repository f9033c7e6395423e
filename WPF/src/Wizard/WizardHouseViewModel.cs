/*
 * Base for view models that host a wizard; it exposes the wizard's WizardManager for binding.
 */
using Qualeria.Utilities;

namespace WPF.Wizard
{
    public abstract class WizardHouseViewModel<T> : NotifyObject
    {
        #region Properties (1) 

        public WizardManager<T> WizardManager { get; set; }

        #endregion Properties 
    }
}
