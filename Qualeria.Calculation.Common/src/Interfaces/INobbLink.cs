/*
 * Ties an owner ID and NobbId to a NobbDoc; NobbDoc has no setter and is attached through
 * SetNobbDocEntity.
 */
using System;

namespace Qualeria.Calculation.Common.Interfaces
{
    public interface INobbLink
    {
        Guid ID { get; }

        Guid NobbId { get; }

        Guid OwnerID { get; }

        INobbDoc NobbDoc { get; }

        void SetNobbDocEntity(INobbDoc nobbDoc);
    }
}
