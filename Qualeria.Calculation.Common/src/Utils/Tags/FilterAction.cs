/*
 * Names three tag filter actions: Intersection, Union and Include.
 */
namespace Qualeria.Calculation.Common.Utils.Tags
{
    public enum FilterAction
    {
        Intersection,
        Union,
        Include
    }
}
