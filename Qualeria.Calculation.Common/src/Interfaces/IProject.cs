/*
 * A project record with name, number, dates, users, and lookup values for status and project type.
 * Customer and contact each appear as a settable nullable ID plus a read-only nullable IContact,
 * so through this interface they can only change via the ID.
 */
using System;
using Qualeria.Calculation.Common.Contact.Interfaces;


namespace Qualeria.Calculation.Common.Interfaces
{
    public interface IProject
    {
        Guid ID { get; set; }
        string Name { get; set; }
        ILookupValue StatusLookupValue { get; set; }
        DateTime? ModifiedDate { get; set; }
        IUser ModifiedByUser { get; set; }
        string Number { get; set; }
        string Description { get; set; }
        Guid? CustomerID { get; set; }
        IContact? Customer { get; }
        Guid? ContactID { get; set; }
        IContact? Contact { get; }
        DateTime CreatedDate { get; set; }
        IUser CreatedByUser { get; set; }
        ILookupValue ProjectTypeLookupValue { get; set; }
    }

    
}
