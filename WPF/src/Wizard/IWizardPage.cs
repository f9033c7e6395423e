/*
 * What WizardManager needs of a page: its ID in the page mappings, the result that picks the next
 * page, whether the user may go on, and the shared view model. IWizardPage2 and IPageViewModel
 * belong to PageMapping2.
 */
namespace WPF.Wizard
{
    public interface IWizardPage<T>
    {
        int ID { get; set; }

        WizardResult Result { get; set; }

        bool IsValid { get; }

        bool IsActive { get; set; }

        T ViewModel { get; set; }
    }

    public interface IPageViewModel
    {
    }

    public interface IWizardPage2<T> where T : IPageViewModel
    {
    }
}
