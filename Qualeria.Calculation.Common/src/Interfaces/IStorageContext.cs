using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Qualeria.Calculation.Common.Contact.Interfaces;
using Qualeria.Calculation.Common.Fast.DTOs;
using Qualeria.Calculation.Common.Tags;
using Qualeria.Calculation.Common.Wrappers;
using Qualeria.Utilities.Interfaces;
using ICRUD = Qualeria.Utilities.Interfaces.ICRUD;

namespace Qualeria.Calculation.Common.Interfaces
{
  /// <summary>
  /// Interface for classes that taking care of the storage of calculation data.
  /// </summary>
  public interface IStorageContext
  {
    /// <summary>
    /// Gets all the calculations.
    /// </summary>
    /// <value>The calculations.</value>
    IEnumerable<ICalculation> Calculations
    {
      get;
    }

    IEnumerable<ICalculation> GetProjectCalculations(ICalculationProject project);

    ICRUD GetAccess(Guid targetId, bool isFrameworkAuthorization = false);

    /// <summary>
    /// Submits any changes made to the storage.
    /// </summary>
    void SubmitChanges(ICalculationProject project, ICalculation calculation, bool skipSerializeMenu = false);

    /// <summary>
    /// Creates a new calculation project.
    /// </summary>
    /// <returns>A new calculation project.</returns>
    ICalculationProject CreateNewCalculationProject();

    IAuthentication GetCurrentAuthentication();

    /// <summary>
    /// Gets the project with the specified id.
    /// </summary>
    /// <param name="ID">The id of the project.</param>
    /// <returns>The project.</returns>
    ICalculationProject GetProjectByID(Guid ID);

    /// <summary>
    /// Gets all calculations for a specific project (project id).
    /// </summary>
    /// <param name="ID">The id of the project.</param>
    /// <returns>The calculations for the specified project.</returns>
    IEnumerable<ICalculation> GetCalculationsByProjectID(Guid ID);

    /// <summary>
    /// Deletes the project and its associated calculations.
    /// </summary>
    /// <param name="project">The project.</param>
    void DeleteProject(ICalculationProject project);

    ProjectDeleteStatus DeleteProject(IProject project);

    /// <summary>
    /// Gets all article groups.
    /// </summary>
    /// <value>All the article groups.</value>
    IQueryable<IArticleGroup> GetArticleGroups();

    /// <summary>
    /// Deletes the article with the specified id.
    /// </summary>
    /// <param name="article">The article to delete.</param>
    /// <param name="removeGroupIfEmpty">If true the user wants the art. group deleted</param>
    void DeleteArticle(IArticle article, bool removeGroupIfEmpty);

    /// <summary>
    /// Used to create a new article group.
    /// </summary>
    /// <param name="name">The name of the new group.</param>
    IArticleGroup AddArticleGroup(string number, string name, bool submitChanges);

    /// <summary>
    /// Removes an article group.
    /// </summary>
    /// <param name="articleGroup">The article group.</param>
    /// <param name="doNotDeleteGroupIfEmpty"> If true, the article group will not be deleted if it is empty.</param>
    bool DeleteArticleGroup(IArticleGroup articleGroup, ISupplier supplier, bool submitChanges, bool doNotDeleteGroupIfEmpty = false);

    /// <summary>
    /// Gets all calculations.
    /// </summary>
    IEnumerable<ICalculation> GetCalculations();

    /// <summary>
    /// Creates a new calculation.
    /// </summary>
    /// <param name="runInsertOnSubmit"></param>
    void NewCalculation(ICalculationProject project, ICalculation calculation, bool forceDefaultMandatoryVariables, bool runInsertOnSubmit = true, bool setLastCalculationId = true);

    /// <summary>
    /// Gets all the articles.
    /// </summary>
    /// <value>The all articles.</value>
    IQueryable<IArticle> GetArticles();

    /// <summary>
    /// Gets or sets the default salary.
    /// </summary>
    /// <value>The default salary.</value>
    double DefaultSalary { get; set; }

    /// <summary>
    /// Gets or sets the default VAT.
    /// </summary>
    /// <value>The default VAT.</value>
    double DefaultVAT { get; set; }

    double DefaultTariffShortLivedPieceWork { get; set; }
    double DefaultTariffMissingSerialEffect { get; set; }
    double DefaultTariffNormalPreparation { get; set; }

    /// <summary>
    /// Get calculation duplicator
    /// </summary>
    /// <param name="calculationEngine"></param>
    /// <returns></returns>
    IDuplicator GetDuplicator(ICalculationEngine calculationEngine);

    /// <summary>
    /// Gets or sets the default tariff missing recurrence.
    /// </summary>
    /// <value>The default tariff missing recurrence.</value>
    double DefaultTariffMissingRecurrence { get; set; }

    /// <summary>
    /// Gets or sets the default tariff missing standard product.
    /// </summary>
    /// <value>The default tariff missing standard product.</value>
    double DefaultTariffMissingStandardProduct { get; set; }

    /// <summary>
    /// Gets or sets the default tariff transport large materials.
    /// </summary>
    /// <value>The default tariff transport large materials.</value>
    double DefaultTariffTransportLargeMaterials { get; set; }

    double DefaultTariffRehabilitate { get; set; }
    double DefaultTariffNonTariffWork { get; set; }
    double DefaultProfitSubContractor { get; set; }
    double DefaultProfitFastener { get; set; }
    double DefaultProfitMachine { get; set; }
    double DefaultProfitMaterial { get; set; }
    double DefaultProfitMiscellaneous { get; set; }
    double DefaultProfitSalary { get; set; }
    double DefaultProfitSupportingMaterial { get; set; }
    int PriceDecimalPrecision { get; set; }
    int QuantityDecimalPrecision { get; set; }

    Guid SharedCalculationTemplateID { get; set; }
    bool LoggingEnabled { get; set; }

    /// <summary>
    /// Gets all suppliers.
    /// </summary>
    /// <returns>All suppliers.</returns>
    IEnumerable<ISupplier> GetSuppliers();

    /// <summary>
    /// Used to get the suppliers in a calculation
    /// </summary>
    /// <param name="calculation"></param>
    /// <returns></returns>
    IEnumerable<ISupplier> GetSuppliersFromCalculation(ICalculation calculation);

    /// <summary>
    /// Returns true if the supplier already exists.
    /// </summary>
    /// <param name="supplier">The supplier.</param>
    /// <returns>True if supplier exists.</returns>
    bool SupplierExists(ISupplier supplier);

    /// <summary>
    /// Creates a new supplier.
    /// </summary>
    /// <param name="supplier">The supplier data to add.</param>
    /// <returns></returns>
    ISupplier CreateSupplier(ISupplier supplier);

    /// <summary>
    /// Deletes the supplier and all its associated articles.
    /// </summary>
    /// <param name="supplier">The supplier.</param>
    void DeleteSupplier(ISupplier supplier);

    /// <summary>
    /// Fixes the references to the same document in the DB (to save space and provide integrity).
    /// </summary>
    /// <param name="forceUpdate"></param>
    int FixDuplicateDocuments(bool forceUpdate = false);

    Tuple<int, int> FixDoubleTags(bool forceUpdate = false);

    /// <summary>
    /// Fixes duplicate tags for selected calculations
    /// </summary>
    /// <returns></returns>
    Tuple<int, int> FixDuplicateSelectedTags();

    /// <summary>
    /// Removes selected tags that have no corresponding calc item in the 'owner table'
    /// </summary>
    /// <returns></returns>
    Tuple<int, int> DeleteSelectedTagsWithMissingOwners();

    /// <summary>
    /// Deleted selected tags for specified calculation id.
    /// </summary>
    /// <param name="id">Calculation id</param>
    /// <returns>Tuple with count of deleted and skipped tags.</returns>
    Tuple<int, int> DeleteSelectedTagsForCalculationId(Guid id);

    /// <summary>
    /// Fixes the references in the DB by making sure the documents remaining references respects the
    /// chronological edit ordering of the documents (to save space and provide integrity).
    /// The method uses the Path as filters. Here actually path assemblies are split as Directory/ changeType / Object then documents are terrmed as obsolete if the Change type represents a delete.
    /// This method works for any kind of including Project documents.
    /// </summary>
    int DeleteObsoleteDocuments(Action<float, float> progress);
    XElement GetDefaultTimeTariffTable();
    IRoot GetDefaultRoot(ICalculation calculation);
    List<ICalculationItem> GetResources(ICalculation calculation);
    List<ICalculationItem> GetPosts(ICalculation calculation);
    List<ICalculationItem> GetRoots(ICalculation calculation);
    void CreateRoot(ICalculation calculation);
    IEnumerable<ICalculation> GetTemplates();
    ICalculation GetCalculation(Guid id);
    IQueryable<ICalculationEdge> GetTemplateEdges(char itemType, Guid templateGuid);

    bool IsPriceIndexInUse { get; }
    Guid MyCalculationTemplateID { get; set; }

    bool UseNS3420Description { get; }
    bool CopyQualeriaNameToInternalComment { get; }

    bool CalculationShowAllBuildingParts { get; }

    ICalculation BulkCopyCalculation(ICalculationEngine calcEngine, ICalculation orgSource, ICalculationProject targetProject, bool copyDocumentation = true, bool copyTags = true, bool ignoreDocumentError = false);

    void SubmitChanges();

    CalculationRepository GetCalculationRepository(ICalculationEngine calcEngine);
    ICalculationProject GetProjectContainingTemplates();

    ICalculation CreateCalculationTemplate(Guid calculationToBeFoundID);

    IEnumerable<IBuildingType> GetBuildingTypes();

    void QuickLoadItemsAndEdges(ICalculation template, bool loadTags, bool loadDocs, bool loadArticles);

    IResourceSearcher GetResourceSearcher();

    void DeleteCalculationProject(ICalculationProject project);

    void ValidateTemplateEdges(ICalculation template);

    XElement GetTimeTariffTableDefaults();

    void AddCurrentUserToActiveUserForCalculation(ICalculation calculation);

    bool DeleteConvertedIfcFiles(ICalculation calculation);
    ZENVORIAVersion GetApplicationVersion();
    void DeleteCalculation(ICalculation calculation);
    bool CustomIdentifierExistForGenericElements(string newCustomIdentifier, Guid guidToExclude);
    bool CustomIdentifierExistForGenericElementAdditons(string customIdentifier, int originType);
    bool CustomIdentifierExist(string newCustomIdentifier, Guid calculationItemGuidToExclude, ICalculation calculationToSearchIn = null);
    bool CustomIdentifierIsInUse(string customIdentifier, ObjectSourceType sourceType, Guid guidToExclude);

    bool CalculationHasOverdueTasks(ICalculation calculation);
    void SendEvent<TEvent>(TEvent message);
    void SetSupplierArticles(ISupplier sup, IEnumerable<IArticle> articles);
    IResource CreateResource(string resourceName, string resourceUnitName, double rate, ResourceKind kind);
    IEnumerable<ICalculationEdge> InsertCalculation(ICalculationEngine engine, ICalculation source, FastCalculation target, bool calculateAndCreateMenu = true);
    IElement GetElement(ICalculation calculation, Guid originID, string level1Number, string level2Number, bool ignoreLevel1IfEmpty = false, string ifcReference = null);
    IResource GetResourceForArticle(IArticle article, ICalculationEdge targetEdge);
    IResource CreateResourceForArticle(IArticle article);
    IResource GetResourceForTariffEntry(ITariffEntry entry, ICalculationEdge targetEdge);
    IResource CreateResourceForTariffEntry(ITariffEntry entry, double salary);
    void DeleteResource(IPost post, IResource resource, bool submitChanges = true);
    void RemoveCalculationItemChild(ICalculationItem parent, ICalculationItem resource);
    IResource CopyResource(IResource oldResource);
    void CopySelectedTags(ICalculationEdge edge, ICalculationEdge newEdge);
    IPost GetPost(ICalculation calculation, Guid originID);
    bool IsConnectedToProgressItem(ICalculationEdge edge);
    IEnumerable<IEdgesAndItem> GetEdgesAndItems(Guid calculationId, char? itemType = default);
    IEnumerable<IDocument> GetDocuments(Guid calculationId);
    IEnumerable<IDocumentVersion> GetDocumentVersions(Guid[] documentIds);
    IEnumerable<IDocumentTag> GetDocumentTags(Guid[] documentIds);
    IEnumerable<DocumentWithLink> GetDocumentsWithLinks(Guid calculationId);
    IEnumerable<DocumentWithNobbLink> GetDocumentsWithNobbLinks(Guid calculationId);
    IEnumerable<TagAndObjectId> GetCalculationTags(Guid calculationId);
    IEnumerable<TagAndObjectId> GetEdgeTags(Guid calculationId);
    IEnumerable<TagAndObjectId> GetTargetTags(Guid calculationId);
    IEdgesAndItem CreateEdgesAndItem(Guid sourceID, string sourceName);
    ICalculationItem GetCalculationItem(Guid id);
    ICalculationEdge AddEdgeToCalculation(ICalculation calculation, ICalculationItem parent, ICalculationItem child, double quantity);
    ICalculationEdge AddEdgeToCalculation(ICalculation calculation, ICalculationItem parent, ICalculationItem child, double quantity, Guid? menuItemId);
    IElement CreateElement(string name, string number, double quantity);
    IPost CreatePost(string name, string number);
    ICalculationItem CreateGroup(string name, string unit);
    ICalculationItem CloneItem(ICalculationItem source);
    ICalculationEdge CloneEdge(ICalculationEdge source, ICalculationItem newParent, ICalculationItem newChild);
    void RemoveEdge(ICalculation calculation, ICalculationEdge edge);
    string GetSalaryName(ResourceKind kind);
    IContact GetContact(Guid contactId);
    IDictionary<string, string> GetChapters();
    void AddBuildingType(IBuildingType buildingType);
    void DeleteBuildingType(IBuildingType buildingType);
    void RefreshProjectCalculations(ICalculationProject project);
    ICalculation LoadCalculation(Guid calculationId, bool loadTags = true, bool loadDocuments = true, bool loadArticles = true);
    bool ValidateAndRepairRoot(ICalculation calculation);

    // === Async methods for REST API ===

    /// <summary>
    /// Async version of SubmitChanges for REST API.
    /// </summary>
    Task SubmitChangesAsync(CancellationToken ct = default) { SubmitChanges(); return Task.CompletedTask; }

    /// <summary>
    /// Async version of SubmitChanges with project context for REST API write operations.
    /// </summary>
    Task SubmitChangesAsync(ICalculationProject project, ICalculation calculation,
        bool skipSerializeMenu = false, CancellationToken ct = default)
    { SubmitChanges(project, calculation, skipSerializeMenu); return Task.CompletedTask; }

    /// <summary>
    /// Async version of GetCalculation for REST API.
    /// </summary>
    Task<ICalculation> GetCalculationAsync(Guid id, CancellationToken ct = default) => Task.FromResult(GetCalculation(id));

    /// <summary>
    /// Async version of GetCalculations for REST API.
    /// </summary>
    Task<IEnumerable<ICalculation>> GetCalculationsAsync(CancellationToken ct = default) => Task.FromResult(GetCalculations());

    /// <summary>
    /// Async version of NewCalculation for REST API.
    /// </summary>
    Task NewCalculationAsync(ICalculationProject project, ICalculation calculation, bool forceDefaultMandatoryVariables,
        bool runInsertOnSubmit = true, bool setLastCalculationId = true, CancellationToken ct = default)
    { NewCalculation(project, calculation, forceDefaultMandatoryVariables, runInsertOnSubmit, setLastCalculationId); return Task.CompletedTask; }

    /// <summary>
    /// Async version of DeleteCalculation for REST API.
    /// </summary>
    Task DeleteCalculationAsync(ICalculation calculation, CancellationToken ct = default)
    { DeleteCalculation(calculation); return Task.CompletedTask; }

    /// <summary>
    /// Async version of GetProjectCalculations for REST API.
    /// </summary>
    Task<IEnumerable<ICalculation>> GetProjectCalculationsAsync(ICalculationProject project, CancellationToken ct = default)
        => Task.FromResult(GetProjectCalculations(project));

    /// <summary>
    /// Async version of AddEdgeToCalculation for REST API.
    /// </summary>
    Task<ICalculationEdge> AddEdgeToCalculationAsync(ICalculation calculation, ICalculationItem parent, ICalculationItem child,
        double quantity, CancellationToken ct = default)
        => Task.FromResult(AddEdgeToCalculation(calculation, parent, child, quantity));

    /// <summary>
    /// Async version of AddEdgeToCalculation with menuItemId for REST API.
    /// </summary>
    Task<ICalculationEdge> AddEdgeToCalculationAsync(ICalculation calculation, ICalculationItem parent, ICalculationItem child,
        double quantity, Guid? menuItemId, CancellationToken ct = default)
        => Task.FromResult(AddEdgeToCalculation(calculation, parent, child, quantity, menuItemId));

    /// <summary>
    /// Async version of RemoveEdge for REST API.
    /// </summary>
    Task RemoveEdgeAsync(ICalculation calculation, ICalculationEdge edge, CancellationToken ct = default)
    { RemoveEdge(calculation, edge); return Task.CompletedTask; }

    /// <summary>
    /// Async version of CreateElement for REST API.
    /// </summary>
    Task<IElement> CreateElementAsync(string name, string number, double quantity, CancellationToken ct = default)
        => Task.FromResult(CreateElement(name, number, quantity));

    /// <summary>
    /// Async version of CreatePost for REST API.
    /// </summary>
    Task<IPost> CreatePostAsync(string name, string number, CancellationToken ct = default)
        => Task.FromResult(CreatePost(name, number));

    /// <summary>
    /// Async version of CreateGroup for REST API.
    /// </summary>
    Task<ICalculationItem> CreateGroupAsync(string name, string unit, CancellationToken ct = default)
        => Task.FromResult(CreateGroup(name, unit));

    /// <summary>
    /// Async version of CreateResource for REST API.
    /// </summary>
    Task<IResource> CreateResourceAsync(string resourceName, string resourceUnitName, double rate, ResourceKind kind, CancellationToken ct = default)
        => Task.FromResult(CreateResource(resourceName, resourceUnitName, rate, kind));

    /// <summary>
    /// Async version of CloneItem for REST API.
    /// </summary>
    Task<ICalculationItem> CloneItemAsync(ICalculationItem source, CancellationToken ct = default)
        => Task.FromResult(CloneItem(source));

    /// <summary>
    /// Async version of CloneEdge for REST API.
    /// </summary>
    Task<ICalculationEdge> CloneEdgeAsync(ICalculationEdge source, ICalculationItem newParent, ICalculationItem newChild, CancellationToken ct = default)
        => Task.FromResult(CloneEdge(source, newParent, newChild));

    /// <summary>
    /// Async version of GetProjectByID for REST API.
    /// </summary>
    Task<ICalculationProject> GetProjectByIDAsync(Guid ID, CancellationToken ct = default) => Task.FromResult(GetProjectByID(ID));

    /// <summary>
    /// Async version of GetCalculationsByProjectID for REST API.
    /// </summary>
    Task<IEnumerable<ICalculation>> GetCalculationsByProjectIDAsync(Guid ID, CancellationToken ct = default) => Task.FromResult(GetCalculationsByProjectID(ID));

    /// <summary>
    /// Async version of GetAccess for REST API.
    /// </summary>
    Task<ICRUD> GetAccessAsync(Guid targetId, bool isFrameworkAuthorization = false, CancellationToken ct = default) => Task.FromResult(GetAccess(targetId, isFrameworkAuthorization));

    /// <summary>
    /// Async version of GetBuildingTypes for REST API.
    /// </summary>
    Task<IEnumerable<IBuildingType>> GetBuildingTypesAsync(CancellationToken ct = default) => Task.FromResult(GetBuildingTypes());

    /// <summary>
    /// Async version of GetDocuments for REST API.
    /// </summary>
    Task<IEnumerable<IDocument>> GetDocumentsAsync(Guid calculationId, CancellationToken ct = default) => Task.FromResult(GetDocuments(calculationId));

    /// <summary>
    /// Async version of GetCalculationTags for REST API.
    /// </summary>
    Task<IEnumerable<TagAndObjectId>> GetCalculationTagsAsync(Guid calculationId, CancellationToken ct = default) => Task.FromResult(GetCalculationTags(calculationId));

    /// <summary>
    /// Async version of GetEdgeTags for REST API.
    /// </summary>
    Task<IEnumerable<TagAndObjectId>> GetEdgeTagsAsync(Guid calculationId, CancellationToken ct = default) => Task.FromResult(GetEdgeTags(calculationId));

    /// <summary>
    /// Async version of GetTargetTags for REST API.
    /// </summary>
    Task<IEnumerable<TagAndObjectId>> GetTargetTagsAsync(Guid calculationId, CancellationToken ct = default) => Task.FromResult(GetTargetTags(calculationId));

    /// <summary>
    /// Async version of QuickLoadItemsAndEdges for REST API.
    /// </summary>
    Task QuickLoadItemsAndEdgesAsync(ICalculation template, bool loadTags, bool loadDocs, bool loadArticles, CancellationToken ct = default)
    { QuickLoadItemsAndEdges(template, loadTags, loadDocs, loadArticles); return Task.CompletedTask; }

    /// <summary>
    /// Async version of LoadCalculation for REST API.
    /// </summary>
    Task<ICalculation> LoadCalculationAsync(Guid calculationId, bool loadTags = true, bool loadDocuments = true, bool loadArticles = true, CancellationToken ct = default)
        => Task.FromResult(LoadCalculation(calculationId, loadTags, loadDocuments, loadArticles));

    /// <summary>
    /// Async version of IsConnectedToProgressItem for REST API.
    /// </summary>
    Task<bool> IsConnectedToProgressItemAsync(ICalculationEdge edge, CancellationToken ct = default) => Task.FromResult(IsConnectedToProgressItem(edge));

    /// <summary>
    /// Async version of GetElement for REST API.
    /// </summary>
    Task<IElement> GetElementAsync(ICalculation calculation, Guid originID, string level1Number, string level2Number, bool ignoreLevel1IfEmpty = false, string ifcReference = null, CancellationToken ct = default)
        => Task.FromResult(GetElement(calculation, originID, level1Number, level2Number, ignoreLevel1IfEmpty, ifcReference));

    /// <summary>
    /// Async version of GetPost for REST API.
    /// </summary>
    Task<IPost> GetPostAsync(ICalculation calculation, Guid originID, CancellationToken ct = default)
        => Task.FromResult(GetPost(calculation, originID));

    /// <summary>
    /// Async version of GetResourceForArticle for REST API.
    /// </summary>
    Task<IResource> GetResourceForArticleAsync(IArticle article, ICalculationEdge targetEdge, CancellationToken ct = default)
        => Task.FromResult(GetResourceForArticle(article, targetEdge));

    /// <summary>
    /// Async version of GetResourceForTariffEntry for REST API.
    /// </summary>
    Task<IResource> GetResourceForTariffEntryAsync(ITariffEntry entry, ICalculationEdge targetEdge, CancellationToken ct = default)
        => Task.FromResult(GetResourceForTariffEntry(entry, targetEdge));
  }
}
