/*
 * Pairs a read-only ID with one method to reset a property-changed handler.
 */
using System;

namespace Qualeria.Calculation.Common.Interfaces
{
    public interface ICanResetPropertyChangedHandler
    {
        Guid ID { get; }

        void ResetPropertyChangedHandler();
    }
}
