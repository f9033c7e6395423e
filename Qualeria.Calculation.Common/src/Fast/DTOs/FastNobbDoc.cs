/*
 * Notifying record for a NOBB document that points to a FastDocument and holds a list of
 * FastNobbLink entries; every setter raises SendPropertyChanged without an equality check. Through
 * INobbDoc it exposes the document as IDocument and accepts one back.
 */
using System;
using Qualeria.Utilities;
using Qualeria.Calculation.Common.Interfaces;
using System.Collections.Generic;

namespace Qualeria.Calculation.Common.Fast.DTOs
{
  public class FastNobbDoc : DirtyNotifier, INobbDoc
  {
    private FastDocument _document;
    private List<FastNobbLink> _nobbLinks;
    private string _nobbNumber;
    private string _name;
    private string _link;
    private string _type;

    public Guid ID { get; set; }
    public FastDocument Document {
      get => _document;
      set {
        _document = value;
        SendPropertyChanged(nameof(Document));
      }
    }

    public List<FastNobbLink> NobbLinks {
      get => _nobbLinks;
      set {
        _nobbLinks = value;
        SendPropertyChanged(nameof(NobbLinks));
      }
    }
    public string NobbNumber {
      get => _nobbNumber;
      set {
        _nobbNumber = value;
        SendPropertyChanged(nameof(NobbNumber));
      }
    }
    public string Name {
      get => _name;
      set {
        _name = value;
        SendPropertyChanged(nameof(Name));
      }
    }
    public string Link {
      get => _link;
      set {
        _link = value;
        SendPropertyChanged(nameof(Link));
      }
    }
    public string Type {
      get => _type;
      set {
        _type = value;
        SendPropertyChanged(nameof(Type));
      }
    }
    /// <summary>
    /// Guid.Empty when no document is attached.
    /// </summary>
    public Guid DocumentID => Document?.ID ?? Guid.Empty;

    IDocument INobbDoc.Document => Document;

    void INobbDoc.SetDocumentEntity(IDocument doc) {
      // Anything that is not a FastDocument becomes null through the as cast, clearing the
      // document.
      Document = doc as FastDocument;
    }
  }
}
