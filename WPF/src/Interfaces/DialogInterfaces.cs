/*
 * Interfaces a UserControl hosted in Dialog can implement: an icon for the dialog header, and a
 * validation that OK runs with the message shown when it fails.
 */
namespace Qualeria.ZENVORIA.Helper.Interfaces
{
    public interface IDialogIconUrlInterface
    {
        string IconUrl { get; }
    }

    public interface IValidateInterface
    {
        bool Validate();
    }

    public interface IDialogInterface
    {
        string ValidateErrorMessage { get; }
    }
}
