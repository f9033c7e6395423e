/*
 * Declares the contract for a post, built from the same capability interfaces as IGroup. It adds
 * an optional in/out code, a discount percentage, a milestone name and ID, a read-only price
 * source and its read-only resources.
 */
using Qualeria.Utilities.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Qualeria.Calculation.Common.Interfaces
{
    public interface IPost : ICalculationItemWithNumber, INotifyPropertyChanged, IHaveOutEdges, IHaveInEdges, IHaveRate, IHaveTags
        , IIdentifiable, IOrigin, IHaveDescription, IHaveCode, IHaveNumber, IHaveIfcConnection, ICanFinish, IHaveNS3459ID, IHaveCandidate, IHaveNS8360ID
    {
        int? InOutCode { get; set; }

        double? DiscountPercentage { get; set; }

        string PriceSource { get; }

        public string MilestoneName { get; set; }

        public Guid? MilestoneId { get; set; }

        public IEnumerable<IResource> Resources { get; }
    }
}
