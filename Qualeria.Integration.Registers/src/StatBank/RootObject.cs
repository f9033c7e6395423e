/*
 * Request body and response model for the BYG42 query. The response types extend the Ssb JSON-stat
 * classes and add that table's dimension codes and per-category units.
 */
using System.Collections.Generic;
using Qualeria.Integration.Registers.Ssb;
using Newtonsoft.Json;

namespace Qualeria.Integration.Registers.StatBank
{
    /// <summary>
    /// Serialized by GetData as the POST body that selects the table, format, language, time order
    /// and variable filters.
    /// </summary>
    public class Settings
    {
        public string lang { get; set; }
        public string table { get; set; }
        public string format { get; set; }
        public string valuePresentation { get; set; }
        public string timeOrder { get; set; }
        public List<Variable> variables { get; set; }
    }

    /// <summary>
    /// One dimension code plus the value codes selected for it.
    /// </summary>
    public class Variable
    {
        public string code { get; set; }
        public List<string> values { get; set; }
    }

    public class RootObject
    {
        [JsonProperty("dataset")]
        public Dataset Dataset { get; set; }
    }

    /// <summary>
    /// Redeclares Dimension with this namespace's type, hiding the base property. Code that reaches
    /// the dataset through this type gets the extended Dimension.
    /// </summary>
    public class Dataset : Ssb.Dataset
    {
        [JsonProperty("dimension")]
        public Dimension Dimension { get; set; }
    }

    /// <summary>
    /// Adds the four dimensions filtered in the query. Tid is still the inherited Ssb.Arbeidstype.
    /// </summary>
    public class Dimension : Ssb.Dimension
    {
        [JsonProperty("HINDEKS")]
        public Arbeidstype HINDEKS { get; set; }

        [JsonProperty("ART")]
        public Arbeidstype ART { get; set; }

        [JsonProperty("TAL")]
        public Arbeidstype TAL { get; set; }

        [JsonProperty("DINDEKS")]
        public Arbeidstype DINDEKS { get; set; }
    }
    
    /// <summary>
    /// Same shape as Ssb.Arbeidstype, but its category also carries units.
    /// </summary>
    public class Arbeidstype
    {
        [JsonProperty("label")]
        public string Label { get; set; }

        [JsonProperty("category")]
        public Category Category { get; set; }
    }

    /// <summary>
    /// Category index and labels from the base class, plus unit information.
    /// </summary>
    public class Category : ArbeidstypeCategory
    {
        [JsonProperty("unit")]
        public Unit Unit { get; set; }
    }

    /// <summary>
    /// Unit information keyed by the table code "BYG42".
    /// </summary>
    public class Unit
    {
        [JsonProperty("BYG42")]
        public Table BYG42 { get; set; }
    }

    /// <summary>
    /// Unit base text and number of decimals.
    /// </summary>
    public class Table
    {
        [JsonProperty("base")]
        public string Base { get; set; }

        [JsonProperty("decimals")]
        public long Decimals { get; set; }
    }
}
