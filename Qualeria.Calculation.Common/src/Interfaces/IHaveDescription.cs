/*
 * Exposes three settable text fields: a user description, an external comment and an internal
 * comment.
 */
namespace Qualeria.Calculation.Common.Interfaces
{
    public interface IHaveDescription
    {
        string UserDescription { get; set; }

        string ExternalComment { get; set; }

        string InternalComment { get; set; }
    }
}
