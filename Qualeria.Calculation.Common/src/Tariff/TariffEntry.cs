/*
 * Holds one tariff register line and classifies it as information, title or header, using only
 * Code and Unit.
 */
using Qualeria.Calculation.Common.Interfaces;

namespace Qualeria.Calculation.Common.Tariff;

public class TariffEntry : ITariffEntry
{
    public required string Code { get; set; }
    public string Letter { get; set; } = string.Empty;
    public required string Name { get; set; }
    public string Unit { get; set; } = string.Empty;
    public string A { get; set; } = string.Empty;
    public string F { get; set; } = string.Empty;
    public double? SingleDwellingHouse { get; set; }
    public double? Others { get; set; }
    public double? Cost { get; set; }

    public bool IsInformation
    {
        get
        {
            var len = Code.Length;
            // Example: "12AI" has length 4, its second-last character 'A' is a letter and its last
            // is 'I', so it counts as information. A code of two characters or fewer never does.
            return len > 2 && char.IsLetter(Code[len - 2]) && Code[len - 1] == 'I';
        }
    }

    public bool IsTitle
    {
        get
        {
            var len = Code.Length;
            // Any code of length 2 or 3 is a title, whatever its characters. A title can therefore
            // also be information or a header.
            return len is 2 or 3;
        }
    }

    /// <summary>
    /// A header has no unit and is not information.
    /// </summary>
    public bool IsHeader => string.IsNullOrEmpty(Unit) && !IsInformation;

    public string DisplayName => $"{DisplayCode} - {Name}";

    public string DisplayCode => $"{Code}{Letter}";
}
