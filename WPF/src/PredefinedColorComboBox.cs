/*
 * Shows a fixed list of colours in a combo box, in a fixed order computed from each colour's ARGB
 * value.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace WPF
{
    public class PredefinedColorComboBox : System.Windows.Controls.ComboBox
    {
        public PredefinedColorComboBox()
        {
            ItemsSource = PredefinedColors;
        }

        /// <summary>
        /// Packs alpha, red, green and blue into one int and sorts descending; 255 &lt;&lt; 24
        /// overflows to a negative number, so the transparent entry (alpha 0) comes first and the
        /// opaque colours follow from White down to Black. The query runs again every time it is
        /// enumerated.
        /// </summary>
        public IEnumerable<Color> PredefinedColors => PredefinedColorsImpl.OrderByDescending(o => (o.A << 24) + (o.R << 16) + (o.G << 8) + o.B);

        /// <summary>
        /// Unsorted palette, produced anew on each enumeration.
        /// </summary>
        public IEnumerable<Color> PredefinedColorsImpl
        {
            get
            {
                yield return Colors.Transparent;
                yield return Colors.White;
                yield return Colors.LightGray;
                yield return Colors.DarkGray;
                yield return Colors.Black;
                yield return Colors.Blue;
                yield return Colors.Yellow;
                yield return Colors.Red;
                yield return Colors.Green;
                yield return Colors.LightGreen;
                yield return Colors.LightBlue;
                yield return Colors.Cyan;
                yield return Colors.DarkCyan;
                yield return Colors.Turquoise;
                yield return Colors.Indigo;
                yield return Colors.Magenta;
                yield return Colors.Pink;
                yield return Colors.YellowGreen;
                yield return Colors.Thistle;
                yield return Colors.SteelBlue;
            }
        }
    }
}
