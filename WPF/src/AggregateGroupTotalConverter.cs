/*
 * Picks one aggregate result out of a grouped collection for display. With no converter parameter
 * it returns the group's first result; otherwise the parameter's text is read as an index into the
 * results. Anything that is not a group with at least one result yields null.
 */
using System;
using System.Linq;
using System.Globalization;

namespace WPF
{
    public class AggregateGroupTotalConverter : OneWayValueConverter
    {      
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            AggregationCollectionGroup group = value as AggregationCollectionGroup;
            if(group != null && group.AggregateResults != null && group.AggregateResults.Count > 0)
            {
                if(parameter == null)
                { 
                    return group.AggregateResults[0];
                }
                else
                {
                    // A parameter that is not an integer, or is not below the result count, gives
                    // null. For example, parameter "2" on a group with two results fails the bound
                    // check.
                    if (int.TryParse(parameter.ToString(), out int i) && i < group.AggregateResults.Count)
                        return group.AggregateResults[i];
                }
            }
            return null;
        }
    }
}
