/*
 * Describes a resource item of type 'R': its kind, article and supplier data, precut settings, and
 * a private list of NobbLinks that is changed only through AddNobbLinks and RemoveNobbLinks.
 * Consumption figures are computed by ItemExtensions on each read.
 */
using Qualeria.Calculation.Common.Extensions;
using Qualeria.Calculation.Common.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Qualeria.Calculation.Common.Dtos
{
    /// <summary>
    ///     A resource ('R'): salary, material, subcontractor and the other kinds (twin of FastResource). Its consumption
    ///     comes from the rules in <see cref="ItemExtensions"/>.
    /// </summary>
    public class Resource : Item, IResource
    {
        private ResourceKind _kind;
        private readonly List<NobbLink> _nobbLinks;

        public Resource() : base('R')
        {
            _nobbLinks = new List<NobbLink>();
        }

        public ResourceKind Kind
        {
            get => _kind;
            set
            {
                // Notifies only on a real change of kind, so setting the same kind twice fires
                // once.
                if (value != _kind)
                {
                    _kind = value;
                    SendPropertyChanged(nameof(Kind));
                }
            }
        }

        [JsonIgnore]
        public bool IsSalary => Kind == ResourceKind.Salary;

        public string Code { get; set; }

        public string ArticleNumber { get; set; }

        public ArticleNumberType ArticleNumberType { get; set; }

        public long? GtinNumber { get; set; }

        [JsonIgnore]
        public bool ArticleNumberHasValue => !string.IsNullOrEmpty(ArticleNumber) && ArticleNumber.Trim() != "0" && ArticleNumber.TrimStart('0') != string.Empty;

        public bool? IsPrecut { get; set; }

        public double? PrecutPercent { get; set; }

        public double? PrecutLength { get; set; }

        public bool? VATExemption { get; set; }

        public double? DiscountPercentage { get; set; }

        public Guid? SupplierID { get; set; }

        public string SupplierName { get; set; }

        public Guid? ArticleID { get; set; }

        [JsonIgnore]
        public double ConsumptionCalculated => ItemExtensions.GetConsumptionCalculated(this);

        public double? QuantityToOrder { get; set; }

        public double ConsumptionToOrder
        {
            // The getter is computed by ItemExtensions.GetConsumptionToOrder, while the setter
            // only writes QuantityToOrder.
            get => ItemExtensions.GetConsumptionToOrder(this);
            set => QuantityToOrder = value;
        }

        IEnumerable<INobbLink> IHaveNobbLinks.NobbLinks => _nobbLinks;

        /// <summary>
        ///     Adds the links not yet present (by id); links of another type are copied into a <see cref="NobbLink"/> owned by this resource.
        /// </summary>
        public void AddNobbLinks(IEnumerable<INobbLink> nobbLinks)
        {
            foreach (var nl in nobbLinks)
            {
                // Duplicates are judged by ID against the list as it grows, so two links with the
                // same ID in one call add only the first.
                if (!_nobbLinks.Any(i => i.ID == nl.ID))
                {
                    // A copied link takes this resource's ID as its OwnerID at the time of the
                    // call.
                    _nobbLinks.Add(nl as NobbLink ?? new NobbLink { ID = nl.ID, NobbId = nl.NobbId, OwnerID = ID });
                }
            }
        }

        public void RemoveNobbLinks(IEnumerable<INobbLink> nobbLinks)
        {
            foreach (var nl in nobbLinks)
            {
                // Every stored link with a matching ID is removed; IDs not present are ignored.
                _nobbLinks.RemoveAll(i => i.ID == nl.ID);
            }
        }
    }
}
