/*
 * Error reports by e-mail: the application facts as text, and a message opened in the user's
 * mail program through a mailto: link.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Windows;
using WPF;

namespace Qualeria.Utilities.Desktop
{
    public static class MailHelper
    {
        /// <summary>
        /// One "Name: value" line per fact, e.g. "Server: SQL01".
        /// </summary>
        public static string BuildApplicationInfoString(ZenvoriaApplicationVersionInfo versionInfo)
        {
            var sb = new StringBuilder();
            foreach (var property in typeof(ZenvoriaApplicationVersionInfo).GetProperties())
            {
                sb.AppendLine(string.Format("{0}: {1}", property.Name, property.GetValue(versionInfo)));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Opens a new message to the mailto: address (e.g. "mailto:name@host") in the default mail
        /// program. A mailto: link cannot carry files; the one caller passes no attachments. A failure
        /// to start the mail program is shown over the owner.
        /// </summary>
        public static void SendMail(Window owner, string to, string subject, string body, IEnumerable<string> attachments)
        {
            string uri = string.Format("{0}?subject={1}&body={2}", to, Uri.EscapeDataString(subject), Uri.EscapeDataString(body));
            try
            {
                Process.Start(new ProcessStartInfo(uri) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                WPFCommonDialogs.ShowErrorDialog(owner, ex.Message);
            }
        }
    }
}
