/*
 * Adds a single settable NS8360ID string to an implementing item.
 */
namespace Qualeria.Calculation.Common.Interfaces
{
    public interface IHaveNS8360ID
    {
        string NS8360ID { get; set; }
    }
}
