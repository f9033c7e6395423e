/*
 * A lookup value with a code, names, optional order, parent and XML metadata, scoped by OwnerID
 * and ProductID.
 */
using System;
using System.Xml.Linq;

namespace Qualeria.Calculation.Common.Interfaces;

public interface ILookupValue
{
    Int32 Code { get; set; }

    String? Description { get; set; }

    String DisplayName { get; }

    Guid ID { get; set; }

    bool IsSystemValue { get; set; }

    string LocalizedName { get; set; }

    XElement? MetaData { get; set; }

    String Name { get; set; }

    Int32? Order { get; set; }

    Guid OwnerID { get; set; }

    Guid? ParentID { get; set; }

    Guid ProductID { get; set; }       
    
    /// <summary>
    /// Clone returns object, so callers must cast the result.
    /// </summary>
    object Clone();
}
