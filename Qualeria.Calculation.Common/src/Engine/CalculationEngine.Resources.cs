/*
 * Adds, replaces and deletes resources on posts, adds subcontractor resources under the
 * calculation root, and exposes the shared and personal calculation templates. Most edit methods
 * follow the same sequence: note the calculation's AutoCalculate flag, switch it off while edges
 * change, then restore it and often run one Calculator.Calculate pass. After that they either
 * submit through _dataContext or save, and send EdgeChanged or property-changed notifications.
 * Each async variant first checks CanUpdate, calls its synchronous twin with submitChanges false,
 * and persists only through SaveAsync. Template ids live in _dataContext, and the shared template
 * is cached in _sharedCalculationTemplate.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Qualeria.Calculation.Common.Calculation;
using Qualeria.Calculation.Common.Export;
using Qualeria.Calculation.Common.Extensions;
using Qualeria.Calculation.Common.Fast;
using Qualeria.Calculation.Common.Fast.DTOs;
using Qualeria.Calculation.Common.Interfaces;
using Qualeria.Calculation.Common.TariffMappings;
using Qualeria.Calculation.Common.Utils;
using QualeriaEcommerce = Qualeria.Ecommerce;
using QualeriaPriceBank = Qualeria.PriceBank;
using System.Collections.Generic;
using Qualeria.Calculation.Common.PriceBank;
using Qualeria.Calculation.Common.Entities;
using Qualeria.PriceBank;
using System.Threading.Tasks;
using System.Threading;

namespace Qualeria.Calculation.Common.Engine;

public abstract partial class CalculationEngine : ICalculationEngine, INotifyPropertyChanging, INotifyPropertyChanged
{
    #region Add Resource from priceBank
    #region QualeriaPriceBank Pricebank
    /// <summary>
    /// Maps a price-bank item onto a resource of the post's calculation. It reuses a matching
    /// resource or creates one, then links it to the post with an amount or tariff quantity.
    /// Nothing is submitted here; the GUI is told through an EdgeChanged event.
    /// </summary>
    public ICalculationEdge AddResourceFromQualeriaPricebank(ResourceItem resource, IPost post, double amount, double? amountTariff = null, string ifcReference = null, float? factor = null, double? precutLength = null, bool calculate = false)
    {
        ICalculation calculation = post.Calculation;

        bool autoCalculate = calculation.AutoCalculate;
        // AutoCalculate stays off while the resource is looked up, created and linked, and is
        // switched back on only after the edge exists.
        if (autoCalculate)
        {
            DisableAutoCalculate(calculation, false, false);
        }

        string salaryName = string.Empty;
        string chapterNumber = string.Empty;

        double salaryRate = 0;
        ResourceKind kind = GetKind(resource.ResourceTypeCode);
        bool overrideAdvancedProfitRate = false;
        // Only two salary codes set a rate and name. "Lønn" takes the post's salary rate and gets
        // the name and chapter from GetSalaryName through ref. "SpesialLønn" takes the price-bank
        // price and name and marks the resource to override the advanced profit rate. Any other
        // salary code keeps rate 0 and an empty name.
        if (kind == ResourceKind.Salary && resource.ResourceTypeCode == "Lønn")
        {
            salaryRate = post.GetSalaryRate();
            GetSalaryName(post, ref chapterNumber, ref salaryName);
        }
        else if (kind == ResourceKind.Salary && resource.ResourceTypeCode == "SpesialLønn")
        {
            salaryRate = Convert.ToDouble(resource.ResourcePrice);
            salaryName = resource.ResourceName;
            overrideAdvancedProfitRate = true;
        }

        IResource existingResource = null;
        var searcher = _dataContext.GetResourceSearcher();

        // Salary resources are matched by kind and name only, so adding the same salary name twice
        // reuses one resource. Other resources are searched by price-bank id, IFC reference and
        // precut length, then by NOBB article number.
        if (kind == ResourceKind.Salary)
        {
            existingResource = calculation.Resources.FirstOrDefault(r => r.Kind == ResourceKind.Salary && r.Name == salaryName);
        }
        else
        {
            existingResource = searcher.GetResource(calculation, resource.ResourceId, ifcReference, precutLength);
            if (existingResource == null && resource.ResourceNobbNumber != null && !string.IsNullOrEmpty(resource.ResourceNobbNumber))
            {
                existingResource = searcher.GetResourceByArticleNumber(calculation, resource.ResourceNobbNumber, ifcReference, precutLength);
            }

            // A hit whose name differs after trimming and lower-casing is dropped, so a new
            // resource gets created; for example " Gips 13MM" still matches "gips 13mm".
            if (existingResource != null && resource.ResourceName.Trim().ToLower() != existingResource.Name.Trim().ToLower())
            {
                existingResource = null;
            }
        }

        if (existingResource == null)
        {
            double resourceRate;
            // Percentage kinds start at rate 0 and PercentageTime takes the post's salary rate. A
            // salary resource takes salaryRate only when it is non-zero; otherwise it falls to the
            // default, which uses UnitPrice when set, else ResourcePrice.
            switch (kind)
            {
                case ResourceKind.Percentage:
                case ResourceKind.PercentageMaterial:
                    resourceRate = 0.0;
                    break;

                case ResourceKind.PercentageTime:
                    resourceRate = post.GetSalaryRate();
                    break;

                case ResourceKind.Salary when salaryRate != 0.0:
                    resourceRate = salaryRate;
                    break;

                default:
                    resourceRate = Convert.ToDouble(resource.UnitPrice.HasValue ? resource.UnitPrice.Value : resource.ResourcePrice);
                    break;
            }

            // Only newly created resources get their price-bank origin, NOBB article number and
            // dimension, and for salary the salary name replaces the price-bank name.
            existingResource = _dataContext.CreateResource(resource.ResourceName, resource.ResourceUnitName, resourceRate, kind);
            existingResource.OriginID = resource.ResourceId;
            existingResource.OriginIDIsPriceBank = true;
            existingResource.ArticleNumber = resource.ResourceNobbNumber;
            existingResource.ArticleNumberType = ArticleNumberType.Nobb;
            existingResource.Dimension = resource.ResourceDimension;
            existingResource.OverrideAdvancedProfitRate = overrideAdvancedProfitRate;

            if (kind == ResourceKind.Salary)
            {
                existingResource.Name = salaryName;
            }

            SetEntitySetSources(existingResource);
        }

        // For salary, the tariff amount replaces the plain amount when the calculation uses time
        // tariffs, the tariff may be used, and amountTariff is above 0. The tariff may be used
        // when the chapter allows it, or, if chapterNumber is null, when the post is a carpenter
        // post. Example: amount 2 and amountTariff 3.5 give Quantity 3.5.
        double quantity = amount;
        if (kind == ResourceKind.Salary)
        {
            bool allowFactorChange = chapterNumber != null ? CanTariffBeUsedForChapterNumber(chapterNumber) : post.IsCarpenter;
            if ((kind == ResourceKind.Salary && calculation.UseTimeTariff) && allowFactorChange && amountTariff != null && amountTariff > 0.0)
            {
                quantity = amountTariff.GetValueOrDefault();
            }
        }

        var edge = post.Add(existingResource, quantity);
        if (existingResource.IsSalary)
        {
            // Required to save the ArbeidTidfaktor (Facor) for salary / timekostnader
            edge.Factor = factor;
        }

        // Both inputs are kept on the edge whichever one became Quantity; in the example above
        // QuantityZenvoria is 2 and QuantityTariff is 3.5.
        edge.QuantityZenvoria = amount;
        edge.QuantityTariff = amountTariff;

        if (autoCalculate)
        {
            EnableAutoCalculate(calculation, true, true);
        }

        // The caller's calculate flag travels in the event as its AutoCalculate value.
        _dataContext.SendEvent(new EdgeChanged()
        {
            CalculationId = edge.CalculationId,
            Edge = edge,
            Source = ChangeOrigin.Database,
            Target = ChangeDirection.ToGui,
            AutoCalculate = calculate
        });
        return edge;
    }
    #endregion
    #region Common articles
    /// <summary>
    /// Reuses the resource found for the article unless its name differs after trimming and
    /// lower-casing, else creates one. Articles with a salary unit are forced to Salary kind,
    /// reused resources included. The resource is added with quantity 1 to whichever end of
    /// targetEdge is a post, checking Source first, so it returns null when neither end is a post.
    /// </summary>
    public ICalculationEdge AddResourceFromArticle(IArticle article, ICalculationEdge targetEdge)
    {
        ICalculationEdge createdEdge = null;

        IResource resource = _dataContext.GetResourceForArticle(article, targetEdge);
        if (resource != null && resource.Name.ToLower().Trim() != article.Name.ToLower().Trim())
        {
            resource = null;
        }

        if (resource == null)
        {
            resource = _dataContext.CreateResourceForArticle(article);
        }

        if (article.IsUnitSalary)
        {
            resource.Kind = ResourceKind.Salary;
        }

        if (targetEdge.Source is IPost)
        {
            var post = targetEdge.Source as IPost;
            createdEdge = AddResource(post, resource, 1.0);
        }
        else if (targetEdge.Target is IPost)
        {
            var post = targetEdge.Target as IPost;
            createdEdge = AddResource(post, resource, 1.0);
        }

        return createdEdge;
    }

    /// <summary>
    /// Reuses the resource found for the tariff entry without comparing names; a new one is created
    /// with the active calculation's salary.
    /// </summary>
    public ICalculationEdge AddResourceFromTariff(ITariffEntry entry, ICalculationEdge targetEdge)
    {
        ICalculationEdge createdEdge = null;

        IResource resource = _dataContext.GetResourceForTariffEntry(entry, targetEdge);
        if (resource == null)
        {
            resource = _dataContext.CreateResourceForTariffEntry(entry, ActiveCalculation.Salary);
        }

        // SingleDwellingHouse is specificly for "Bolig/Enebolig"
        double quantity = 0.0d;
        // With time tariffs off the edge quantity stays 0. QuantityTariff still gets the entry's
        // value, so SingleDwellingHouse 1.2 gives Quantity 0 and QuantityTariff 1.2.
        if (ActiveCalculation.UseTimeTariff)
        {
            quantity = entry.SingleDwellingHouse.GetValueOrDefault();
        }

        if (targetEdge.Source is IPost)
        {
            var post = targetEdge.Source as IPost;
            createdEdge = AddResource(post, resource, quantity);
        }
        else if (targetEdge.Target is IPost)
        {
            var post = targetEdge.Target as IPost;
            createdEdge = AddResource(post, resource, quantity);
        }

        if (createdEdge != null)
        {
            createdEdge.QuantityZenvoria = 0;
            createdEdge.QuantityTariff = entry.SingleDwellingHouse.GetValueOrDefault();
        }

        return createdEdge;
    }
    #endregion
    #endregion

    #region AddResource
    /// <summary>
    /// Returns null without changing anything when the post has no calculation or the calculation
    /// may not be updated.
    /// </summary>
    public virtual async Task<ICalculationEdge> AddResourceAsync(IPost post, IResource resource, double quantity, bool submitChanges, CancellationToken ct = default)
    {
        if (post?.Calculation == null || !CanUpdate(post.Calculation.ID))
            return null;

        var edge = AddResource(post, resource, quantity, false);

        if (submitChanges)
            await SaveAsync(ct);

        return edge;
    }
    /// <summary>
    /// With AutoCalculate on, the flag is cleared around post.AddResource and one calculation pass
    /// runs from the post afterwards. With it off, nothing is recalculated. By default the data
    /// context is submitted.
    /// </summary>
    public ICalculationEdge AddResource(IPost post, IResource resource, double quantity, bool submitChanges = true)
    {
        bool autoCalculate = post.Calculation != null ? post.Calculation.AutoCalculate : false;
        if (autoCalculate && post.Calculation != null)
    		post.Calculation.AutoCalculate = false;

        var edge = post.AddResource(resource, quantity);

        if (autoCalculate && post.Calculation != null) {
            post.Calculation.AutoCalculate = true;
            Calculator.Calculate(post, post.Calculation.Root, post.Calculation, false);
        }

        if (submitChanges)
            _dataContext.SubmitChanges();

        return edge;
    }

    #endregion

    #region Delete

    public void DeleteResource(IPost post, IResource resource, bool submitChanges = true)
    {
        _dataContext.DeleteResource(post, resource, submitChanges);
    }


    /// <summary>
    /// Detaches the resource from every item that links to it. Posts go through
    /// DeleteResource(post, resource), and any other parent has the child link removed.
    /// AutoCalculate is restored to its earlier value without running a calculation.
    /// </summary>
    public void DeleteResource(IResource resource, bool submitChanges = true)
    {
        var calculation = resource.Calculation;
        bool autoCalculate = calculation.AutoCalculate;
        calculation.AutoCalculate = false;

        var parents = new List<ICalculationItem>();
        // Parents are collected first, walking InEdges backwards, because the deletes below change
        // that collection. Null sources are skipped, and a parent linked twice is kept once.
        for (int i = resource.InEdges.Count() - 1; i >= 0; i--)
        {
            if (resource.InEdges == null)
            {
                break;
            }

            ICalculationItem parent = resource.InEdges.ElementAt(i).Source;
            if (parent != null && !parents.Contains(parent))
            {
                parents.Add(parent);
            }
        }

        for (int i = parents.Count - 1; i >= 0; i--)
        {
            ICalculationItem post = parents.ElementAt(i);
            if (post != null)
            {
                if (post is IPost)
                {
                    this.DeleteResource(post as IPost, resource, submitChanges);
                }
                else
                {
                    _dataContext.RemoveCalculationItemChild(post, resource);
                }
            }
        }

        calculation.AutoCalculate = autoCalculate;

        if (submitChanges)
        {
            _dataContext.SubmitChanges();
        }
    }

    /// <summary>
    /// Returns without changing anything when the post has no calculation or it may not be updated.
    /// </summary>
    public virtual async Task DeleteResourceAsync(IPost post, IResource resource, bool submitChanges, CancellationToken ct = default)
    {
        if (post?.Calculation == null || !CanUpdate(post.Calculation.ID))
            return;

        DeleteResource(post, resource, false);

        if (submitChanges)
            await SaveAsync(ct);
    }

    /// <summary>
    /// Same guard as above, based on the resource's own calculation.
    /// </summary>
    public virtual async Task DeleteResourceAsync(IResource resource, bool submitChanges, CancellationToken ct = default)
    {
        if (resource?.Calculation == null || !CanUpdate(resource.Calculation.ID))
            return;

        DeleteResource(resource, false);

        if (submitChanges)
            await SaveAsync(ct);
    }
    #endregion

    #region ReplaceMaterialResources
    /// <summary>
    /// Copies the resource with the new rate and moves every given edge onto the copy, refreshing
    /// each parent's edges. The list is snapshotted first because ReplaceResource deletes the old
    /// edges. AutoCalculate is switched on ActiveCalculation, not on the resource's calculation.
    /// </summary>
    public IResource CloneResourceWithNewRate(double newValue, double oldValue, IResource oldResource, IEnumerable<ICalculationEdge> targetEdges)
    {
        IResource newResource = _dataContext.CopyResource(oldResource);
        newResource.Rate = newValue;
        bool autoCalculate = ActiveCalculation.AutoCalculate;
        ActiveCalculation.AutoCalculate = false;

        foreach (var targetEdge in targetEdges.ToList())
        {
            ICalculationItem parent = targetEdge.Source;

            ReplaceResource(oldValue, oldResource, parent, newResource, targetEdge);
            parent.RefreshCalculationEdges(false, true);
        }

        newResource.ResetInAndOutEdges();
        ActiveCalculation.AutoCalculate = autoCalculate;
        return newResource;
    }

    /// <summary>
    /// Single-edge form: it does not switch AutoCalculate or refresh the parent's edges.
    /// </summary>
    public IResource CloneResourceWithNewRate(double newValue, double oldValue, IResource oldResource, ICalculationEdge existingEdge, ICalculationItem existingParent)
    {
        IResource newResource = _dataContext.CopyResource(oldResource);
        newResource.Rate = newValue;

        ReplaceResource(oldValue, oldResource, existingParent, newResource, existingEdge);

        return newResource;
    }

    #region ReplaceResource
    /// <summary>
    /// Adds newResource under the same parent with the old edge's quantity, amendment, delta,
    /// Zenvoria and tariff quantities, factor, tariff data and tags. The old edge is then zeroed or
    /// deleted. When kept, only Quantity, QuantityAmendment and QuantityZenvoria become 0; delta
    /// and tariff stay. Example: Quantity 10 and amendment 2 give a new edge of 10/2 and an old
    /// edge of 0/0.
    /// </summary>
    public ICalculationEdge ReplaceResource(double oldValue, IResource oldResource, ICalculationItem existingParent, IResource newResource, ICalculationEdge edge, bool keepOldAndSetQuantityToZero = false)
    {
        ICalculationEdge createdEdge = existingParent.Add(newResource, edge.Quantity);
        createdEdge.QuantityAmendment = edge.QuantityAmendment;
        createdEdge.QuantityDelta = edge.QuantityDelta;
        createdEdge.QuantityZenvoria = edge.QuantityZenvoria;
        createdEdge.QuantityTariff = edge.QuantityTariff;
        createdEdge.Factor = edge.Factor;
        createdEdge.TariffData = edge.TariffData;

        _dataContext.CopySelectedTags(edge, createdEdge);

        if (keepOldAndSetQuantityToZero)
        {
            // Set the quantities to 0
            edge.Quantity = 0;
            edge.QuantityAmendment = 0;
            edge.QuantityZenvoria = 0;
        }
        else
        {
            // Delete old
            this.Delete(edge, true, false, true);
        }

        // The old resource is left with oldValue as its rate, while the copy carries the new rate.
        oldResource.Rate = oldValue;

        // Autocalc to find and set parentQuantity
        Calculator.Calculate(newResource, newResource.Calculation.Root, newResource.Calculation, false);

        oldResource.ResetInAndOutEdges();
        return createdEdge;
    }
    #endregion
    #endregion

    #region SubContractors
    /// <summary>
    /// Null when the engine has no current calculation.
    /// </summary>
    public IEnumerable<ICalculationEdge> SubContractors
    {
        get
        {
            if (_calculation != null)
            {
                return _calculation.SubContractors();
            }

            return null;
        }
    }
    #region AddSubcontractorAsync/AddSubcontractor
    /// <summary>
    /// Creates an InternalSubContractor resource and links it under the root of the engine's
    /// current calculation (_calculation), while the event carries the passed calculation's Id. It
    /// saves synchronously before the event and the SubContractors notification.
    /// </summary>
    public ICalculationEdge AddSubcontractor(CalculationRepository repository, FastCalculation calculation, string name, string description, double rate, double quantity, double? quantityAmendment, string unit, double? profit)
    {
        var resource = _dataContext.CreateResource(name, unit, rate, ResourceKind.InternalSubContractor);
        resource.Description = description;
        resource.Profit = profit;
        var edge = _calculation.Root.Add(resource, quantity);
        edge.QuantityAmendment = quantityAmendment;

        Save();
        _dataContext.SendEvent(new EdgeChanged()
        {
            AutoCalculate = false,
            CalculationId = calculation.Id,
            Edge = edge,
            Source = ChangeOrigin.Database,
            Target = ChangeDirection.ToGui
        });

        SendPropertyChanged("SubContractors");

        return edge;
    }
    /// <summary>
    /// Returns null when the active calculation may not be updated. Otherwise it does the same as
    /// AddSubcontractor but awaits SaveAsync and reports _calculation.ID in the event.
    /// </summary>
    public virtual async Task<ICalculationEdge> AddSubcontractorAsync(string name, string description, double rate, double quantity, double? quantityAmendment, string unit, double? profit, CancellationToken ct = default)
    {
        if (!CanUpdateActiveCalculation())
            return null;

        var resource = _dataContext.CreateResource(name, unit, rate, ResourceKind.InternalSubContractor);
        resource.Description = description;
        resource.Profit = profit;
        var edge = _calculation.Root.Add(resource, quantity);
        edge.QuantityAmendment = quantityAmendment;

        await SaveAsync(ct);

        _dataContext.SendEvent(new EdgeChanged()
        {
            AutoCalculate = false,
            CalculationId = _calculation.ID,
            Edge = edge,
            Source = ChangeOrigin.Database,
            Target = ChangeDirection.ToGui
        });

        SendPropertyChanged("SubContractors");

        return edge;
    }
    #endregion
    /// <summary>
    /// Copies the source target's name, unit, rate, description and profit into a new
    /// InternalSubContractor resource under the given calculation's root, along with the edge's
    /// quantity and amendment. The target must implement IHaveRate. Nothing is saved and no event
    /// is sent.
    /// </summary>
    public ICalculationEdge CopySubcontractor(ICalculation calculation, ICalculationEdge sourceEdge)
    {
        if (sourceEdge == null || sourceEdge.Target == null)
        {
            return null;
        }

        if (calculation == null || !CanUpdate(calculation.ID))
            return null;

        var resource = _dataContext.CreateResource(sourceEdge.Target.Name, sourceEdge.Target.Unit, (sourceEdge.Target as IHaveRate).Rate, ResourceKind.InternalSubContractor);
        resource.Description = sourceEdge.Target.Description;
        resource.Profit = sourceEdge.Target.Profit;
        var edge = calculation.Root.Add(resource, sourceEdge.Quantity);
        edge.QuantityAmendment = sourceEdge.QuantityAmendment;

        return edge;
    }
    #endregion

    #region Templates

    public static Guid ProjectTemplateID => _projectTemplateID;
    // GUID for the post place when placing a post
    public static Guid PostTemplateSourceID => _postTemplateElementID;
    // GUID for the resource place when placing a resource
    public static Guid ResourceTemplateSourceID => _resourceTemplatePostID;
    // GUID for the Resurs placed below element
    public static Guid ResourceTemplateElementID => _resourceTemplateElementID;

    #region Shared Calculation Template
    /// <summary>
    /// Setting this only changes the id in the data context; UpdateSharedCalculationTemplate is
    /// what submits it and clears the cache.
    /// </summary>
    public Guid SharedCalculationTemplateId
    {
        get
        {
            return _dataContext.SharedCalculationTemplateID;
        }
        set
        {
            _dataContext.SharedCalculationTemplateID = value;
        }
    }

    /// <summary>
    /// Loaded on first read and cached. The setter raises the name and
    /// HaveSharedCalculationTemplate notifications as well, since both are derived from it.
    /// </summary>
    public ICalculation SharedCalculationTemplate
    {
        get
        {
            if (_sharedCalculationTemplate == null)
            {
                _sharedCalculationTemplate = GetCalculationContainingSharedTemplates(true);
            }

            return _sharedCalculationTemplate;
        }
        set
        {
            _sharedCalculationTemplate = value;
            SendPropertyChanged("SharedCalculationTemplate");
            SendPropertyChanged("SharedCalculationTemplateName");
            SendPropertyChanged("HaveSharedCalculationTemplate");
        }
    }

    public string SharedCalculationTemplateName
    {
        get
        {
            if (_sharedCalculationTemplate == null)
            {
                return string.Empty;
            }

            // Reads the cache field directly, so it is empty until the template has been loaded. "
            // prisbase" is appended unless the name already ends with it in any case: "Standard"
            // becomes "Standard prisbase", while "Min Prisbase" stays as it is.
            return _sharedCalculationTemplate.Name.ToLower().EndsWith("prisbase") ? _sharedCalculationTemplate.Name : String.Format("{0} {1}", _sharedCalculationTemplate.Name, "prisbase");
        }
    }

    public bool HaveSharedCalculationTemplate
    {
        get
        {
            // Goes through the property, so reading it triggers the lazy load.
            return this.SharedCalculationTemplate != null;
        }
    }

    /// <summary>
    /// Submits the new id, clears the cache and calls GetCalculationContainingSharedTemplates with
    /// false. It raises no property notifications itself.
    /// </summary>
    public void UpdateSharedCalculationTemplate(Guid id)
    {
        this.SharedCalculationTemplateId = id;
        _dataContext.SubmitChanges();

        _sharedCalculationTemplate = null;
        this.GetCalculationContainingSharedTemplates(false);
    }
    #endregion

    #region My calculation Template
    /// <summary>
    /// Submits, clears _calculationTemplate and reloads only when the id actually changes. The
    /// template list notifications are raised whenever sendPropertyChanged is true, changed or not.
    /// </summary>
    public void UpdateMyCalculationTemplate(Guid id, bool sendPropertyChanged = true)
    {
        if (MyCalculationTemplateID != id)
        {
            MyCalculationTemplateID = id;
            _dataContext.SubmitChanges();
            _calculationTemplate = null;
            this.GetFastCalculationContainingTemplates(true);
        }

        if (sendPropertyChanged)
        {
            SendPropertyChanged("ElementTemplates");
            SendPropertyChanged("PostTemplates");
            SendPropertyChanged("ResourceTemplates");
        }
    }

    public Guid MyCalculationTemplateID
    {
        get
        {
            return _dataContext.MyCalculationTemplateID;
        }
        internal set
        {
            _dataContext.MyCalculationTemplateID = value;
        }
    }

    /// <summary>
    /// An item, edge or calculation counts as part of the own price bank when its calculation id
    /// equals MyCalculationTemplateID.
    /// </summary>
    public bool IsPartOfOwnPriceBank(ICalculationItem item) => item.CalculationId == MyCalculationTemplateID;

    public bool IsPartOfOwnPriceBank(ICalculationEdge edge) => edge.CalculationId == MyCalculationTemplateID;
    public bool IsPartOfOwnPriceBank(FastCalculation fastCalculation) => fastCalculation.Id == MyCalculationTemplateID;
    public bool IsPartOfOwnPriceBank(ICalculation fastCalculation) => fastCalculation.ID == MyCalculationTemplateID;
    #endregion

    public IEnumerable<ICalculation> CalculationTemplates
    {
        get
        {
            return _dataContext.GetTemplates();
        }
    }


    /// <summary>
    /// Template edges to elements ('E') of the user's template are grouped by TargetID and the
    /// first of each group kept, so an element reached by several edges appears once. The result is
    /// null without a data context.
    /// </summary>
    public IQueryable<ICalculationEdge> ElementTemplates
    {
        get
        {
            if (_dataContext != null)
            {
                return from i in _dataContext.GetTemplateEdges('E', MyCalculationTemplateID)
                       group i by i.TargetID into g
                       select g.First();
            }

            return null;
        }
    }

    /// <summary>
    /// Same grouping for group ('G') edges; this getter does not check _dataContext for null.
    /// </summary>
    public IQueryable<ICalculationEdge> GroupTemplates
    {
        get
        {
            return from i in _dataContext.GetTemplateEdges('G', MyCalculationTemplateID)
                   group i by i.TargetID into g
                   select g.First();
        }
    }
    
    #endregion

}
