/*
 * Gives the application one place to open its standard dialogs: error, information, scrolling
 * information, warning, yes/no question, delete confirmation, cancel warning, link removal,
 * confirmation and an embedded web page. Each family of overloads fills any missing text with
 * String.Empty and any missing owner with null. Each family then ends in one full overload that
 * hands the call to Dialog, picking either its owner form or its ownerless form. The
 * question-style methods instead build an ExplanationMessageBox, add one option per answer
 * together with the value that answer carries, and turn the chosen value into a Boolean. Button
 * texts for the cancel and link dialogs come from LocalizationResourceFactory.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Localization;
using Qualeria.Utilities;
#pragma warning disable 1591

namespace WPF
{
    /// <summary>
    /// Holds only static helpers and keeps no state between calls, so every call builds and shows a
    /// fresh dialog.
    /// </summary>
    public class WPFCommonDialogs
    {
        /// <summary>
        /// Shortest error form: there is no owner, and the sub-header and message are passed as
        /// String.Empty rather than null.
        /// </summary>
        public static void ShowErrorDialog(String header)
        {
            ShowErrorDialog(null, header, String.Empty, String.Empty);
        }

        public static void ShowErrorDialog(Window owner, String header)
        {
            ShowErrorDialog(owner, header, String.Empty, String.Empty);
        }

        public static void ShowErrorDialog(String header, String subHeader, String errorMessage)
        {
            ShowErrorDialog(null, header, subHeader, errorMessage);
        }

        /// <summary>
        /// All error overloads end here; a null owner selects Dialog's ownerless overload instead
        /// of passing null through.
        /// </summary>
        public static void ShowErrorDialog(Window owner, String header, String subHeader, String errorMessage)
        {
            if (owner != null)
                Dialog.ShowErrorDialog(owner, header, subHeader, errorMessage);
            else
                Dialog.ShowErrorDialog(header, subHeader, errorMessage);
        }

        /// <summary>
        /// Each shorter information overload forwards to the four-argument form below, supplying
        /// null for the owner and String.Empty for whatever text it does not take.
        /// </summary>
        public static void ShowInformationDialog(String header)
        {
            ShowInformationDialog(null, header, String.Empty, String.Empty);
        }

        public static void ShowInformationDialog(String header, String subHeader)
        {
            ShowInformationDialog(null, header, subHeader, String.Empty);
        }

        public static void ShowInformationDialog(Window owner, String header)
        {
            ShowInformationDialog(owner, header, String.Empty, String.Empty);
        }

        public static void ShowInformationDialog(String header, String subHeader, String infoMessage)
        {
            ShowInformationDialog(null, header, subHeader, infoMessage);
        }

        /// <summary>
        /// Uses the same owner rule as the error dialog: with an owner the dialog gets it,
        /// otherwise Dialog's ownerless overload is used.
        /// </summary>
        public static void ShowInformationDialog(Window owner, String header, String subHeader, String infoMessage)
        {
            if (owner != null)
                Dialog.ShowInformationDialog(owner, header, subHeader, infoMessage);
            else
                Dialog.ShowInformationDialog(header, subHeader, infoMessage);
        }

        /// <summary>
        /// Scrolling variant for long text; this two-argument form treats its second argument as
        /// the message, not the sub-header, and leaves the sub-header empty.
        /// </summary>
        public static void ShowInformationDialogWithScroll(String header, String infoMessage)
        {
            ShowInformationDialogWithScroll(null, header, String.Empty, infoMessage);
        }

        public static void ShowInformationDialogWithScroll(String header, String subHeader, String infoMessage)
        {
            ShowInformationDialogWithScroll(null, header, subHeader, infoMessage);
        }

        public static void ShowInformationDialogWithScroll(Window owner, String header, String infoMessage)
        {
            ShowInformationDialogWithScroll(owner, header, String.Empty, infoMessage);
        }

        public static void ShowInformationDialogWithScroll(Window owner, String header, String subHeader, String infoMessage)
        {
            // Both branches reach the same owner-taking Dialog overload; without an owner, that
            // overload receives null explicitly.
            if (owner != null)
                Dialog.ShowInformationDialogWithScroll(owner, header, subHeader, infoMessage);
            else
                Dialog.ShowInformationDialogWithScroll(null, header, subHeader, infoMessage);
        }

        public static void ShowWarningDialog(String header)
        {
            ShowWarningDialog(null, header, String.Empty, String.Empty);
        }

        public static void ShowWarningDialog(Window owner, String header)
        {
            ShowWarningDialog(owner, header, String.Empty, String.Empty);
        }

        public static void ShowWarningDialog(String header, String subHeader)
        {
            ShowWarningDialog(null, header, subHeader, String.Empty);
        }

        public static void ShowWarningDialog(String header, String subHeader, String warningMessage)
        {
            ShowWarningDialog(null, header, subHeader, warningMessage);
        }

        public static void ShowWarningDialog(Window owner, String header, String subHeader, String warningMessage)
        {
            // Tests for null first, unlike the other families, but makes the same choice of
            // overload.
            if (owner == null)
                Dialog.ShowWarningDialog(header, subHeader, warningMessage);
            else
                Dialog.ShowWarningDialog(owner, header, subHeader, warningMessage);
        }

        public static Boolean ShowQuestionDialog(string header, string subHeader, string trueOptionHeader, string trueOptionText, string falseOptionHeader, string falseOptionText)
        {
            return ShowQuestionDialog(null, header, subHeader, trueOptionHeader, trueOptionText, falseOptionHeader, falseOptionText);
        }

        public static Boolean ShowQuestionDialog(Window owner, string header, string subHeader, string trueOptionHeader, string trueOptionText, string falseOptionHeader, string falseOptionText)
        {
            // Options are added in display order; the true option carries true and the false
            // option carries false, and the method returns ShowDialog's Boolean result unchanged.
            var d = new ExplanationMessageBox<Boolean>(header, subHeader, false);

            d.AddOption(trueOptionHeader, trueOptionText, "/CYRIVEL;component/Images/Common/ok.png", true);
            d.AddOption(falseOptionHeader, falseOptionText, "/CYRIVEL;component/Images/Common/cancel.png", false);
          
            d.Owner = owner;
            // The window is centred on the screen even when an owner is set.
            d.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            return d.ShowDialog();
        }

        /// <summary>
        /// Same two-option layout as ShowQuestionDialog, but with the delete icon on the true
        /// option; it takes no owner parameter, so none is assigned.
        /// </summary>
        public static Boolean ConfirmDeleteDialog(string header, string subHeader, string trueOptionHeader, string trueOptionText, string falseOptionHeader, string falseOptionText)
        {
            var d = new ExplanationMessageBox<Boolean>(header, subHeader, false);

            d.AddOption(trueOptionHeader, trueOptionText, "/CYRIVEL;component/Images/Common/delete.png", true);
            d.AddOption(falseOptionHeader, falseOptionText, "/CYRIVEL;component/Images/Common/cancel.png", false);

            d.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            return d.ShowDialog();
        }
        
        public static Boolean ShowCancelWarningDialog(string header, string subHeader)
        {
            return ShowCancelWarningDialog(null, header, subHeader);
        }

        /// <summary>
        /// Returns true when the user picks the abort option, which is the true option, and false
        /// when they choose to keep their changes.
        /// </summary>
        public static Boolean ShowCancelWarningDialog(Window owner, string header, string subHeader)
        {
            return ShowQuestionDialog(owner, header, subHeader,
                                      LocalizationResourceFactory.Get("Common_Abort"),
                                      LocalizationResourceFactory.Get("ThisAbortsAllChangesIfTheObjectIsNewItWillBeDeleted"),
                                      LocalizationResourceFactory.Get("Common_DoNotAbort"),
                                      LocalizationResourceFactory.Get("Common_RetainAllChanges"));
        }

        public static Boolean ShowRemoveBindingDialog()
        {
            return ShowRemoveBindingDialog(null);
        }

        public static Boolean ShowRemoveBindingDialog(Window owner)
        {
            // Typed by Int32 so that each option carries a code: 1 deletes the link and 2 aborts.
            // The third argument is the same value as the abort code.
            var d = new ExplanationMessageBox<Int32>(LocalizationResourceFactory.Get("Common_DeleteTheLink"), "", 2);

            d.AddOption(LocalizationResourceFactory.Get("Common_DeleteTheLinkWithTheContact"), LocalizationResourceFactory.Get("Common_ThisWillMeanTheLinkWithTheContactIsDeletedRNAndTheValueSetToNil"), null, 1);
            d.AddOption(LocalizationResourceFactory.Get("Common_Abort"), LocalizationResourceFactory.Get("Common_DoNotDeleteTheLink"), null, 2);
            
            d.Owner = owner;

            // Only code 1 counts as consent; 2 or any other returned code gives false.
            return d.ShowDialog() == 1;
        }

        public static Boolean ShowConfirmationDialog(string title, string description, Dialog.DialogType dialogType)
        {
            return ShowConfirmationDialog(null, title, description, dialogType, Dialog.ImageTypes.Default);
        }

        /// <summary>
        /// Passes straight through to Dialog; the shorter overload supplies no owner and
        /// ImageTypes.Default.
        /// </summary>
        public static Boolean ShowConfirmationDialog(Window owner, String title, String description, Dialog.DialogType dialogType, Dialog.ImageTypes imageType = Dialog.ImageTypes.Default)
        {
            return Dialog.ShowConfirmationDialog(owner, title, description, dialogType, imageType);
        }
        /// <summary>
        /// Shows the dialog to load page inside a browser control
        /// </summary>
        public static void OpenInBrowser(Window parent, string url, string heading, string description)
        {
            // The size follows the parent window, so a 1024 by 768 parent gives a 1024 by 768
            // dialog; with no parent the dialog is 820 by 820.
            double dlgWidth = parent == null ? 820 : parent.Width, dlgHeight = parent == null ? 820 : parent.Height;
            // The browser is disposed when the using block ends. That happens only after the
            // blocking ShowDialog call below returns, so the browser lives exactly as long as the
            // dialog.
            using (WebBrowser wb = new WebBrowser())
            {
                // Wrapping the browser in a UserControl gives the page 10 units of padding inside
                // the dialog.
                UserControl uc = new UserControl()
                {
                    Content = wb,
                    Padding = new Thickness(10)
                };

                Dialog d = new Dialog(parent, uc, heading, description, false, true) { Width = dlgWidth, Height = dlgHeight };
                // Navigation starts before the dialog opens, so the page can load while the window
                // appears.
                wb.Navigate(url);
                HideScriptErrors(wb, true);
                d.ShowDialog();
            }
        }

        /// <summary>
        /// Hides the script errors from the WebControl
        /// </summary>
        private static void HideScriptErrors(WebBrowser wb, bool Hide)
        {
            // Any failure in the reflection or the dynamic call is swallowed, so the page is still
            // shown.
            try
            {
                // ActiveXInstance is non-public on the WPF WebBrowser, so it is read through
                // reflection and used through dynamic to reach the underlying browser object.
                dynamic activeX = wb.GetType().InvokeMember("ActiveXInstance",
                System.Reflection.BindingFlags.GetProperty | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null, wb, new object[] { });

                // Setting Silent on the browser control suppresses its script error dialogs.
                activeX.Silent = true;
            }
            catch
            {
                // don't care.
            }
        }
    }
}
