/*
 * Exposes a code string with an optional code type and a user selection.
 */
namespace Qualeria.Calculation.Common.Interfaces
{
    public interface IHaveCode
    {
        string Code { get; set; }

        CodeType? CodeType { get; set; }

        CodeUserSelection CodeUserSelection { get; set; }
    }
}
