/*
 * Moved out of Class1.cs: one value of a price index series.
 */
using System;
using System.ComponentModel;
using Qualeria.Integration.Registers.Ssb;

namespace Qualeria.Calculation.Common
{
    /// <summary>
    /// One index value for a month of a year, or for a whole year when Month is below 1.
    /// </summary>
    [Serializable()]
    public class IndexItem : INotifyPropertyChanged
    {
        private int _month;
        public int Month
        {
            get { return _month; }
            set
            {
                _month = value;
                SendPropertyChanged("Month");
                // IsMonthlyBased is derived from Month, so both notifications are raised.
                SendPropertyChanged("IsMonthlyBased");
            }
        }

        private int _year;
        public int Year
        {
            get { return _year; }
            set { _year = value; SendPropertyChanged("Year"); }
        }
        private double _index;
        public double Index
        {
            get { return _index; }
            set { _index = value; SendPropertyChanged("Index"); }
        }
        public bool IsMonthlyBased { get { return _month > 0; } }
        /// <summary>
        /// Parses a year-first key such as "2020M03" into Year 2020 and Month 3, and reads the
        /// value with invariant culture so "110.5" is 110.5 on any machine locale.
        /// </summary>
        public IndexItem(string datum, string value)
        {
            string[] d = datum.Split(new[] { 'M' });
            Month = int.Parse(d[1]);
            Year = int.Parse(d[0]);
            Index = double.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads a monthly key such as "2023M03" or a quarterly key such as "2023Q1" as the
        /// statistics registers' IndexValue does, where a quarter counts as its last month (Q1 is month 3).
        /// </summary>
        public IndexItem(string datum, double index)
        {
            var value = new IndexValue { MonthAndYear = datum };
            Month = value.Month;
            Year = value.Year;
            Index = index;
        }

        public IndexItem(int year, double index)
        {
            // -1 marks a yearly entry, for which IsMonthlyBased returns false.
            Month = -1;
            Year = year;
            Index = index;
        }
        public IndexItem(int month, int year, double index)
        {
            Month = month;
            Year = year;
            Index = index;
        }
        public event PropertyChangedEventHandler PropertyChanged;
        public void SendPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
    }
}
