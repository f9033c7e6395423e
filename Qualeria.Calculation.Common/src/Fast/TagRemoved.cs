/*
 * Counterpart operation carrying a selected tag; like TagAdded, it adds no members.
 */
using Newtonsoft.Json;
using Qualeria.Calculation.Common.Interfaces;


// ReSharper disable once CheckNamespace
namespace Qualeria.Calculation.Common.Fast
{
    public class TagRemoved : OperationBase<ISelectedTag>
    {
    }
}
