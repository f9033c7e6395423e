/*
 * Notifying link record tying an owner ID to a NOBB id; NobbDoc is a plain property, set directly
 * or through SetNobbDocEntity without notification.
 */
using System;
using Qualeria.Utilities;
using Qualeria.Calculation.Common.Interfaces;

namespace Qualeria.Calculation.Common.Fast.DTOs
{
  public class FastNobbLink : DirtyNotifier, INobbLink
  {
    private Guid _ownerId;
    private Guid _nobbId;

    public Guid ID { get; set; }
    public Guid OwnerID {
      get => _ownerId;
      set {
        _ownerId = value;
        SendPropertyChanged(nameof(OwnerID));
      }
    }
    public Guid NobbId {
      get => _nobbId;
      set {
        _nobbId = value;
        SendPropertyChanged(nameof(NobbId));
      }
    }

    public INobbDoc NobbDoc { get; set; }

    public void SetNobbDocEntity(INobbDoc nobbDoc) {
      NobbDoc = nobbDoc;
    }
  }
}
