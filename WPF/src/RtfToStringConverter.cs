/*
 * Shows RTF as plain text. StripRTF checks for the RTF header after trimming, loads the trimmed
 * text into a temporary Windows Forms RichTextBox and reads back its Text. Non-RTF text passes
 * through unchanged. Convert wraps this step so that any parse failure shows the raw input
 * instead.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace WPF
{
    /// <summary>
    /// Converts a RTF to a converted string by stripping away Rtf markup string parts.
    /// Return null if the input string is null or no conversion could be made.
    /// </summary>
    public class RtfToStringConverter : OneWayValueConverter
    {
        public Dispatcher Dispatcher { get; set; }

        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                string result = "";
                // If the RichTextBox rejects malformed RTF, the raw markup is displayed rather
                // than the binding failing.
                try
                {
                    result = StripRTF(value.ToString());
                }
                catch (Exception)
                {
                    result = value.ToString();
                }
                return result;
            }
            return null;
        }

        /// <summary>
        /// Strips a Rtf string from all the Rtf markup by converting it to a plain text string.
        /// </summary>
        public static String StripRTF(String rtfString)
        {
            String resultString = rtfString;
            try
            {
                if (IsRichText(rtfString, out string trimmedString))
                {
                    // A Windows Forms control is created and disposed for every call, on whichever
                    // thread runs the conversion.
                    using (System.Windows.Forms.RichTextBox myRtBox = new System.Windows.Forms.RichTextBox())
                    {
                        myRtBox.Rtf = trimmedString;
                        resultString = myRtBox.Text;
                    }
                }
                else
                {
                    // Non-RTF text is returned as given, without trimming.
                    resultString = rtfString;
                }
            }
            catch
            {
                throw;
            }
            return resultString;
        }

        /// <summary>
        /// Checks whether a string is richt text (RTF).
        /// </summary>
        public static bool IsRichText(String testString, out string trimmedString)
        {
            if (testString != null)
            {
                trimmedString = testString.Trim();
                // Only the leading "{\rtf" marker is checked, so text with a valid header but
                // broken content still reaches the RichTextBox. Null input gives false with a null
                // trimmed string.
                return trimmedString.StartsWith("{\\rtf");
            }
            trimmedString = null;
            return false;
        }
    }
}
