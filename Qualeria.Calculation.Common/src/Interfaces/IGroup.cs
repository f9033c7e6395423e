/*
 * Declares the contract for a group calculation item. It combines the shared item capabilities
 * with change-tracking state, where IsRejectedButDoneChange is read-only and the accepted flag and
 * status are settable.
 */
using Qualeria.Utilities.Interfaces;
using System.ComponentModel;

namespace Qualeria.Calculation.Common.Interfaces
{
    public interface IGroup : ICalculationItemWithNumber, INotifyPropertyChanged, IHaveOutEdges, IHaveInEdges, IHaveRate, IHaveTags
        , IIdentifiable, IOrigin, IHaveDescription, IHaveCode, IHaveNumber, IHaveIfcConnection, ICanFinish, IHaveNS3459ID, IHaveCandidate, IHaveNS8360ID
    {
        bool IsAcceptedChange { get; set; }

        bool IsRejectedButDoneChange { get; }

        int ChangeStatus { get; set; }
    }
}
