/*
 * Declares the engine contract: the active calculation, two template ids and process lookups. It
 * also covers reads of calculations, items, building parts, chapters, documents, versions and tags
 * keyed by calculation or object ids, two repair calls that return an int, and a number format
 * setter.
 */
using Qualeria.Calculation.Common.Interfaces;
using Qualeria.Calculation.Common.Tags;
using Qualeria.Calculation.Common.Wrappers;
using System;
using System.Collections.Generic;

namespace Qualeria.Calculation.Common
{
    /// <summary>
    /// The members of the calculation engine (Engine/CalculationEngine) that the repository, the
    /// menu tool, the compatibility fixer and the storage reach it through.
    /// </summary>
    public interface ICalculationEngine
    {
        ICalculation ActiveCalculation { get; }

        Guid MyCalculationTemplateID { get; }

        Guid SharedCalculationTemplateId { get; }

        Dictionary<string, string> Processes { get; }

        Dictionary<string, string> SubProcesses { get; }

        IEdgesAndItem CreateEdgesAndItem(Guid sourceID, string sourceName);

        int FixBrokenResources();

        int FixResourcesWithChidren();

        IEnumerable<KeyValuePair<string, string>> GetAllBuildingParts2(bool addAllBuildingPartItem, bool includeLevel3);

        IDictionary<string, CodeNameItem> GetAllBuildingParts(bool addAllBuildingPartItem, bool includeLevel3);

        /// <summary>
        /// Only this listing gives addAllBuildingPartItem a default, false; the two above must be
        /// passed it and includeLevel3 every time.
        /// </summary>
        IDictionary<string, CodeNameItem> GetBuildingPartsBySetting(bool addAllBuildingPartItem = false);

        ICalculation GetCalculation(Guid id);

        ICalculationItem GetCalculationItem(Guid id);

        Dictionary<string, string> GetChapters();

        IEnumerable<IDocument> GetDocuments(Guid calculationId);

        /// <summary>
        /// This and GetDocumentTags take arrays of ids, so versions or tags for many documents come
        /// back from one call.
        /// </summary>
        IEnumerable<IDocumentVersion> GetDocumentVersions(Guid[] guids);

        IEnumerable<IDocumentTag> GetDocumentTags(Guid[] documentIds);

        IEnumerable<DocumentWithLink> GetDocumentsWithLinks(Guid calculationId);

        IEnumerable<DocumentWithNobbLink> GetDocumentsWithNobbLinks(Guid calculationId);

        IEnumerable<TagAndObjectId> GetCalculationTags(Guid calculationId);

        IEnumerable<TagAndObjectId> GetEdgeTags(Guid calculationId);

        IEnumerable<TagAndObjectId> GetTargetTags(Guid calculationId);

        /// <summary>
        /// itemType is optional, and as a char it fits the ICalculationItem.ItemType letters such
        /// as 'E' or 'P'.
        /// </summary>
        IEnumerable<IEdgesAndItem> GetEdgesAndItems(Guid calculationId, char? itemType = null);

        void SetNumberFormat(ICalculation calculation, CalculationSubType calculationSubType);
    }
}
