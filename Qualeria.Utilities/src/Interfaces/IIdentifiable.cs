/*
 * Gives an object a Guid identifier that can be read and set.
 */
using System;

namespace Qualeria.Utilities.Interfaces
{
    public interface IIdentifiable
    {
        Guid ID { get; set; }
    }
}
