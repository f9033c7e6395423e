using Qualeria.Utilities;
using System;
using System.Runtime.CompilerServices;

namespace Qualeria.Calculation.Common.Dtos;

/// <summary>
/// Represents a groupable item for selection and reordering
/// </summary>
public class DeliveryGroupItem : NotifyObject{
    public Guid Id { get; set; }

    public virtual bool IsSelected { get; set; }

    /// <summary>
    /// Group name for display
    /// </summary>
    public virtual string GroupName { get; set; }

    /// <summary>
    /// Delivery date for the group
    /// </summary>
    public virtual DateTime? DeliveryDate { get; set; }
}
