/*
 * Loads a trade's tariff register from an XML file embedded in this assembly and turns each Linje
 * element under the root into a TariffEntry. An unknown trade or a missing resource throws before
 * any parsing starts. Each call opens, loads and parses the resource again and returns a new list.
 */
using System.Globalization;
using System.Xml.Linq;

using Qualeria.Calculation.Common.Interfaces;

namespace Qualeria.Calculation.Common.Tariff;

public static class TariffRegisterReader
{
    public static IReadOnlyList<ITariffEntry> Read(TariffTrade trade)
    {
        string resourceName = trade switch
        {
            TariffTrade.Carpenter => "Qualeria.Calculation.Common.Resources.Tariff_2023.xml",
            TariffTrade.Electro => "Qualeria.Calculation.Common.Resources.Tariff_El_2023.xml",
            TariffTrade.Vvs => "Qualeria.Calculation.Common.Resources.Tariff_Vvs_2023.xml",
            _ => throw new ArgumentOutOfRangeException(nameof(trade), trade, null)
        };

        var stream = typeof(TariffRegisterReader).Assembly.GetManifestResourceStream(resourceName)
            ?? throw new InvalidOperationException(
                $"Embedded tariff resource '{resourceName}' was not found.");

        using (stream)
        {
            var doc = XDocument.Load(stream);
            // Kode and Navn are required: if either is missing, reading .Value on null throws
            // NullReferenceException. Every other element falls back to an empty string or to
            // null.
            return doc.Root!.Elements("Linje").Select(el => (ITariffEntry)new TariffEntry
            {
                Code = el.Element("Kode")!.Value,
                Letter = el.Element("Bokstav")?.Value ?? string.Empty,
                Name = el.Element("Navn")!.Value,
                A = el.Element("A")?.Value ?? string.Empty,
                F = el.Element("F")?.Value ?? string.Empty,
                Unit = el.Element("Enhet")?.Value ?? string.Empty,
                SingleDwellingHouse = ParseNullable(el.Element("Enebolig")?.Value),
                Others = ParseNullable(el.Element("Annet")?.Value),
                Cost = ParseNullable(el.Element("Pris")?.Value)
            }).ToList();
        }
    }

    private static double? ParseNullable(string? value)
    {
        // Empty or unparsable numbers become null rather than zero. With invariant culture and
        // Float style, "12.5" parses as 12.5, while "12,5" fails and gives null.
        if (string.IsNullOrEmpty(value)) return null;
        if (!double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var d))
            return null;
        return d;
    }
}
