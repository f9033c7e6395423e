/*
 * Operation carrying a selected tag, with no members beyond its base.
 */
using Qualeria.Calculation.Common.Interfaces;
using Newtonsoft.Json;

// ReSharper disable once CheckNamespace
namespace Qualeria.Calculation.Common.Fast
{
    public  class TagAdded : OperationBase<ISelectedTag>
    {
    }
}
