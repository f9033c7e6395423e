/*
 * Four markup sources; Manual is first, so it is the default value.
 */
namespace Qualeria.Calculation.Common.Markup
{
    public enum MarkupSource
    {
        Manual,
        Chapters,
        RoadProcess,
        RailProcess
    }
}
