using Qualeria.Calculation.Common.Fast.DTOs;
using System;
using System.Threading;

namespace Qualeria.Calculation.Common.Interfaces
{
    /// <summary>
    /// Copies and moves parts of a calculation tree in the storage.
    /// </summary>
    public interface IDuplicator
    {
        ICalculationEdge Copy(Guid sourceCalculationId, FastCalculation target, ICalculationEdge from, ICalculationItem parent, string newName,
                              bool createGroupIfElementExist, bool submitChanges, bool respectStandardCopy, bool copyDocuments,
                              bool isSourceCalculationItemTemplates, bool useCurrentMenuItem, bool refreshSourceEdges, CancellationToken ct,
                              bool calculate, double? quantity, string quantityExpr);

        ICalculationEdge Move(ICalculationEdge from, ICalculationItem newParent, ICalculationItem newChild);
    }
}
