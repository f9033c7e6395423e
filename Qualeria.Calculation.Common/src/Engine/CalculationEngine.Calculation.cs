/*
 * Runs calculations on the active _calculation or on the templates calculation, and offers helpers
 * for building parts, chapters, floors, contacts and data maintenance. Calculations go through
 * Calculator.Calculate; bulk edits such as renewing prices, switching salary quantities or
 * resetting factors first turn AutoCalculate off, change many edges or resources, then turn it
 * back on and run one full pass, and the first two also save. Across methods they share
 * _calculation, _dataContext and the cached _buildingTypes. Most lookups hand the work to
 * _dataContext or BuildingPartUtil and reshape the result into dictionaries or key/text pairs.
 */
using Qualeria.Calculation.Common.Documents;
using Qualeria.Calculation.Common.Entities;
using Qualeria.Calculation.Common.Entities.Interfaces;
using Qualeria.Calculation.Common.Extensions;
using Qualeria.Calculation.Common.Fast;
using Qualeria.Calculation.Common.Interfaces;
using Qualeria.Calculation.Common.Menu;
using Qualeria.Calculation.Common.Processes;
using Qualeria.Calculation.Common.Utils;
using Qualeria.Calculation.Common.Work;
using Qualeria.Ecommerce.Contracts;
using Qualeria.Ecommerce.Public;
using Qualeria.Integration.Registers;
using Qualeria.Integration.Registers.Contacts;
using Qualeria.Integration.Registers.Products;
using Qualeria.Integration.Registers.Workflow;
using Qualeria.PriceBank;
using Qualeria.PriceBank.Contracts;
using Qualeria.Utilities;
using Qualeria.Utilities.Compatibility;
using Qualeria.Utilities.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Compression;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Document = Qualeria.Calculation.Common.Documents.Document;

namespace Qualeria.Calculation.Common.Engine;

public abstract partial class CalculationEngine : ICalculationEngine, INotifyPropertyChanging, INotifyPropertyChanged
{
    #region Calculation methods, formulas

    /// <summary>
    /// Calculates and submits the data to the database.
    /// </summary>
    /// <param name="submitChanges">    Then false: the screen handles saving, then true: the calculation engine handles saving. </param>
	public virtual async Task CalculateAsync(ICalculationItem calculationItem, ICalculationRoot root, bool submitChanges, CancellationToken ct = default)
	{
		// Always asks for root sums to be refreshed when the item is the root.
		await CalculateAsync(calculationItem, root, submitChanges, true, ct);
	}

	/// <summary>
	/// Calculates and submits the data to the database.
	/// </summary>
	/// <param name="root">                     The root. </param>
	/// <param name="submitChanges">            Then false: the screen handles saving, then true: the calculation engine handles saving. </param>
	/// <param name="ifRootRefreshSum">         Refresh sums on root or not. </param>
	public virtual async Task CalculateAsync(ICalculationItem calculationItem, ICalculationRoot root, bool submitChanges, bool ifRootRefreshSum, CancellationToken ct = default)
    {
        // Nothing is recalculated when the item or its settings are null or AutoCalculate is off;
        // saving below still happens if requested.
        if (calculationItem != null && calculationItem.CalculationSettings != null && calculationItem.CalculationSettings.AutoCalculate)
        {
            // A root with ifRootRefreshSum only has its sums updated; any other item, or a root
            // with the flag off, gets a full Calculator.Calculate pass.
            if (ifRootRefreshSum && calculationItem.IsRoot())
            {
                ((ICalculationRoot)calculationItem).UpdateSums();
            }
            else
            {
                Calculator.Calculate(calculationItem, root, calculationItem.CalculationSettings, false);
            }
        }

        if (submitChanges)
        {
            // Saves the active calculation, not the item passed in; with no active calculation
            // both the owner and the calculation passed are null.
            await SaveAsync(_calculation?.Owner, _calculation, false, ct);
        }
    }
    /// <summary>
    /// Calculation can be autocalculated when a property changed.
    /// </summary>
    public void EnableAutoCalculate()
    {
        EnableAutoCalculate(_calculation);
    }

    /// <summary>
    /// Calculation can be autocalculated when a property changed.
    /// </summary>
    public void EnableAutoCalculate(ICalculation calculation, bool allowAutoCalculate = true, bool allowPropertyChanged = true)
    {
        // A null calculation is ignored; otherwise both flags are set, by default to true, the
        // reverse of DisableAutoCalculate's defaults.
        if (calculation != null)
        {
            calculation.AllowSendPropertyChanged = allowPropertyChanged;
            calculation.AutoCalculate = allowAutoCalculate;
        }
    }

    /// <summary>
    /// PropertyChanged event of CalculationItem will be disabled, and AutoCalculate is set to False.
    /// </summary>
    public void DisableAutoCalculate()
    {
        DisableAutoCalculate(_calculation);
    }

    public void DisableAutoCalculate(ICalculation calculationSettings, bool allowAutoCalculate = false, bool allowPropertyChanged = false)
    {
        if (calculationSettings != null)
        {
            calculationSettings.AllowSendPropertyChanged = allowPropertyChanged;
            calculationSettings.AutoCalculate = allowAutoCalculate;
        }
    }
    /// <summary>
    /// Performs the calculation
    /// </summary>
    public void Calculate()
    {
        // Does nothing while no calculation is active.
        if (_calculation == null)
        {
            return;
        }

        var isCalculationItemTemplates = _calculation.IsCalculationItemTemplates;
        var autoCalculate = _calculation.AutoCalculate;
        // AutoCalculate is forced on for the pass and then put back, so Calculate works even while
        // automatic recalculation is switched off.
        _calculation.AutoCalculate = true;
        Calculator.Calculate((ICalculationRoot)_calculation.Root, _calculation, isCalculationItemTemplates);
        _calculation.AutoCalculate = autoCalculate;
    }

    /// <summary>
    /// Performs the calculation for the language templates
    /// </summary>
    public void CalculateTemplates()
    {
        // Does nothing when there is no templates calculation; its pass runs with true as the
        // templates flag.
        var calculationTemplates = GetCalculationContainingTemplates(false);
        if (calculationTemplates == null)
            return;
        Calculator.Calculate((ICalculationRoot)calculationTemplates.Root, calculationTemplates, true);
    }

    /// <summary>
    /// Resource rates will be renewed with rates from reference objects of type ResourceCalculation (Resources from PriceBank)
    /// </summary>
    public void CalculateWithNewPrices(bool useArticleRate)
    {
        CalculateWithNewPrices(useArticleRate, null);
    }

    /// <summary>
    /// Resource rates will be renewed with rates from reference objects of type ResourceCalculation (Resources from PriceBank)
    /// </summary>
    public void CalculateWithNewPrices(bool useArticleRate, IPriceBankRepository priceBankRepository)
    {
        // Automatic recalculation and change notices are switched off while many rates change; one
        // full pass and a save follow at the end.
        DisableAutoCalculate();

        var calculationTemplates = GetCalculationContainingTemplates(false);
        // Internal subcontractor resources are never repriced; ToList takes a snapshot before any
        // rate changes.
        var resources = _calculation.Resources.Where(a => a.Kind != ResourceKind.InternalSubContractor).ToList();

        var pbResources = new List<Resource>();
        if (priceBankRepository != null)
        {
            // PriceBank prices are fetched in one call for all resources whose OriginID comes from
            // the PriceBank, and only when a repository is given.
            var pbResourceIds = resources.Where(r => r.OriginIDIsPriceBank == true).Select(r => r.OriginID);
            if (pbResourceIds != null && pbResourceIds.Any())
            {
                pbResources = priceBankRepository.GetResources(pbResourceIds);
            }
        }

        foreach (var resource in resources)
        {
            // Sources are tried in this order for each resource: the article rate when
            // useArticleRate is set and the article has one, then the PriceBank for
            // PriceBank-origin resources, then the templates calculation.
            if (useArticleRate && resource.Article != null)
            {
                if (resource.Article.Rate.HasValue && resource.Article.Rate.HasValue)
                {
                    resource.Rate = resource.Article.Rate.Value;
                    continue;
                }
            }

            if (resource.OriginIDIsPriceBank == true)
            {
                if (resource.ArticleNumberHasValue && priceBankRepository != null)
                {
                    // Null entries in the fetched list are skipped; a missing match or a null
                    // price gives 0.
                    var pbResource = pbResources.FirstOrDefault(r => r is not null && r.Id == resource.OriginID);
                    double price = pbResource?.Price ?? 0;

                    // With no batch price, the PriceBank is searched by article number and the
                    // first hit's price is used. Example: a null batch price gives 0, the search
                    // finds 12.5, so Rate becomes 12.5; an empty search leaves Rate unchanged.
                    if (price <= 0)
                    {
                        var priceBankSearchResult = priceBankRepository.SearchResource(null, resource.ArticleNumber, null, null, null, null, null, 0, 1);
                        price = priceBankSearchResult is not null && priceBankSearchResult.SearchResult != null && priceBankSearchResult.SearchResult.Any() ? priceBankSearchResult.SearchResult.First().Price : 0;
                    }

                    // Only positive prices replace the rate, so a zero or negative price keeps the
                    // old one.
                    if (price > 0)
                    {
                        resource.Rate = price;
                    }
                }
                // PriceBank-origin resources never fall through to the templates lookup, even when
                // no price was found or no repository was given.
                continue;
            }

            // A template resource matches when its OriginID or its own ID equals this resource's
            // OriginID; its name, rate and unit are copied only when its rate is positive.
            var pb = calculationTemplates != null ? calculationTemplates.Resources.FirstOrDefault(a => a.OriginID == resource.OriginID || a.ID == resource.OriginID) : null;
            if (pb != null && pb.Rate > 0)
            {
                resource.Name = pb.Name;
                resource.Rate = pb.Rate;
                resource.Unit = pb.Unit;
            }
        }

        EnableAutoCalculate();
        Calculator.Calculate((ICalculationRoot)_calculation.Root, _calculation, false);
        Save();
    }

    public void SwitchSalaryBetweenZenvoriaTariff(bool useTimeTariff, bool calculate)
    {
        DisableAutoCalculate();

        // Each carpenter-connected in-edge of a salary resource swaps quantity slots: the current
        // Quantity is saved in one slot and restored from the other. Example: useTimeTariff true,
        // Quantity 8 and QuantityTariff 6 give QuantityZenvoria 8 and Quantity 6.
        foreach (var r in ActiveCalculation.Resources.ToList().Where(r => r.IsSalary))
        {
            foreach (ICalculationEdge edge in r.InEdges)
            {
                if (Calculator.IsConnectedToCarpenter(edge))
                {
                    var qty = edge.Quantity;
                    double? prevQuan = null;
                    if (useTimeTariff)
                    {
                        edge.QuantityZenvoria = qty;
                        prevQuan = edge.QuantityTariff;
                    }
                    else
                    {
                        edge.QuantityTariff = qty;
                        prevQuan = edge.QuantityZenvoria;
                    }

                    // When the slot to restore from is empty, Quantity stays as it was, while the
                    // other slot still receives its copy.
                    if (prevQuan != null)
                    {
                        edge.Quantity = prevQuan.Value;
                    }
                }
            }
        }

        EnableAutoCalculate();
        // The save below happens whether or not the recalculation runs.
        if (calculate)
            Calculate();

        Save();
    }

    #region  Methods and properties for tariffs

    private double GetPriceForTemplate(Guid resourceID, double price)
    {
        var ret = price;
        var calculationTemplates = GetCalculationContainingTemplates(false);
        // Without a templates calculation, or with no template resource of that ID, the given
        // price is returned; a template rate is returned even when it is 0.
        if (calculationTemplates == null)
            return ret;

        IResource templatePrice = calculationTemplates.Resources.FirstOrDefault(r => r.ID == resourceID);
        if (templatePrice != null)
            ret = templatePrice.Rate;

        return ret;
    }
    #endregion Methods and properties for tariffs

    #endregion Calculation methods, formulas

    #region Model helpers methods

    /// <summary>
    /// Get Email adress for the specified Contact ID
    /// </summary>
    /// <param name="contactId">    Identifier for the contact. </param>
    /// <returns>   The calculation repository email adress for contac identifier. </returns>
    public string GetEmailAdressForContacId(Guid? contactId)
    {
        // Never returns null: a missing id, contact or e-mail all give an empty string.
        if (!contactId.HasValue)
            return string.Empty;

        string ret = _dataContext.GetContact(contactId.Value)?.EMail;
        return ret ?? string.Empty;
    }

    public bool CalculationHasOverdueTasks(ICalculation calculation)
    {
        return _dataContext.CalculationHasOverdueTasks(calculation);
    }

    public void UpdateActiveProjectCalculationsList()
    {
        SendPropertyChanged("ActiveProjectCalculations");
    }

    public void RefreshCalculationList(ICalculationProject targetProject)
    {
        _dataContext.RefreshProjectCalculations(targetProject);

        // Listeners are told only when the refreshed project is the active one; targetProject must
        // not be null, since Equals is called on it.
        if (targetProject.Equals(ActiveProject))
            SendPropertyChanged("ActiveProjectCalculations");
    }

    public void DeleteBuildingType(IBuildingType buildingType)
    {
        _dataContext.DeleteBuildingType(buildingType);
        // Changes are submitted at once, then the cached building types are dropped and
        // BuildingTypes is raised; AddBuildingType follows the same order.
        _dataContext.SubmitChanges();
        _buildingTypes = null;
        SendPropertyChanged("BuildingTypes");
    }

    public void AddBuildingType(IBuildingType buildingType)
    {
        _dataContext.AddBuildingType(buildingType);
        _dataContext.SubmitChanges();
        _buildingTypes = null;
        SendPropertyChanged("BuildingTypes");
    }

    public void CopyQualeriaPriceBankResourceProperties(IPriceBankItem resourceItem, IPost post, IResource resource)
    {
        var name = resourceItem.Name;
        double price = resourceItem.Price.GetValueOrDefault();
        // For salary resources the post's salary rate replaces the PriceBank price unless it is 0,
        // and GetSalaryName may replace the name. A null PriceBank price becomes 0.
        if (resource.Kind == ResourceKind.Salary)
        {
            var rate = post.GetSalaryRate();
            if (rate != 0)
                price = rate;

            GetSalaryName(post, ref name, name);
        }

        resource.Name = name;
        resource.Unit = resourceItem.UnitName;
        resource.Rate = price;
        // The resource is always marked as PriceBank-origin, but OriginID is replaced only when
        // the PriceBank item has an ID; CalculateWithNewPrices later uses this mark to reprice it
        // from the PriceBank.
        resource.OriginIDIsPriceBank = true;
        if (resourceItem.ID.HasValue)
            resource.OriginID = resourceItem.ID.Value;

        resource.Dimension = resourceItem.Dimension;
    }

    #region BuildingParts methods

    public IEnumerable<IBuildingType> GetBuildingTypes(bool includeAll = true)
    {
        // With includeAll false the BuildingTypeAll entry is left out; every other type is kept.
        return BuildingTypes.Where(item => item.ID != BuildingTypeAll || includeAll);
    }


    /// <summary>
    /// Get building type by number from BouwkosttenService.
    /// </summary>
    /// <param name="code">The code.</param>
    public IBuildingType GetBuildingTypeFromPriceBankCode(BuildingType code)
    {
        IBuildingType ret = null;
        // Only New, Demolition and Rehabilitation map to a type; any other code, or an id missing
        // from BuildingTypes, gives null.
        switch (code)
        {
            case BuildingType.New:
                ret = BuildingTypes.FirstOrDefault(i => i.ID == BuildingTypeNew);
                break;

            case BuildingType.Demolition:
                ret = BuildingTypes.FirstOrDefault(i => i.ID == BuildingTypeDemo);
                break;

            case BuildingType.Rehabilitation:
                ret = BuildingTypes.FirstOrDefault(i => i.ID == BuildingTypeRehab);
                break;
        }
        return ret;
    }

    private Dictionary<string, CodeNameItem> GetBuildingPartsFromEmbeddedXml(bool addAllBuildingPartItem, bool returnExtendedList = true)
    {
        return BuildingPartUtil.GetBuildingPartsFromEmbeddedXml(addAllBuildingPartItem, returnExtendedList);
    }

    private Dictionary<string, CodeNameItem> RemoveItemAllFromList(Dictionary<string, CodeNameItem> list)
    {
        // Remove The Item 'All building parts' (-1) the list
        var copyList = new Dictionary<string, CodeNameItem>(list);
        // The copy keeps the caller's dictionary intact; a list without that key comes back as an
        // unchanged copy.
        copyList.Remove("-1");
        return copyList;
    }

    public string GetBuildingPartName(int number, bool useExtendedList = true)
    {
        // query the list from embedded XML file.
        var list = GetBuildingPartsFromEmbeddedXml(false, useExtendedList);
        CodeNameItem bp = null;
        // The key is the number as text, so 21 looks up "21"; a missing key gives an empty string.
        if (list.TryGetValue(number.ToString(), out bp))
        {
            return bp.Text;
        }
        return string.Empty;
    }

    public void AddSupplierFieldSetting(ISupplier supplier, int value1, int value2) { }

    public IDictionary<string, CodeNameItem> GetBuildingPartsBySetting(bool addAllBuildingPartItem = false)
    {
        // The data context setting picks either the extended list including level 3 or the minimal
        // list.
        if (_dataContext.CalculationShowAllBuildingParts)
        {
            return GetAllBuildingParts(addAllBuildingPartItem, true);
        }
        else
        {
            return GetMinBuildingParts(addAllBuildingPartItem);
        }
    }

    public IDictionary<string, CodeNameItem> GetMinBuildingParts(bool addAllBuildingPartItem = false)
    {
        return GetBuildingPartsFromEmbeddedXml(addAllBuildingPartItem, false);
    }

    public IDictionary<string, CodeNameItem> GetAllBuildingParts(bool addAllBuildingPartItem, bool includeLevel3)
    {
        return GetBuildingPartsFromEmbeddedXml(addAllBuildingPartItem, includeLevel3);
    }

    public IEnumerable<KeyValuePair<string, string>> GetBuildingPartsBySetting2(bool addAllBuildingPartItem = false)
    {
        // Flattens each entry to its key and display text.
        return GetBuildingPartsBySetting(addAllBuildingPartItem).Select(item => new KeyValuePair<string, string>(item.Key, item.Value.Text));
    }

    public IEnumerable<KeyValuePair<string, string>> GetAllBuildingParts2(bool addAllBuildingPartItem, bool includeLevel3)
    {
        return GetAllBuildingParts(addAllBuildingPartItem, includeLevel3).Select(item => new KeyValuePair<string, string>(item.Key, item.Value.Text));
    }

    public string GetBuildingPartName(string number)
    {
        var name = string.Empty;

        if (_calculation != null)
        {
            // A building-part menu item of the active calculation wins when it has a name.
            var mi = ActiveCalculation.MenuRoot.GetZenvoriaMenuItem(ZenvoriaMenuItemTypes.BuildingPart, number);
            if (mi != null && !string.IsNullOrEmpty(mi.Name))
                name = mi.Name;
        }

        int buildPart;
        // Otherwise a numeric value is looked up in the embedded list; non-numeric text with no
        // menu name returns an empty string.
        if (string.IsNullOrEmpty(name) && int.TryParse(number, out buildPart))
            name = this.GetBuildingPartName(buildPart);

        return name;
    }
    #endregion BuildingParts methods


    #region Chapters Methods
    public Dictionary<string, string> GetChapters()
    {
        // Returns a copy, so callers can change it without touching the data context's dictionary.
        return new Dictionary<string, string>(_dataContext.GetChapters());
    }

    public IDictionary<string, CodeNameItem> GetChapters2()
    {
        return GetChapters().ToDictionary(chapter => chapter.Key, chapter => new CodeNameItem() { Code = chapter.Key, Text = chapter.Value });
    }
    public string GetChapterNameFromNumber(string number)
    {
        // Null, empty and unknown numbers all give the localized UnknownChapter text; each call
        // fetches the chapters anew.
        if (string.IsNullOrEmpty(number))
        {
            return LocalizationResourceFactory.Get("UnknownChapter");
        }

        var chap = string.Empty;
        if (!GetChapters().TryGetValue(number, out chap))
        {
            chap = LocalizationResourceFactory.Get("UnknownChapter");
        }

        return chap;
    }

    #endregion Chapters Methods


    #region Floors
    public List<KeyValuePair<string, string>> GetUniqueFloors(ICalculation calculation)
    {
        // Items without a floor part are skipped and duplicate floors removed; each pair has the
        // floor as key and the same localized Common_Floor text as value.
        return calculation.Items.Where(i => i.GetPostNumberPartValue(ZenvoriaMenuItemTypes.Floor, true, false) != null).Select(c => c.GetPostNumberPartValue(ZenvoriaMenuItemTypes.Floor, true, false)).Distinct().Select(f => new KeyValuePair<string, string>(f.ToString(), LocalizationResourceFactory.Get("Common_Floor"))).ToList();
    }

    #endregion Floors

    #endregion Model helpers methods
    public ICRUD GetAccess(Guid targetId, bool isFrameworkAuthorization)
    {
        return _dataContext.GetAccess(targetId, isFrameworkAuthorization);
    }
    public ICalculationProject CreateNewCalculationProject(ICalculationProject project)
    {
        return _dataContext.CreateNewCalculationProject();
    }

    public static bool CanTariffBeUsedForChapterNumber(string value)
    {
        // True only for the four listed values after TrimZeros; any other value gives false.
        var v = value.TrimZeros();
        if (v == "12" || v == "13" || v == "14" || v == "15")
            return true;
        else
            return false;
    }

    public int FixDuplicateDocuments(bool forceUpdate = false)
    {
        // These maintenance calls hand their work to the data context and return its counts
        // unchanged.
        return _dataContext.FixDuplicateDocuments(forceUpdate);
    }

    /// <summary>
    /// Verwijderd tags met hetzelfde id die aan hetzelfde document hangen.
    /// </summary>
    public Tuple<int, int> FixDoubleTags(bool forceUpdate = false)
    {
        return _dataContext.FixDoubleTags(forceUpdate);
    }

    /// <summary>
    /// Verwijderd tags met hetzelfde id die aan hetzelfde document hangen.
    /// </summary>
    public Tuple<int, int> FixDuplicateSelectedTags()
    {
        return _dataContext.FixDuplicateSelectedTags();
    }

    /// <summary>
    /// Verwijderd tags waarbij het document niet is gevonden.
    /// </summary>
    public Tuple<int, int> DeleteSelectedTagsWithMissingOwners()
    {
        return _dataContext.DeleteSelectedTagsWithMissingOwners();
    }

    public Tuple<int, int> DeleteSelectedTagsForCalculationId(Guid id)
    {
        return _dataContext.DeleteSelectedTagsForCalculationId(id);
    }

    public int DeleteObsoleteDocuments(Action<float, float> progress)
    {
        return _dataContext.DeleteObsoleteDocuments(progress);
    }

    /// <summary>
    /// Resets (or sets) the factors of the material and salary edges.
    /// </summary>
    /// <param name="force">            true to force. </param>
    public int ResetFactors(Fast.DTOs.FastCalculation fastCalc, ICalculation calculation, IEnumerable<ICalculationEdge> edges, double factor, bool force = false)
    {
        // An empty edge set returns 0 at once, without touching AutoCalculate or recalculating.
        if (!edges.Any())
            return 0;

        fastCalc.AutoCalculate = false;

        // A factor of exactly 1 is stored as null, so resetting to 1 clears the factor; 1.2 is
        // stored as 1.2f.
        float? factorFloat = (factor != 1) ? (float?)factor : null;
        var ret = 0;
        // Only edges to items of type 'E', the code Element passes to its base, or to salary items
        // are considered.
        foreach (var dp in edges.Where(i => i.Target.ItemType == 'E' || i.Target.IsSalary()))
        {
            // Without force, an edge is changed only when it already carries a factor other than
            // 1; force changes every considered edge. The count returned is the number changed.
            if ((dp.Factor != null && dp.Factor != 1) || force)
            {
                dp.Factor = factorFloat;
                ret++;
            }
        }

        // AutoCalculate is set to true afterwards whatever it was before, and one full pass runs
        // with true as its last argument.
        fastCalc.AutoCalculate = true;
        Calculator.Calculate((ICalculationRoot)fastCalc.Root, calculation, true);

        return ret;
    }

    public static string GetChapterFromCode(string nsCode)
    {
        // Prefixes are checked in order, longer ones before the shorter ones they start with:
        // "PN12" gives "18" and "P1" gives "19". Null, empty and unmatched codes give "0"; the
        // match is case-sensitive, so "q1" gives "0".
        if (string.IsNullOrEmpty(nsCode))
        {
            return "0";
        }
        else if (nsCode.StartsWith("Q")
            || nsCode.StartsWith("SF")
            || nsCode.StartsWith("SB"))
        {
            return "12";
        }
        else if (nsCode.StartsWith("N"))
        {
            return "9";
        }
        else if (nsCode.StartsWith("J"))
        {
            return "70";
        }
        else if (nsCode.StartsWith("PB"))
        {
            return "7";
        }
        else if (nsCode.StartsWith("PN"))
        {
            return "18";
        }
        else if (nsCode.StartsWith("P"))
        {
            return "19";
        }
        else if (nsCode.StartsWith("RF"))
        {
            return "20";
        }
        else if (nsCode.StartsWith("RH"))
        {
            return "15";
        }
        else if (nsCode.StartsWith("RJ"))
        {
            return "14";
        }
        else if (nsCode.StartsWith("R"))
        {
            return "24";
        }
        else if (nsCode.StartsWith("TE"))
        {
            return "22";
        }
        else if (nsCode.StartsWith("T"))
        {
            return "21";
        }
        else if (nsCode.StartsWith("K"))
        {
            return "71";
        }
        else if (nsCode.StartsWith("L"))
        {
            return "5";
        }
        else if (nsCode.StartsWith("SL"))
        {
            return "17";
        }
        else if (nsCode.StartsWith("U"))
        {
            return "31";
        }
        else if (nsCode.StartsWith("V"))
        {
            return "32";
        }
        else if (nsCode.StartsWith("W"))
        {
            return "26";
        }
        else if (nsCode.StartsWith("X"))
        {
            return "51";
        }
        else if (nsCode.StartsWith("Y"))
        {
            return "60";
        }
        else
        {
            return "0";
        }
    }

    public void HandleEnsureEdgeIsPresent(EnsureEdgeIsPresent message)
    {
        // Messages are ignored when null, when no calculation is active, or when they are for
        // another calculation; the rest are passed on to the data context as events.
        if (message == null || _calculation == null)
            return;
        if (message.CalculationId != _calculation.ID)
            return;

        _dataContext.SendEvent<EnsureEdgeIsPresent>(message);
    }

    public void HandleSupplierAdded(object message)
    {
        // The message is not read; only the Suppliers change notice is raised.
        SendPropertyChanged("Suppliers");
    }
}
