/*
 * Holds one index observation together with its period label. Assigning MonthAndYear parses Year
 * and Month from the label and fills MonthName in the current UI culture.
 */
using System;

namespace Qualeria.Integration.Registers.Ssb
{
    public class IndexValue
    {
        private String _monthAndYear;
        public int Year { get; private set; }
        public int Month { get; private set; }
        public string MonthName { get; set; }
        public string MonthAndYear
        {
            get
            {
                return _monthAndYear;
            }
            set
            {
                _monthAndYear = value;
                // A quarterly label such as "2020Q3" splits into 2020 and 3, and the quarter is
                // multiplied by three: Year 2020, Month 9, which is the quarter's last month.
                if (_monthAndYear.Contains("Q"))
                {
                    var parts = _monthAndYear.Split('Q');
                    Year = Convert.ToInt32(parts[0]);
                    Month = Convert.ToInt32(parts[1]) * 3;
                }
                else
                {
                    // Any other label needs four year digits, then one separator character, then
                    // two month digits. For example, "2021M04" gives Year 2021 and Month 4.
                    Year = Convert.ToInt32(_monthAndYear.Substring(0, 4));
                    Month = Convert.ToInt32(_monthAndYear.Substring(5, 2));
                }

                // Only the month matters here, so year 1 and day 1 are placeholders. A Month
                // outside 1–12 makes the DateTime constructor throw.
                MonthName = new DateTime(1, Month, 1).ToString("MMMM", System.Globalization.CultureInfo.CurrentUICulture);
            }
        }

        public double Index { get; set; }
    }
}
