/*
 * Newtonsoft.Json model for a JSON-stat dataset of price index figures. The observations form one
 * flat Value list, and the dimension objects describe how that list is laid out. RootObject is
 * what PriceIndexRepository asks RestSharp to produce. Several nested types are reused for similar
 * shapes, such as Arbeidstype for the time dimension and Byggindeks for every unit entry.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Qualeria.Integration.Registers.Ssb
{
    /// <summary>
    /// Top-level wrapper; everything of interest lies under "dataset".
    /// </summary>
    public class RootObject
    {
        [JsonProperty("dataset")]
        public Dataset Dataset { get; set; }
    }

    public class Dataset
    {
        /// <summary>
        /// Status markers keyed by string, stored as delivered.
        /// </summary>
        [JsonProperty("status")]
        public Dictionary<string, string> Status { get; set; }

        [JsonProperty("dimension")]
        public Dimension Dimension { get; set; }

        [JsonProperty("label")]
        public string Label { get; set; }

        [JsonProperty("source")]
        public string Source { get; set; }

        [JsonProperty("updated")]
        public DateTimeOffset Updated { get; set; }

        /// <summary>
        /// Observations in row-major order over the dimensions listed in Dimension.Id, with the
        /// last dimension varying fastest. Entries are nullable so that empty cells arrive as null
        /// instead of failing the parse.
        /// </summary>
        [JsonProperty("value")]
        public List<double?> Value { get; set; }
    }

    /// <summary>
    /// Named properties for this table's dimensions. The time dimension "Tid" reuses the
    /// Arbeidstype shape because it also has a label plus a category index and labels.
    /// </summary>
    public class Dimension
    {
        [JsonProperty("Arbeidstype")]
        public Arbeidstype Arbeidstype { get; set; }

        [JsonProperty("Tid")]
        public Arbeidstype Tid { get; set; }

        [JsonProperty("ContentsCode")]
        public ContentsCode ContentsCode { get; set; }

        /// <summary>
        /// Dimension ids in the same order as Size; together they fix how positions in Value map to
        /// category combinations.
        /// </summary>
        [JsonProperty("id")]
        public List<string> Id { get; set; }

        /// <summary>
        /// Number of categories per dimension. Their product is the expected length of
        /// Dataset.Value.
        /// </summary>
        [JsonProperty("size")]
        public List<long> Size { get; set; }

        [JsonProperty("role")]
        public Role Role { get; set; }
    }

    /// <summary>
    /// Generic category dimension: a display label and the category table.
    /// </summary>
    public class Arbeidstype
    {
        [JsonProperty("label")]
        public string Label { get; set; }

        [JsonProperty("category")]
        public ArbeidstypeCategory Category { get; set; }
    }

    public class ArbeidstypeCategory
    {
        /// <summary>
        /// Maps each category code to its position within the dimension.
        /// </summary>
        [JsonProperty("index")]
        public Dictionary<string, long> Index { get; set; }

        /// <summary>
        /// Maps each category code to its display text. PriceIndexRepository walks these values in
        /// dictionary order, not by Index.
        /// </summary>
        [JsonProperty("label")]
        public Dictionary<string, string> Label { get; set; }
    }

    public class ContentsCode
    {
        [JsonProperty("label")]
        public string Label { get; set; }

        [JsonProperty("category")]
        public ContentsCodeCategory Category { get; set; }

        [JsonProperty("link")]
        public Link Link { get; set; }
    }

    /// <summary>
    /// Metadata for exactly three measures, bound by fixed JSON keys.
    /// </summary>
    public class ContentsCodeCategory
    {
        [JsonProperty("index")]
        public Index Index { get; set; }

        [JsonProperty("label")]
        public Label Label { get; set; }

        [JsonProperty("unit")]
        public Unit Unit { get; set; }
    }

    /// <summary>
    /// Position of each of the three measures within the ContentsCode dimension. There are three,
    /// which is why the Ssb converter steps through Value in threes.
    /// </summary>
    public class Index
    {
        [JsonProperty("Byggindeks")]
        public long Byggindeks { get; set; }

        [JsonProperty("EndrForrMnd")]
        public long EndrForrMnd { get; set; }

        [JsonProperty("EndrForrAar")]
        public long EndrForrAar { get; set; }
    }

    public class Label
    {
        [JsonProperty("Byggindeks")]
        public string Byggindeks { get; set; }

        [JsonProperty("EndrForrMnd")]
        public string EndrForrMnd { get; set; }

        [JsonProperty("EndrForrAar")]
        public string EndrForrAar { get; set; }
    }

    /// <summary>
    /// Unit information per measure; all three entries share the Byggindeks shape.
    /// </summary>
    public class Unit
    {
        [JsonProperty("Byggindeks")]
        public Byggindeks Byggindeks { get; set; }

        [JsonProperty("EndrForrMnd")]
        public Byggindeks EndrForrMnd { get; set; }

        [JsonProperty("EndrForrAar")]
        public Byggindeks EndrForrAar { get; set; }
    }

    /// <summary>
    /// Unit base text and number of decimals for one measure.
    /// </summary>
    public class Byggindeks
    {
        [JsonProperty("base")]
        public string Base { get; set; }

        [JsonProperty("decimals")]
        public long Decimals { get; set; }
    }

    /// <summary>
    /// Links describing the dataset. Only the "describedby" entries are bound.
    /// </summary>
    public class Link
    {
        [JsonProperty("describedby")]
        public List<Describedby> Describedby { get; set; }
    }

    public class Describedby
    {
        [JsonProperty("extension")]
        public Extension Extension { get; set; }
    }

    public class Extension
    {
        [JsonProperty("Byggindeks")]
        public string Byggindeks { get; set; }
    }

    /// <summary>
    /// Lists the dimension ids that act as time and as metric.
    /// </summary>
    public class Role
    {
        [JsonProperty("time")]
        public List<string> Time { get; set; }

        [JsonProperty("metric")]
        public List<string> Metric { get; set; }
    }
}
