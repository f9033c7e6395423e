/*
 * Transfer shapes for article mappings, nested in Dtos, which has no members of its own. The base
 * shape links a source article number and unit to a supplier's mapped article with an optional
 * unit factor. The create form adds CustomerId, and the read form adds Id and IsMyMapping.
 * Separate shapes carry delete results, mapping reports and validation flag updates.
 */
using System;

namespace Qualeria.Integration.Registers.Mappers
{
    public class Dtos
    {
        public Dtos()
        {
        }

        public class ArticleMappingDtoBase
        {
            public string ArticleSource { get; set; }
            public string ArticleNumber { get; set; }
            public string ArticleUnit { get; set; }
            public string MappedSupplierId { get; set; }
            public string MappedSupplierName { get; set; }
            public string MappedNumber { get; set; }
            public string MappedName { get; set; }
            public string MappedUnit { get; set; }
            public double? MappedUnitFactor { get; set; }
            public DateTime CreatedDate { get; set; }
            public bool IsValidated { get; set; }
            public bool IsAutoMapping { get; set; }
        }

        public class CreateArticleMappingDto : ArticleMappingDtoBase
        {
            public string CustomerId { get; set; }
        }

        public class ArticleMappingDto : ArticleMappingDtoBase
        {
            public long Id { get; set; }

            public bool IsMyMapping { get; set; }

        }

        /// <summary>
        /// Pairs the Deleted flag for one Id with an Error string.
        /// </summary>
        public class DeleteResultDto
        {
            public string CustomerId { get; set; }
            public long Id { get; set; }
            public bool Deleted { get; set; }
            public string Error { get; set; }
        }

        public class CreateMappingReportDto
        {
            public long MappingId { get; set; }
            public string CustomerId { get; set; }
            public string Reason { get; set; }
        }

        /// <summary>
        /// Carries only the Id and the two flags that the base shape also holds.
        /// </summary>
        public class ValidateMappingDto
        {
            public long Id { get; set; }
            public bool IsValidated { get; set; }
            public bool IsAutoMapping { get; set; }
        }
    }
}
