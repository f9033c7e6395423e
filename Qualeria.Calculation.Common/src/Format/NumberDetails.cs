/*
 * Builds item number text from typed parts and defines the XML-serializable shapes for number
 * formats and time-addition tables. NumberDetails holds NumberParts. It renders them with dot
 * separators, either in their own order or in the order a NumberFormat gives its part types.
 * Numeric Series codes get three digits and other numeric codes two. FormatPostNumberPart instead
 * pads one code to the format's MaxLength.
 */
using System.Text;
using System.Xml.Linq;
using System.Xml.Serialization;
using Qualeria.Utilities;

namespace Qualeria.Calculation.Common.Format;

[Serializable]
public class NumberDetails
{
    public List<NumberPart> Parts { get; set; }

    public NumberDetails()
    {
        Parts = [];
    }

    public NumberDetails(IEnumerable<NumberPart> numberParts)
    {
        Parts = numberParts.ToList();
    }

    /// <summary>
    /// Save and Load hand the whole object to XmlUtils, so they round-trip only the public
    /// serializable members.
    /// </summary>
    public XElement Save()
    {
        return XmlUtils.SerializeXml(this);
    }

    public static NumberDetails Load(XElement xml)
    {
        return XmlUtils.DeSerializeXml<NumberDetails>(xml);
    }

    public override string ToString()
    {
        var sb = new StringBuilder();
        IEnumerable<NumberPart> parts = Parts;
        // Check that there are no duplicate indexes. If there are, we can't order by index, so we order by the position it appears in the collection, and that order should then be what the user has specified in the UI.
        var positionHadMany = Parts.Any(p => Parts.Any(i => i != p && i.Index == p.Index));
        if (!positionHadMany)
            parts = Parts.OrderBy(p => p.Index);
        foreach (var part in parts)
        {
            if (sb.Length > 0)
                sb.Append(".");
            // Example: a Series part with code "7" at Index 0 and another part with code "5" at
            // Index 1 give "007.05". A code such as "A1" is written unchanged.
            if (int.TryParse(part.Code, out var intPart))
            {
                if (part.Type == NumberFormatType.Series)
                    sb.AppendFormat("{0:D3}", intPart);
                else
                    sb.AppendFormat("{0:D2}", intPart);
            }
            else
            {
                sb.AppendFormat("{0}", part.Code);
            }
        }
        return sb.ToString();
    }

    public string ToString(NumberFormat format)
    {
        var sb = new StringBuilder();
        // Sorts each part by the position of the first format part with the same type. The check
        // below skips parts whose type the format lacks, so their rank of 99 only decides nothing.
        // Example: format [SubSeries, Series] with parts Series "12" and SubSeries "3" gives
        // "03.012".
        foreach (var part in Parts.OrderBy(p => 
        {
            var formatPart = format.Parts.FirstOrDefault(i => i.Type == p.Type);
            if (formatPart != null)
                return format.Parts.IndexOf(formatPart);
            return 99;
        }))
        {
            if (format.Parts.Any(i => i.Type == part.Type))
            {
                // Separate from the parts already written
                if (sb.Length > 0)
                    sb.Append(".");
                if (int.TryParse(part.Code, out var intPart))
                {
                    if (part.Type == NumberFormatType.Series)
                        sb.AppendFormat("{0:D3}", intPart);
                    else
                        sb.AppendFormat("{0:D2}", intPart);
                }
                else
                {
                    sb.AppendFormat("{0}", part.Code);
                }
            }
        }
        return sb.ToString();
    }
    
    public static string FormatPostNumberPart(NumberPart part, NumberFormat format)
    {
        var numberFormatPart = format.Parts.FirstOrDefault(p => p.Type == part.Type);
        if (numberFormatPart != null)
        {
            // Padding applies only to these three types with integer codes. For example, MaxLength
            // 4 and code "42" give "0042". Every other case returns the code as it is.
            if (numberFormatPart.Type == NumberFormatType.Name || numberFormatPart.Type == NumberFormatType.Series || numberFormatPart.Type == NumberFormatType.SubSeries)
            {
                if (int.TryParse(part.Code, out var intPart))
                {
                    var numberString = string.Format("{0:D" + numberFormatPart.MaxLength + "}", intPart);
                    return numberString;
                }
            }
        }
        return part.Code;
    }
}

[Serializable]
[XmlRoot("NumberFormat")]
public class NumberFormat
{
    /// <summary>
    /// Serializes as a Parts element that wraps one Part element per entry.
    /// </summary>
    [XmlArray("Parts")]
    [XmlArrayItem("Part")]
    public List<NumberFormatPart> Parts { get; set; }

    [XmlAttribute]
    public string Name { get; set; }

    [XmlAttribute]
    public int ID { get; set; }

    public NumberFormat() 
    {
        Parts = [];
    }
}

[XmlRoot("Part")]
[Serializable]
public class NumberFormatPart
{
    public NumberFormatType Type { get; set; }
    public string Name { get; set; }
    public int MinLength { get; set; }
    public int MaxLength { get; set; }
    public bool IsNumeric { get; set; }
}

[Serializable]
public class NumberPart
{
    public NumberFormatType Type { get; set; }
    public int Index { get; set; }
    public string Code { get; set; }
    /// <summary>
    /// Only a target for TryParse. CodeInt rereads Code on every call.
    /// </summary>
    private int _codeString;

    /// <summary>
    /// Null for a null, empty or non-integer code.
    /// </summary>
    public int? CodeInt
    {
        get
        {
            if (string.IsNullOrEmpty(Code)) return null;
            if (int.TryParse(Code, out _codeString))
                return _codeString;
            return null;
        }
    }

    /// <summary>
    /// Index is ignored, so parts at different positions with the same type and code are equal. A
    /// null Code on this instance throws here.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj is not NumberPart p) return false;
        return Type.Equals(p.Type) && Code.Equals(p.Code);
    }

    public override int GetHashCode()
    {
        // Hashes the same two fields that Equals compares, which keeps hash-based collections
        // consistent.
        return Getter.GetCombinedHashCode(Type, Code);
    }
}

#region Time addition conversion objects
[Serializable]
[XmlRoot("Rows")]
public class TimeAdditionTableRows
{
    /// <summary>
    /// Without an array wrapper, each Row element sits directly under the Rows root.
    /// </summary>
    [XmlElement("Row")]
    public List<TimeAdditionRow> Rows { get; set; } = [];
}

[Serializable]
public class TimeAdditionRow
{
    [System.Xml.Serialization.XmlElement("Name")]
    public string Name { get; set; }
    [System.Xml.Serialization.XmlElement("Value")]
    public string Value { get; set; }
}
#endregion
