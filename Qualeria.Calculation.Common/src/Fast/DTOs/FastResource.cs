/*
 * Models one resource node of a calculation graph, built with item type 'R', as a set of
 * properties that raise change notifications. Most setters compare the new value with the stored
 * one and return early when they match. They then notify for the property itself and re-raise
 * derived read-only properties that depend on it, such as IsSalary after Kind or GwpTotalValue
 * after either GWP part. Calculated values such as consumption and editability are worked out by
 * ItemExtensions or from other fields and are marked JsonIgnore. Nobb links live in one private
 * list that AddNobbLinks and RemoveNobbLinks change in place, keyed by link ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Newtonsoft.Json;
using Qualeria.Calculation.Common.Interfaces;
using Qualeria.Calculation.Common.Extensions;
using Qualeria.Utilities.Interfaces;

namespace Qualeria.Calculation.Common.Fast.DTOs;

public class FastResource : FastItem, IResource, IIdentifiable, IHaveGwp, IHaveDimensions
{
    private ResourceKind _kind;
    private string _code;
    private string _articleNumber;
    private ArticleNumberType articleNumberType;
    private long? _gtinNumber;
    /// <summary>
    /// Backing list for NobbLinks. It starts empty in the constructor, and the setter replaces it
    /// with a fresh copy, so the link methods can use it without null checks.
    /// </summary>
    private List<FastNobbLink> _nobbLinks;
    
    public ResourceKind Kind
    {
        get => this._kind;
        set
        {
            if (value == this._kind)
                return;
            this._kind = value;
           this.SendPropertyChanged("Kind");
           // Both derived properties are re-raised along with Kind, so bound views re-read them
           // only when the kind actually changes.
           this.RaisePropertyChanged(() => this.CanEditUnit);
           this.RaisePropertyChanged(() => this.IsSalary);
        }
    }

    public string Code
    {
        get => this._code;
        set
        {
            // Returns when the strings are equal. The comparison is ordinal and case-sensitive, so
            // changing "ab" to "AB" still notifies.
            if (!(value != this._code))
                return;
            this._code = value;
            this.SendPropertyChanged("Code");
        }
    }

    public string ArticleNumber
    {
        get => this._articleNumber;
        set
        {
            if (!(value != this._articleNumber))
              return;
            this._articleNumber = value;
           this.SendPropertyChanged("ArticleNumber");
        }
    }

    public ArticleNumberType ArticleNumberType 
    {
        get => this.articleNumberType;
        set
        {
            // There is no equality check here, so every assignment notifies, even one with the
            // same value; GtinNumber behaves the same way.
            this.articleNumberType = value;
           this.SendPropertyChanged("ArticleNumberType");
        }
    }
    
    public long? GtinNumber 
    {
        get => this._gtinNumber;
        set
        {
            this._gtinNumber = value;
            this.SendPropertyChanged("GtinNumber");
        }
    }

    public IEnumerable<FastNobbLink> NobbLinks
    {
        get => _nobbLinks;
        // ToList copies the incoming sequence into a new list, so later changes to the caller's
        // collection are not seen. A null value throws.
        set => _nobbLinks = value.ToList();
    }
    
    /// <summary>
    /// FastRoot tests for the 'R' item type passed to the base when it collects resources from the
    /// graph.
    /// </summary>
    public FastResource()
        : base('R')
    {
        this._nobbLinks = new List<FastNobbLink>();
    }

    [JsonIgnore]
    public bool IsSalary => this.Kind == ResourceKind.Salary;

    #region Attributes
    private bool? _isPrecut;
    private double? _precutPercent;
    private double? _precutLength;
    private bool? _VATExemption;

    public bool? IsPrecut
    {
        get => this._isPrecut;
        set
        {
            this._isPrecut = value;
           this.SendPropertyChanged("IsPrecut");
           // Each assignment notifies, with no equality check, and also re-raises
           // IsResourceAndPrecut.
           this.RaisePropertyChanged(() => this.IsResourceAndPrecut);
        }
    }

    public double? PrecutPercent
    {
        get => this._precutPercent;
        set
        {
            double? nullable1 = value;
            double? precutPercent = this._precutPercent;
            // Counts the values as equal only if both are null or both hold the same number. Going
            // from null to 0.0 counts as a change because HasValue differs, even though
            // GetValueOrDefault gives 0 for both. Since NaN never equals NaN, assigning NaN again
            // always notifies.
            if (!(nullable1.GetValueOrDefault() == precutPercent.GetValueOrDefault() & nullable1.HasValue == precutPercent.HasValue))
            {
                this._precutPercent = value;
               this.SendPropertyChanged("PrecutPercent");
            }
        }
    }

    public double? PrecutLength
    {
        get => this._precutLength;
        set
        {
            double? nullable1 = value;
            double? precutLength = this._precutLength;
            // Uses the same null-aware comparison as PrecutPercent.
            if (!(nullable1.GetValueOrDefault() == precutLength.GetValueOrDefault() & nullable1.HasValue == precutLength.HasValue))
            {
                this._precutLength = value;
               this.SendPropertyChanged("PrecutLength");
            }
        }
    }

    public bool? VATExemption
    {
        get => this._VATExemption;
        set
        {
            bool? VATexemption = this._VATExemption;
            bool? nullable2 = value;
            // A change between null and false counts as a change because HasValue differs.
            if (!(VATexemption.GetValueOrDefault() == nullable2.GetValueOrDefault() & VATexemption.HasValue == nullable2.HasValue))
            {
                this._VATExemption = value;
               this.SendPropertyChanged("VATExemption");
            }
        }
    }
    #endregion

    [JsonIgnore]
    public bool ArticleNumberHasValue
    {
        get
        {
            // Null or empty means no article number.
            if (string.IsNullOrEmpty(this.ArticleNumber))
                return false;
            // " 0 " with surrounding spaces is also treated as no value.
            if (this.ArticleNumber.Trim() == "0")
                return false;
            // A string made only of zeros, such as "000", counts as empty. "007" gives true
            // because TrimStart leaves "7". Leading spaces block the trim, so " 00" gives true.
            return !(this.ArticleNumber.TrimStart('0') == string.Empty);
        }
    }

    [JsonIgnore]
    public bool CanEditArticleNumber
    {
        get
        {
            // Only SupplierID decides this, yet the SupplierName and ArticleID setters also
            // re-raise it.
            return !this.SupplierID.HasValue;
        }
    }

    [JsonIgnore]
    public bool CanEditUnit
    {
        get
        {
            // The unit is editable unless ItemExtensions classifies this item as a percentage kind
            // or a percentage-time kind.
            return !ItemExtensions.IsPercentageKind(this) 
                   && !ItemExtensions.IsPercentageTimeKind(this);
        }
    }

    #region Calculated resource attributes
    [JsonIgnore]
    public double ConsumptionCalculated => ItemExtensions.GetConsumptionCalculated(this);

    /// <summary>
    /// A plain auto-property, so assignments raise no notification.
    /// </summary>
    [JsonIgnore]
    public double ConsumptionOrdered { get; set; }

    public double ConsumptionToOrder
    {
        get => ItemExtensions.GetConsumptionToOrder(this);
        set
        {
            double? quantityToOrder = this.QuantityToOrder;
            double num = value;
            // Counts as unchanged only if QuantityToOrder holds a value equal to the new one, so
            // setting 0 while QuantityToOrder is null still writes. The write goes through
            // QuantityToOrder's setter, which already raises ConsumptionToOrder, so a change
            // notifies ConsumptionToOrder twice.
            if (!(quantityToOrder.GetValueOrDefault() == num & quantityToOrder.HasValue))
            {
                this.QuantityToOrder = new double?(value);
               this.SendPropertyChanged("ConsumptionToOrder");
            }
        }
    }

    private double? _quantityToOrder;

    public double? QuantityToOrder
    {
        get => this._quantityToOrder;
        set
        {
            // There is no equality check, so each assignment notifies both QuantityToOrder and
            // ConsumptionToOrder.
            this._quantityToOrder = value;
           this.SendPropertyChanged("QuantityToOrder");
           this.RaisePropertyChanged(() => this.ConsumptionToOrder);
        }
    }
    #endregion

    #region Supplier and Article

    private string _supplierName;
    private Guid? _supplierID;
    private Guid? _articleID;

    public string SupplierName
    {
        get => this._supplierName;
        set
        {
            this._supplierName = value;
           this.SendPropertyChanged("SupplierName");
           this.RaisePropertyChanged(() => this.CanEditArticleNumber);
        }
    }

    public Guid? SupplierID
    {
        get => this._supplierID;
        set
        {
            this._supplierID = value;
           this.SendPropertyChanged("SupplierID");
           this.RaisePropertyChanged(() => this.CanEditArticleNumber);
        }
    }
    
    public Guid? ArticleID
    {
        get => this._articleID;
        set
        {
            this._articleID = value;
           this.SendPropertyChanged("ArticleID");
           this.RaisePropertyChanged(() => this.CanEditArticleNumber);
        }
    }
   #endregion
    
    #region Nobb links
    
    /// <summary>
    /// Returns the same list object rather than a copy, so IHaveNobbLinks callers see later Add and
    /// Remove changes.
    /// </summary>
    IEnumerable<INobbLink> IHaveNobbLinks.NobbLinks => _nobbLinks;

    [JsonIgnore]
    public IArticle Article { get; set; }

    /// <summary>
    /// Adds each incoming link whose ID is not yet stored. A repeated ID later in the same input
    /// finds the copy added earlier and is skipped. A FastNobbLink is stored as the same instance
    /// and keeps its own OwnerID. Any other INobbLink is copied into a new FastNobbLink owned by
    /// this resource's ID. Each lookup scans the whole list.
    /// </summary>
    public void AddNobbLinks(IEnumerable<INobbLink> nobbLinks)
    {
        foreach (var nl in nobbLinks)
        {
            if (!_nobbLinks.Any(i => i.ID == nl.ID))
            {
                
                if (nl is FastNobbLink nobbLink)
                {
                    _nobbLinks.Add(nobbLink);
                }
                else
                {
                    _nobbLinks.Add(new FastNobbLink()
                    {
                        ID = nl.ID,
                        NobbId = nl.NobbId,
                        OwnerID = this.ID
                    });
                }
            }
        }
    }

    /// <summary>
    /// For each input ID, removes the first stored link with that ID. IDs that are not present are
    /// ignored.
    /// </summary>
    public void RemoveNobbLinks(IEnumerable<INobbLink> nobbLinks)
    {
        foreach (var nl in nobbLinks)
        {
            if (_nobbLinks.Any(i => i.ID == nl.ID))
            {
                var toRemove = _nobbLinks.FirstOrDefault(i => i.ID == nl.ID);
                if (toRemove != null)
                {
                    _nobbLinks.Remove(toRemove);
                }
            }
        }
    }
    #endregion
    
    #region GWP

    private double? _gwpValue;
    private double? _gwpHeatedValue;
    private double? _gwpUnitFactor;
    private bool? _gwpIsExcluded;
    private int? _gwpSource;
    private string _gwpEpdID;

    /// <summary>
    /// Null parts count as 0. For example, GwpValue 12.5 with GwpHeatedValue null gives 12.5.
    /// </summary>
    public double GwpTotalValue => this._gwpValue.GetValueOrDefault() + this._gwpHeatedValue.GetValueOrDefault();

    public double? GwpValue
    {
        get => this._gwpValue;
        set
        {
            var gwpValue = this._gwpValue;
            var nullable = value;
            if (gwpValue.GetValueOrDefault() == nullable.GetValueOrDefault() && gwpValue.HasValue == nullable.HasValue)
                return;
            this._gwpValue = value;
            this.SendPropertyChanged("GwpValue");
            // GwpTotalValue is re-raised because it sums this value with GwpHeatedValue.
            this.SendPropertyChanged("GwpTotalValue");
        }
    }

    public double? GwpHeatedValue
    {
        get => this._gwpHeatedValue;
        set
        {
            var gwpHeatedValue = this._gwpHeatedValue;
            var nullable = value;
            if (gwpHeatedValue.GetValueOrDefault() == nullable.GetValueOrDefault() && gwpHeatedValue.HasValue == nullable.HasValue)
                return;
            this._gwpHeatedValue = value;
            this.SendPropertyChanged("GwpHeatedValue");
            this.SendPropertyChanged("GwpTotalValue");
        }
    }

    public double? GwpUnitFactor
    {
        get => this._gwpUnitFactor;
        set
        {
            var gwpUnitFactor = this._gwpUnitFactor;
            var nullable = value;
            if (gwpUnitFactor.GetValueOrDefault() == nullable.GetValueOrDefault() && gwpUnitFactor.HasValue == nullable.HasValue)
                return;
            this._gwpUnitFactor = value;
            this.SendPropertyChanged("GwpUnitFactor");
        }
    }

    public bool? GwpIsExcluded
    {
        get => this._gwpIsExcluded;
        set
        {
            var gwpIsExcluded = this._gwpIsExcluded;
            var nullable = value;
            if (gwpIsExcluded.GetValueOrDefault() == nullable.GetValueOrDefault() && gwpIsExcluded.HasValue == nullable.HasValue)
                return;
            this._gwpIsExcluded = value;
            this.SendPropertyChanged("GwpIsExcluded");
        }
    }

    public int? GwpSource
    {
        get => this._gwpSource;
        set
        {
            var gwpSource = this._gwpSource;
            var nullable = value;
            if (gwpSource.GetValueOrDefault() == nullable.GetValueOrDefault() && gwpSource.HasValue == nullable.HasValue)
                return;
            this._gwpSource = value;
            this.SendPropertyChanged("GwpSource");
        }
    }

    public string GwpEpdID
    {
        get => this._gwpEpdID;
        set
        {
            // Ordinal string comparison, as for Code.
            if (!(this._gwpEpdID != value))
                return;
            this._gwpEpdID = value;
            this.SendPropertyChanged("GwpEpdID");
        }
    }
    #endregion

    #region Bim Values

    private double? _weight;
    public double? Weight
    {
        get => _weight;
        set
        {
            var weight = this._weight;
            var nullable = value;
            // Uses the same null-aware equality as the other nullable setters; Width and Length
            // follow the same pattern.
            if (weight.GetValueOrDefault() == nullable.GetValueOrDefault() && weight.HasValue == nullable.HasValue)
                return;
            this._weight = value;
            this.SendPropertyChanged("Weight");
        }
    }

    private double? _width;
    public double? Width
    {
        get => _width;
        set
        {
            var width = this._width;
            var nullable = value;
            if (width.GetValueOrDefault() == nullable.GetValueOrDefault() && width.HasValue == nullable.HasValue)
                return;
            this._width = value;
            this.SendPropertyChanged("Width");
        }
    }

    private double? _length;
    public double? Length
    {
        get => _length;
        set
        {
            var length = this._length;
            var nullable = value;
            if (length.GetValueOrDefault() == nullable.GetValueOrDefault() && length.HasValue == nullable.HasValue)
                return;
            this._length = value;
            this.SendPropertyChanged("Length");
        }
    }
    #endregion

    #region Discount Percentage

    private double? _discountPercentage;

    public double? DiscountPercentage
    {
        get => _discountPercentage;
        set
        {
            var percentage = value;
            var discountPercentage = _discountPercentage;
            // Null and 0 are different values here, so switching between them notifies.
            if (percentage.GetValueOrDefault() == discountPercentage.GetValueOrDefault() && percentage.HasValue == discountPercentage.HasValue)
                return;
            _discountPercentage = value;
            SendPropertyChanged(nameof(DiscountPercentage));
        }
    }
    

    #endregion

}
