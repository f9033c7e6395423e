/*
 * Adds, finds and deletes posts under calculation items, and creates, opens and deletes
 * calculation projects. A price-bank post goes through CreatePostFromQualeriaPriceBank, is
 * attached to its parent, numbered through NumberTool and given converted resources. The parent's
 * edges are then refreshed and the calculation is recalculated. Methods that change the tree
 * switch off the calculation's automatic recalculation first and switch it back on only if it had
 * been on. Deleting the active project clears the shared _project and _calculation fields and
 * raises notifications for the dependent properties. The async variants reuse the synchronous
 * logic and then save, and some first check CanUpdate.
 */
using Qualeria.Calculation.Common.Interfaces;
using Qualeria.PriceBank.Contracts;
using Qualeria.PriceBank;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Qualeria.Calculation.Common.PriceBank;
using Qualeria.Calculation.Common.Utils;
using QuickGraph;
using Qualeria.Utilities;
using Qualeria.Calculation.Common.Format;
using Qualeria.Calculation.Common.Extensions;

namespace Qualeria.Calculation.Common.Engine;

public abstract partial class CalculationEngine : ICalculationEngine
{
    #region CalculationItems
    public ICalculationEdge AddPostWithNoNumber(IElement element, IPost post, double quantity, bool submitChanges)
    {
        bool oldAutoCalculate = element.Calculation.AutoCalculate;
        // Auto-calculate is switched off whatever its state, so adding the post does not
        // recalculate mid-change. It is restored below only if it had been on, so a calculation
        // with auto-calculate off stays off.
        DisableAutoCalculate(element.Calculation, false, false);
        var edge = element.AddPost(post, quantity);
        if (oldAutoCalculate)
        {
            EnableAutoCalculate(element.Calculation, recalculteAll: true, saveChanges: true);
        }
        // This deep Calculate runs in every case, even when auto-calculate was off. It works from
        // the element up to the calculation root and saves only when submitChanges is true.
        Calculate(element, element.Calculation.Root, submitChanges);   // Unfortunately Calculation.AutoCalculate does not work with deep calculation, so we need to calculate here

        return edge;
    }

    /// <summary>
    /// Returns null and changes nothing when either postItem or parent is null. Otherwise it
    /// creates a new post, numbers it by parent kind, adds its price-bank resources, refreshes the
    /// parent's edges and restores auto-calculate. A final recalculation runs only when asked for.
    /// </summary>
    public ICalculationEdge AddPostFromQualeriaPricebank(IPriceBankItem postItem, ICalculationItem parent, double quantity, string level1Number, string level2Number, string level3Number, bool calculate)
    {
        if (postItem == null || parent == null)
        {
            return null;
        }

        IPost post = null;
        ICalculationEdge edge = null;
        var calculation = parent.Calculation;
        bool oldAutoCalculate = calculation.AutoCalculate;
        if (oldAutoCalculate)
        {
            DisableAutoCalculate(calculation, false, false);
        }
        // Both values are null when postItem is not a PostItem. In that case the chapter code
        // falls back to empty and no resources are added.
        Post _post = (postItem as PostItem)?.Post;
        var resources = (postItem as PostItem)?.Resources;

        bool isNewPost = true;
        if (post == null)
        {
            // The new post takes its template flag from the parent, so posts under a template item
            // are templates too.
            post = CreatePostFromQualeriaPriceBank(postItem, calculation.IsCalculationItemTemplates);
            post.IsTemplate = parent.IsTemplate;
            edge = parent.Add(post, quantity, true);
        }
        else // Move post
        {
            edge = parent.Add(post, quantity, true);
            isNewPost = false;
        }

        // If element,    give POST NUMBER, eg 01.02.05.BP.100 Betongvegg
        // If no element, give WORKPACK NUMBER, eg 01.02.05.BP.100

        var chapterCode = _post != null ? _post.ChapterCode : string.Empty;
        // An element parent gets a post number inside that element. Any other parent gets a number
        // from the level numbers and the parent's current children, and that list already includes
        // the new edge added above.
        if (parent.IsElement())
        {
            Qualeria.Calculation.Common.Utils.NumberTool.SetPostInElementNumber(calculation.Root, (ICalculationItemWithNumber)parent, post, chapterCode, true);
        }
        else
        {
            var newPostCode = Qualeria.Calculation.Common.Utils.NumberTool.SetPostNumber(calculation, chapterCode, level1Number, level2Number, level3Number, "0", post, parent.OutEdges.Select(e => e.Target), false, true);
        }

        if (isNewPost)
        {
            if (resources != null)
            {
                // The element's factor is passed on to each resource only when the parent is an
                // element. Under any other parent it is null.
                float? elementFactor = parent.IsElement() ? ((IElement)parent).GetFactor() : null;
                foreach (Qualeria.PriceBank.ResourceItem res in resources)
                {
                    var r = ConvertToCommonResourceItem(res);
                    AddResourceFromQualeriaPricebank(r, post, r.Amount, r.AmountTariff, null, elementFactor);
                }
            }
        }

        // Refreshes prices on the parent's edges without saving. The save happens when
        // auto-calculate is re-enabled, or is left to the caller.
        edge.Source.RefreshCalculationEdges(saveChanges: false, refreshPrice: true);

        if (oldAutoCalculate)
        {
            EnableAutoCalculate(calculation, recalculteAll: true, saveChanges: true);
        }
        // Recalculates only when auto-calculate had been on and the caller passed calculate. Both
        // operands are bool, so the non-short-circuit & gives the same result as &&.
        if (oldAutoCalculate & calculate)
        {
            Calculate(edge.Target as IElement, calculation.Root, false);
        }
        return edge;
    }
    /// <summary>
    /// Copies a price-bank resource into the engine's resource type. When Resource is null, the
    /// text fields become empty strings, the price becomes 0, the id becomes Guid.Empty, and
    /// NobbNumber and Dimension become null. UnitPrice, Amount and AmountTariff are copied as they
    /// are.
    /// </summary>
    private static Qualeria.Calculation.Common.PriceBank.ResourceItem ConvertToCommonResourceItem(Qualeria.PriceBank.ResourceItem pbResource)
    {
        return new Qualeria.Calculation.Common.PriceBank.ResourceItem
        {
            ResourceTypeCode = pbResource.Resource?.ResourceTypeCode ?? string.Empty,
            ResourcePrice = pbResource.Resource?.Price ?? 0,
            ResourceName = pbResource.Resource?.Name ?? string.Empty,
            ResourceUnitName = pbResource.Resource?.UnitName ?? string.Empty,
            ResourceId = pbResource.Resource?.Id ?? Guid.Empty,
            ResourceNobbNumber = pbResource.Resource?.NobbNumber,
            ResourceDimension = pbResource.Resource?.Dimension,
            UnitPrice = pbResource.UnitPrice,
            Amount = pbResource.Amount,
            AmountTariff = pbResource.AmountTariff,
        };
    }
    /// <summary>
    /// Returns the display name that CreatePostFromQualeriaPriceBank matches against building-type
    /// names. Other, All, RestoreSite and any unlisted code give an empty string, which matches no
    /// building type there.
    /// </summary>
    public string GetWorkTypeName(WorkTypeCode workTypeCode)
    {
        string name = string.Empty;

        switch (workTypeCode)
        {
            case WorkTypeCode.Other:
            case WorkTypeCode.All:
                break;
            case WorkTypeCode.Newbuilding:
                name = "Nybygg";
                break;
            case WorkTypeCode.Rehab:
                name = "Rehab";
                break;
            case WorkTypeCode.Demolition:
                name = "Riving";
                break;
            case WorkTypeCode.NewbuildingAndRebuilding:
                name = "Nybygg/OmBygg";
                break;
            case WorkTypeCode.RestoreSite:
                break;
            case WorkTypeCode.DemolitionAndRebuilding:
                name = "Riving/OmBygg";
                break;
            default:
                break;
        }
        return name;
    }

    public void SetNSText(IPost post)
    {
    }

    /// <summary>
    /// Returns null without changing anything when the element or its calculation is null, or when
    /// CanUpdate refuses the calculation's ID. submitChanges is false, so the inner synchronous
    /// Calculate does not save. When calculateAndSave is true, a second async calculation runs and
    /// then the save.
    /// </summary>
    public virtual async Task<ICalculationEdge> AddPostWithNoNumberAsync(IElement element, IPost post, double quantity, bool calculateAndSave, CancellationToken ct = default)
    {
        if (element?.Calculation == null || !CanUpdate(element.Calculation.ID))
        {
            return null;
        }

        var edge = AddPostWithNoNumber(element, post, quantity, submitChanges: false);
        if (calculateAndSave)
        {
            await CalculateAsync(element, element.Calculation.Root, false, ct);
            await SaveAsync(ct);
        }
        return edge;
    }

    /// <summary>
    /// Removes the post and saves at once through the synchronous Save.
    /// </summary>
    public void DeletePost(IElement element, IPost post)
    {
        element.Remove(post);
        Save();
    }

    /// <summary>
    /// Does nothing when the element has no calculation or CanUpdate refuses it. DeletePost already
    /// saves synchronously, and SaveAsync then runs after it.
    /// </summary>
    public virtual async Task DeletePostAsync(IElement element, IPost post, CancellationToken ct = default)
    {
        if (element?.Calculation == null || !CanUpdate(element.Calculation.ID))
        {
            return;
        }
        DeletePost(element, post);
        await SaveAsync(ct);
    }

    public IPost GetPost(ICalculation calculation, Guid originID)
    {
        return _dataContext.GetPost(calculation, originID);
    }
    public virtual async Task<IPost> GetPostAsync(ICalculation calc, Guid originID, CancellationToken ct = default)
    {
        return await _dataContext.GetPostAsync(calc, originID, ct);
    }
    /// <summary>
    /// Searches only posts directly under the calculation root whose CustomIdentifier matches
    /// case-insensitively, and returns the first match or null. The floor and IFC filters narrow
    /// that set. Their casts assume every matched target implements IHaveNumber and
    /// IHaveIfcConnection, and otherwise the cast throws.
    /// </summary>
    public IPost GetPostOnRootByCustomIdentifier(ICalculation calculation, string customIdentifier, string ifcReference, int? floor)
    {
        var edges = (from e in calculation.Root.OutEdges where e.Target != null && e.Target.IsPost() && string.Equals(e.Target.CustomIdentifier, customIdentifier, StringComparison.OrdinalIgnoreCase) select e);

        // The floor is compared at the first menu level set to Floor, checked in the order Level1,
        // Level2, Level3. The comparison is on strings: floor 3 matches a level number of "3" but
        // not "03". If no level is Floor, the floor argument is ignored.
        if (floor != null && floor.HasValue)
        {
            if (calculation.MenuRoot.Level1 == Calculation.Common.Menu.ZenvoriaMenuItemTypes.Floor)
            {
                edges = edges.Where(e => ((IHaveNumber)e.Target).Level1Number == floor.Value.ToString());
            }
            else if (calculation.MenuRoot.Level2 == Calculation.Common.Menu.ZenvoriaMenuItemTypes.Floor)
            {
                edges = edges.Where(e => ((IHaveNumber)e.Target).Level2Number == floor.Value.ToString());
            }
            else if (calculation.MenuRoot.Level3 == Calculation.Common.Menu.ZenvoriaMenuItemTypes.Floor)
            {
                edges = edges.Where(e => ((IHaveNumber)e.Target).Level3Number == floor.Value.ToString());
            }
        }

        if (!string.IsNullOrEmpty(ifcReference))
        {
            // Unlike the identifier, the IFC reference is compared with ==, which is exact and
            // case-sensitive.
            edges = edges.Where(e => ((IHaveIfcConnection)e.Target).IfcReference == ifcReference);
        }

        // The query is lazy, so Any and FirstOrDefault each run the filters over the root's edges
        // again.
        if (edges != null && edges.Any())
        {
            var edge = edges.FirstOrDefault();
            if (edge == null || edge.Target == null)
            {
                return null;
            }
            return edge.Target as IPost;
        }
        return null;
    }
    #endregion PostMethods (areadel change if changed here)

    #region ProjectMethods
    #region SyncVersion
    /// <summary>
    /// Saves and raises "Projects" only when a project was created and runSave is true. The save
    /// uses the project's first calculation, which is null if the project has none.
    /// </summary>
    public ICalculationProject NewProject(bool runSave = true)
    {
        ICalculationProject ret = _dataContext.CreateNewCalculationProject();
        if (ret != null & runSave) { Save(ret, ret.Calculations.FirstOrDefault(), false); SendPropertyChanged("Projects"); }
        return ret;
    }

    /// <summary>
    /// Sets the active project without loading anything. Notifications are raised only when the
    /// project actually changes. A null project returns false and leaves the active project as it
    /// was.
    /// </summary>
    public bool OpenProjectFast(ICalculationProject project, bool sendCalculationPropertyChanged = true)
    {
        if (project != null)
        {
            if (_project != project)
            {
                _project = project;
                SendPropertyChanged("ActiveProject");
                SendPropertyChanged("ActiveProjectName");
                SendPropertyChanged("ActiveProjectCalculations");
            }
            return true;
        }
        return false;
    }
    public bool DeleteActiveProject()
    {
        return DeleteProject(_project);
    }

    /// <summary>
    /// When the lookup gives null, the ICalculationProject overload returns false and nothing is
    /// deleted.
    /// </summary>
    public bool DeleteProject(Guid ID)
    {
        ICalculationProject project = _dataContext.GetProjectByID(ID);
        return DeleteProject(project);

    }
    /// <summary>
    /// Changes are submitted only when the delete status is neither Error nor NotFound, so a failed
    /// delete leaves pending changes unsubmitted.
    /// </summary>
    public ProjectDeleteStatus DeleteProject(IProject project)
    {
        var res = _dataContext.DeleteProject(project);
        if (res != ProjectDeleteStatus.Error && res != ProjectDeleteStatus.NotFound)
        {
            _dataContext.SubmitChanges();
        }
        return res;
    }

    /// <summary>
    /// Deletes and submits at once. If the deleted project was active, both the active project and
    /// the active calculation are cleared, and bindings on the five dependent properties are
    /// notified.
    /// </summary>
    public bool DeleteProject(ICalculationProject project)
    {
        if (project == null)
        {
            return false;
        }

        _dataContext.DeleteCalculationProject(project);
        _dataContext.SubmitChanges();

        if (project == _project)
        {
            _project = null;
            _calculation = null;
            SendPropertyChanged(NotifyObject.GetPropertyName(() => ActiveProjectName));
            SendPropertyChanged(NotifyObject.GetPropertyName(() => ActiveProject));
            SendPropertyChanged(NotifyObject.GetPropertyName(() => ActiveProjectCalculations));
            SendPropertyChanged(NotifyObject.GetPropertyName(() => ActiveCalculation));
            SendPropertyChanged(NotifyObject.GetPropertyName(() => SubContractors));
        }

        return true;
    }
    public IEnumerable<ICalculation> GetCalculationsByProjectID(Guid ID)
    {
        return _dataContext.GetCalculationsByProjectID(ID);
    }

    public ICalculationProject GetProjectByID(Guid ID)
    {
        return _dataContext.GetProjectByID(ID);
    }

    /// <summary>
    /// This can be used to get the Templates project
    /// </summary>
    public ICalculationProject GetProjectContainingTemplates()
    {
        return _dataContext.GetProjectContainingTemplates();
    }

    #endregion SyncVersion


    #region AsyncVersion
    #region ProjectMethods
    /// <summary>
    /// Same as NewProject, except the save is awaited and can be cancelled.
    /// </summary>
    public virtual async Task<ICalculationProject> NewProjectAsync(bool runSave, CancellationToken ct = default)
    {
        ICalculationProject project = _dataContext.CreateNewCalculationProject();
        if (project != null & runSave) { await SaveAsync(project, project.Calculations.FirstOrDefault(), false, ct); SendPropertyChanged("Projects"); }
        return project;
    }

    /// <summary>
    /// Mirrors the synchronous DeleteProject, but the submit is awaited before the active-project
    /// state is cleared.
    /// </summary>
    public virtual async Task<bool> DeleteProjectAsync(ICalculationProject project, CancellationToken ct = default)
    {
        if (project == null)
        {
            return false;
        }
        _dataContext.DeleteCalculationProject(project);
        await _dataContext.SubmitChangesAsync(ct);
        if (project == _project)
        {
            _project = null;
            _calculation = null;
            SendPropertyChanged(NotifyObject.GetPropertyName(() => ActiveProjectName));
            SendPropertyChanged(NotifyObject.GetPropertyName(() => ActiveProject));
            SendPropertyChanged(NotifyObject.GetPropertyName(() => ActiveProjectCalculations));
            SendPropertyChanged(NotifyObject.GetPropertyName(() => ActiveCalculation));
            SendPropertyChanged(NotifyObject.GetPropertyName(() => SubContractors));
        }
        return true;
    }

    /// <summary>
    /// Submits only for statuses other than Error and NotFound, as the synchronous overload does.
    /// </summary>
    public virtual async Task<ProjectDeleteStatus> DeleteProjectAsync(IProject project, CancellationToken ct = default)
    {
        var res = _dataContext.DeleteProject(project);
        if (res != ProjectDeleteStatus.Error && res != ProjectDeleteStatus.NotFound)
        {
            await _dataContext.SubmitChangesAsync(ct);
        }
        return res;
    }

    public virtual async Task<ICalculationProject> GetProjectByIDAsync(Guid id, CancellationToken ct = default)
    {
        return await _dataContext.GetProjectByIDAsync(id, ct);
    }

    /// <summary>
    /// Wraps the synchronous lookup in a completed task, so the token is never observed.
    /// </summary>
    public virtual Task<ICalculationProject> GetProjectContainingTemplatesAsync(CancellationToken ct = default)
    {
        return Task.FromResult(_dataContext.GetProjectContainingTemplates());
    }
    #endregion ProjectMethods
    #endregion AsyncVersion
    #endregion ProjectMethods

    #region Utility methods

    /// <summary>
    /// Maps a resource-type name by exact, case-sensitive comparison. "Lønn" and "SpesialLønn" both
    /// give Salary, and "Prosent" and "Prosenttillegg" both give Percentage. Any other value,
    /// including null, falls back to Material.
    /// </summary>
    public ResourceKind GetKind(string resourceType)
    {
        if (resourceType == "Material") return ResourceKind.Material;
        if (resourceType == "Dør") return ResourceKind.Door;
        if (resourceType == "Feste") return ResourceKind.FasteningMaterial;
        if (resourceType == "Isolasjon") return ResourceKind.Insulation;
        if (resourceType == "Listverk") return ResourceKind.List;
        if (resourceType == "Maskin") return ResourceKind.Machine;
        if (resourceType == "Diverse") return ResourceKind.Miscellaneous;
        if (resourceType == "Plater") return ResourceKind.Plate;
        if (resourceType == "Taktekking") return ResourceKind.Roofing;
        if (resourceType == "Lønn" || resourceType == "SpesialLønn") return ResourceKind.Salary;
        if (resourceType == "UE") return ResourceKind.SubContractor;
        if (resourceType == "Hjelpematerial") return ResourceKind.SupportingMaterial;
        if (resourceType == "Trelast") return ResourceKind.Timber;
        if (resourceType == "Vindu") return ResourceKind.Window;
        if (resourceType == "Prosent" || resourceType == "Prosenttillegg") return ResourceKind.Percentage;
        if (resourceType == "ProsenttilleggTid") return ResourceKind.PercentageTime;
        if (resourceType == "ProsenttilleggMaterial") return ResourceKind.PercentageMaterial;
        if (resourceType == "Avfall") return ResourceKind.Waste;
        return ResourceKind.Material;
    }

    /// <summary>
    /// Each resource is added with its own Amount and AmountTariff. When calculate is set, one
    /// recalculation from the post up to the root follows and saves.
    /// </summary>
    public void AddResourcesFromQualeriaPricebank(IEnumerable<Qualeria.Calculation.Common.PriceBank.ResourceItem> resources, IPost post, bool calculate = false)
    {
        foreach (Qualeria.Calculation.Common.PriceBank.ResourceItem res in resources)
        {
            AddResourceFromQualeriaPricebank(res, post, res.Amount, res.AmountTariff);
        }

        if (calculate)
        {
            Calculate(post, post.Calculation.Root, saveChanges: true);
        }
    }

    #region CreatePosts
    #region QualeriaPriceBank
    /// <summary>
    /// Builds a post from a price-bank item. When the item is not a PostItem, or carries no Post, a
    /// placeholder results: its name is the localized "no longer exists" text, its unit is "-", and
    /// its origin is Guid.Empty. The post's Id becomes the CustomIdentifier in "D" format, which is
    /// the value GetPostOnRootByCustomIdentifier later matches.
    /// </summary>
    public IPost CreatePostFromQualeriaPriceBank(IPriceBankItem priceBankItem, bool isCalculationItemTemplates)
    {
        Post _post = (priceBankItem as PostItem)?.Post;

        string name = _post != null ? _post.Name : LocalizationResourceFactory.Get("WorkPackageFromQualeriaPricebankNoLongerExists");
        // A price-bank post with a null unit name gets a single space as its unit rather than the
        // placeholder "-".
        string unit = _post != null ? _post.UnitName ?? " " : "-";
        Guid originID = _post != null ? _post.Id : Guid.Empty;
        string nS3240Code = _post != null ? _post.NS3420Code : string.Empty;

        string dimension = _post is not null ? _post.Dimension : string.Empty; ;
        string customIdentifier = _post is not null ? _post.Id.ToString("D") : string.Empty;

        var post = _dataContext.CreatePost(name, unit);
        // So CalculationItem is fully created and saved after this call
        post.OriginIDIsPriceBank = true;
        post.OriginID = originID;
        post.OriginType = OriginType.QualeriaPriceBank;
        post.CustomIdentifier = customIdentifier;
        post.Code = nS3240Code;
        // The code type is set to NS3420_2011 even for a placeholder with an empty code.
        post.CodeType = CodeType.NS3420_2011;
        post.Dimension = dimension;

        // set DataContext
        SetEntitySetSources(post);


        if (_post != null)
        {
            // Set New Post Attributes
            if (_post.WorkType != null)
            {
                // The building type is the first one whose name equals the work-type name. It
                // stays null when no name matches, including when the work type maps to an empty
                // string.
                string name2 = GetWorkTypeName((WorkTypeCode)_post.WorkType);
                post.BuildingType = this.GetBuildingTypes(true).FirstOrDefault(bt => bt.Name == name2);
            }

            if (_post.InOut != null)
            {
                post.InOutCode = (int)_post.InOut;
            }

            SetNSText(post);

            // Only calculations that hold item templates record the price-bank chapter code as the
            // template trade number.
            if (isCalculationItemTemplates)
            {
                // Temporary: Setting chapter only of new posts
                post.TradeNrForTemplates = _post.ChapterCode;
            }
        }

        return post;
    }
    #endregion QualeriaPriceBank
    #endregion CreatePosts

    #region Salary Constants
    /// <summary>
    /// "InvalidValue" marks that no default was given, and it is then replaced by the localized
    /// wages text. The number found by the other overload is thrown away.
    /// </summary>
    public bool GetSalaryName(IPost post, ref string name, string defaultName = "InvalidValue")
    {
        if (defaultName == "InvalidValue")
        {
            defaultName = LocalizationResourceFactory.Get("Common_Wages");
        }
        string number = string.Empty;
        return GetSalaryName(post, ref number, ref name, defaultName);
    }

    /// <summary>
    /// number starts as the post's TradeNr and name starts as the default. When the post has a
    /// chapter number part, number becomes that part's Code. name is replaced only if the chapter
    /// dictionary holds CodeInt as a string, for example CodeInt 5 looks up key "5" and not "05".
    /// Only that lookup makes the method return true.
    /// </summary>
    public bool GetSalaryName(IPost post, ref string number, ref string name, string defaultName = "InvalidValue")
    {
        if (defaultName == "InvalidValue")
        {
            defaultName = LocalizationResourceFactory.Get("Common_Wages");
        }
        bool foundSalary = false;
        number = post.TradeNr;
        name = defaultName;
        var chapterPart = post.GetPostNumberPart(NumberFormatType.Chapter);
        if (chapterPart != null)
        {
            number = chapterPart.Code;
            var chapters = _dataContext.GetChapters();
            if (chapterPart.CodeInt != null)
            {
                if (chapters.TryGetValue(chapterPart.CodeInt.Value.ToString(), out string dictionaryName))
                {
                    name = dictionaryName;
                    foundSalary = true;
                }
            }
        }
        return foundSalary;
    }
    #endregion Salary Constants
    #endregion Utility methods
}
