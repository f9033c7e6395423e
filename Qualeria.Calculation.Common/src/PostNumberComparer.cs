/*
 * Moved out of Class1.cs (which holds older copies of NumberDetails, SelectableObject and
 * XmlNameElement and stays out of the build): orders dotted number strings segment by segment.
 */
using System;
using System.Collections.Generic;

namespace Qualeria.Calculation.Common
{
    /// <summary>
    /// Compares dotted number strings after left-padding each segment to three characters with '0';
    /// e.g. "2.10" and "10.1" become "002.010" and "010.001", so "2.10" sorts first although plain
    /// text comparison would put it after "10.1".
    /// </summary>
    public class PostNumberComparer : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            // Nulls sort before any string, and two nulls are equal.
            if (x == null && y == null)
            {
                return 0;
            }
            if (x == null)
            {
                return -1;
            }
            if (y == null)
            {
                return 1;
            }
            var xString = PadNumber(x, '0');
            var yString = PadNumber(y, '0');
            // CompareTo is the culture-sensitive string comparison; segments longer than three
            // characters are not shortened, so they compare by their full text.
            return xString.CompareTo(yString);
        }

        private string PadNumber(string number, char padChar = '0')
        {
            // Empty segments, as in "1..2", pad to "000".
            var parts = number.Split('.');
            string p = null;
            for (int i = 0; i < parts.Length; i++)
            {
                var part = parts[i].PadLeft(3, padChar);
                if (string.IsNullOrEmpty(p))
                {
                    p = $"{part}";
                }
                else
                {
                    p = $"{p}.{part}";
                }
            }
            return p;
        }
    }
}
