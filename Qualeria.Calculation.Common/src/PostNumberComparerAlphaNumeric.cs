using System;
using System.Collections.Generic;
using Qualeria.Utilities;

namespace Qualeria.Calculation.Common
{
    /// <summary>
    /// Used to determine differentness of objects in a collection, based on its transaction number.
    /// Implements the <see cref="System.Collections.Generic.IComparer{System.String}" />
    /// </summary>
    /// <seealso cref="System.Collections.Generic.IComparer{System.String}" />
    public class PostNumberComparerAlphaNumeric: IComparer<string>
    {
        /// <summary>
        /// Compares transactions levels. 
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public int Compare(string x, string y)
        {
            if (x == null && y == null)
                return 0;
            if (x == null)
                return -1;
            if (y == null)
                return 1;
            var X = PadNumber(x);
            var Y = PadNumber(y);
            return X.CompareTo(Y);
        }

        /// <summary>
        /// Fills up the level with 0:
        /// Padding of level 211.11.1 with 3 for example will produce 211.011.001
        /// </summary>
        /// <param name="number"></param>
        /// <param name="padChar"></param>
        /// <returns></returns>
        private string PadNumber(string number, char padChar = '0')
        {
            string result = null;
            var items = number.Split ('.');
            foreach (var item in items) {
                var value = item;
                if (StringUtils.IsNumeric(value))
                {
                    value = value.PadLeft(3, padChar);
                }
                if (string.IsNullOrEmpty(result))
                    result = $"{value}";
                else
                    result = $"{result}.{value}";
            }
            return result;
        }
    }
}
