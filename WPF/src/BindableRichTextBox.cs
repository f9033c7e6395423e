/*
 * Keeps an RTF string in the RtfText dependency property in step with the editor's document, in
 * both directions. Setting RtfText loads it into the document as RTF, XAML or plain text. Editing,
 * losing focus or dropping a picture saves the document back to RtfText as RTF. Two flags break
 * the loop this would create, since saving sets RtfText and loading raises TextChanged. A Document
 * dependency property hides the base one, forwards non-null values to it and can push its binding
 * source.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Documents;
using System.Windows;
using System.Windows.Data;
using Qualeria.Utilities.Desktop;
using System.Windows.Controls;
using System.IO;
using System.Windows.Automation.Peers;
using System.Windows.Input;
using System.Drawing.Imaging;

namespace WPF
{
  public class BindableRichTextBox : System.Windows.Controls.RichTextBox
  {
    #region Fields

    public static readonly DependencyProperty RtfTextProperty = DependencyProperty.Register("RtfText", 
                                                                                          typeof(string),
                                                                                          typeof(BindableRichTextBox),
                                                                                          new UIPropertyMetadata(null));
    /// <summary>
    /// Set while saving, so the resulting RtfText change isn't loaded straight back into the
    /// document.
    /// </summary>
    private bool _doNotLoadRtfTextIntoControl;
    /// <summary>
    /// Set while loading, so the TextChanged raised by the load doesn't save back over RtfText.
    /// </summary>
    private bool _doNotSaveRtfTextFromControl;
    /// <summary>
    /// Loaded in place of null or empty input, so clearing RtfText empties the document through the
    /// same RTF path.
    /// </summary>
    private const string emptyRtf =  "{\\rtf1\\ansi\\ansicpg1252\\deff0\\deflang1043\\viewkind4\\uc1\\pard\\f0\\fs17\\par}";

    private bool _returnEmptyText;

    #endregion

    #region Properties
    
    /// <summary>
    /// When true, a document that is empty or holds only whitespace is saved as an empty string
    /// instead of RTF markup.
    /// </summary>
    public bool ReturnEmptyText
    {
      get { return this._returnEmptyText;}
      set { this._returnEmptyText = value;}
    }
    
    public string RtfText
    {
      get { return (string)GetValue(RtfTextProperty); }
      set { SetValue(RtfTextProperty, value); }
    }
    #endregion

    #region Constructors
    public BindableRichTextBox()
    {
            AllowDrop = true;
            Loaded += BindableRichTextBox_Loaded;
            Unloaded += BindableRichTextBox_Unloaded;
    }
    ~BindableRichTextBox()
    {
    }

    /// <summary>
    /// Moves the selection to the point under the mouse so AddImage places pictures in that
    /// paragraph, then adds every dropped file in order. The event is marked handled only for file
    /// drops.
    /// </summary>
    private void BindableRichTextBox_PreviewDrop(object sender, DragEventArgs e)
    {
            Point pt = PointToScreen(e.GetPosition(this));
            TextPointer caretPointer = ScreenPointToTextPointer(Document ?? base.Document, pt);
            this.Selection.Select(caretPointer, caretPointer.GetNextInsertionPosition(LogicalDirection.Forward));

            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                var filenames = (string[])e.Data.GetData(DataFormats.FileDrop);
                foreach (var f in filenames)
                {
                    AddImage(f);
                }

                e.Handled = true;
            }
    }

    /// <summary>
    /// Other extensions are ignored without error. The extension is lower-cased first, so .PNG is
    /// accepted, but .jpeg and .tiff are not.
    /// </summary>
    public void AddImage(string fileName)
    {
      var ext = Path.GetExtension(fileName).ToLower();

      using (new BusyCursor())
      {
        if (ext == ".png" || ext == ".bmp" || ext == ".gif" || ext == ".jpg" || ext == ".tif")
        {
          var data = File.ReadAllBytes(fileName);

          // Falls back to the base document; assigning Document also sets base.Document to the
          // same object through OnPropertyChanged.
          if (Document == null)
            Document = base.Document;

          TextPointer end = Selection.End;
          TextPointer position = end.GetInsertionPosition(LogicalDirection.Forward);

          // The file bytes become a compressed JPEG image, and the Image element takes that
          // result's width and height.
          var is1 = data.GetAsCompressedImage(ImageFormat.Jpeg, 640, 480, 85); ;

          var i = new Image { Source = is1, Width = is1.Width, Height = is1.Height };
          // Appended to the end of the paragraph holding the selection end, not at the caret
          // itself.
          position.Paragraph.Inlines.Add(i);
          var tr = new TextRange(end, position);
          tr.Select(end, position);

          SaveRTFTextFromControl();

        }
      }
    }
    public BindableRichTextBox(FlowDocument document)
      :base(document)
    {
            AllowDrop = true;
            Loaded += BindableRichTextBox_Loaded;
            Unloaded += BindableRichTextBox_Unloaded;
    }

    protected override void OnInitialized(EventArgs e)
    {
      base.OnInitialized(e);
    }
    #endregion

    #region Dependency Property Callbacks
    /// <summary>
    /// An RtfText change reloads the document unless a save is in progress. Only a non-null
    /// Document is copied into base.Document, so clearing Document leaves the displayed content in
    /// place.
    /// </summary>
    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);

        if (e.Property == RtfTextProperty)
        {
            if (this.Document == null)
                        Document = base.Document;

            this.LoadRTFTextIntoControl((string)e.NewValue);
        }
        else if (e.Property == DocumentProperty)
        {
            if (e.NewValue != null)
            {
                var doc = e.NewValue as FlowDocument;
                base.Document = doc;
            }
        }
    }
    #endregion

    /// <summary>
    /// With a PropertyChanged trigger, each edit pushes the document to the bound source at once;
    /// other triggers wait for LostFocus. RtfText is saved on every edit either way.
    /// </summary>
    private void BindableRichTextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
    {
      var binding = System.Windows.Data.BindingOperations.GetBinding(this, DocumentProperty);
      if(binding != null)
      {
        if(binding.UpdateSourceTrigger == UpdateSourceTrigger.PropertyChanged)
        {
          BindingOperations.GetBindingExpression(this, DocumentProperty).UpdateSource();
        }
      }

      this.SaveRTFTextFromControl();
    }

    private string _defaultFlowDocument;
    /// <summary>
    /// A snapshot of the base document as first loaded; LostFocus compares against it to tell
    /// whether the content has changed.
    /// </summary>
    private void BindableRichTextBox_Loaded(object sender, RoutedEventArgs e)
    {
      _defaultFlowDocument = FlowDocumentConverter.SerializeFlowDocument(base.Document);
      this._inLostFocus = false;

      // Attached here and detached in Unloaded, so a control that is loaded again doesn't handle
      // each event twice.
      PreviewDragEnter += BindableRichTextBox_PreviewDragEnter;
      PreviewDragOver += BindableRichTextBox_PreviewDragOver;
      PreviewDrop += BindableRichTextBox_PreviewDrop;

      this.LostFocus += BindableRichTextBox_LostFocus;
      TextChanged += BindableRichTextBox_TextChanged;
    }

    private void BindableRichTextBox_Unloaded(object sender, RoutedEventArgs e)
    {
      PreviewDragEnter -= BindableRichTextBox_PreviewDragEnter;
      PreviewDragOver -= BindableRichTextBox_PreviewDragOver;
      PreviewDrop -= BindableRichTextBox_PreviewDrop;

      LostFocus -= BindableRichTextBox_LostFocus;
      TextChanged -= BindableRichTextBox_TextChanged;
      _inLostFocus = true;
      // A bound Document is left alone, so the binding and its source keep the document.
      if (BindingOperations.GetBinding(this, DocumentProperty) == null)
        this.Document = null;
    }
    /// <summary>
    /// Announcing Copy for file drops lets them reach PreviewDrop.
    /// </summary>
    private void BindableRichTextBox_PreviewDragOver(object sender, DragEventArgs a)
    {
      if (a.Data.GetDataPresent(DataFormats.FileDrop))
      {
        a.Effects = DragDropEffects.Copy;
        a.Handled = true;
      }
    }

    private void BindableRichTextBox_PreviewDragEnter(object sender, DragEventArgs a)
    {
      if (a.Data.GetDataPresent(DataFormats.FileDrop))
      {
        a.Effects = DragDropEffects.Copy;
        a.Handled = true;
      }
    }

    private bool _inLostFocus;
    /// <summary>
    /// If Document was never set but the base document differs from the Loaded snapshot, the base
    /// document is promoted into Document so a binding can see it. Default and LostFocus triggers
    /// push the source here, mirroring the PropertyChanged case in TextChanged. RtfText is saved
    /// last.
    /// </summary>
    private void BindableRichTextBox_LostFocus(object sender, RoutedEventArgs e)
    {
      this._inLostFocus = true;

      FlowDocument doc = (FlowDocument)this.GetValue(DocumentProperty);

      if (this.Document == null && base.Document != null)
      {
        if (FlowDocumentConverter.SerializeFlowDocument(base.Document) != _defaultFlowDocument)
          this.Document = base.Document;
      }

      var binding = BindingOperations.GetBinding(this, DocumentProperty);
      if (binding != null)
      {
        if (binding.UpdateSourceTrigger == UpdateSourceTrigger.Default || binding.UpdateSourceTrigger == UpdateSourceTrigger.LostFocus)
        {
          BindingOperations.GetBindingExpression(this, DocumentProperty).UpdateSource();
        }
      }
      this.SaveRTFTextFromControl();
      this._inLostFocus = false;
    }
    public new FlowDocument Document
    {
        get { return this.GetValue(DocumentProperty) as FlowDocument; }
        set { this.SetValue(DocumentProperty, value); }
    }
    public static readonly DependencyProperty DocumentProperty = DependencyProperty.Register("Document", typeof(FlowDocument), typeof(BindableRichTextBox)); 

    #region External Methods
    /// <summary>
    /// Does nothing while a save is setting RtfText. The format is chosen from the trimmed text: a
    /// leading {\rtf1 loads RTF, a leading &lt;Flow loads XAML, and anything else loads as plain
    /// text, so "  Hello" becomes one line. Document must already be set.
    /// </summary>
    public void LoadRTFTextIntoControl(string text)
    {
      if (_doNotLoadRtfTextIntoControl) 
        return;

      if (text == null || text.Length == 0)
        text = emptyRtf;

      using(MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(text?? "")))
      {
        TextRange tr = new TextRange(this.Document.ContentStart, this.Document.ContentEnd);
        string s = text.Trim();

        this._doNotSaveRtfTextFromControl = true;

        if (s.StartsWith("{\\rtf1"))
        {
          if(tr.CanLoad(DataFormats.Rtf))
            tr.Load(stream, DataFormats.Rtf);
        }
        else if(s.StartsWith("<Flow"))
        {
          if (tr.CanLoad(DataFormats.Xaml))
            tr.Load(stream, DataFormats.Xaml);
        }
        else
        {
          if (tr.CanLoad(DataFormats.Text))
            tr.Load(stream, DataFormats.Text);  // If we got text instead of rtf/xaml...
        }
        this._doNotSaveRtfTextFromControl = false;
      }
    }

    /// <summary>
    /// Nothing is saved while a load is running or before a Document exists.
    /// </summary>
    public void SaveRTFTextFromControl()
    {
      if (_doNotSaveRtfTextFromControl) return;
      if (this.Document == null) return;
      TextRange tr = new TextRange(this.Document.ContentStart, this.Document.ContentEnd);
      if (tr == null)
        return;
      this.SaveTextRangeAsRtf(tr);
    }

    /// <summary>
    /// The saved RTF bytes are decoded as UTF-8 into RtfText while loading is blocked.
    /// </summary>
    private void SaveTextRangeAsRtf(TextRange content)
    {
      this._doNotLoadRtfTextIntoControl = true;

      if (content != null && this.IsRangeEmpty(content) && this.ReturnEmptyText)
        this.SetValue(RtfTextProperty, string.Empty);
      else if (content != null && content.CanSave(DataFormats.Rtf))
        using (MemoryStream stream = new MemoryStream())
        {
          content.Save(stream, DataFormats.Rtf);
          stream.Seek(0, SeekOrigin.Begin);
          byte[] buffer = new Byte[stream.Length];
          stream.Read(buffer, 0, (int)stream.Length);
          this.SetValue(RtfTextProperty, Encoding.UTF8.GetString(buffer));
        }
      this._doNotLoadRtfTextIntoControl = false;
    }

    /// <summary>
    /// Whitespace counts as empty: a document holding only spaces and line breaks returns true.
    /// </summary>
    private bool IsRangeEmpty(TextRange content)
    {
      if (content.IsEmpty)
        return true;
      else
        return (content.Text ?? "").Trim().Length == 0;
    }
    #endregion


    #region ScreenPointToTextPointer

    /// <summary>
    /// Finds the text range at the point through the document's automation text pattern and uses
    /// its text length as a character index. GetPositionAtOffset also counts element boundaries, so
    /// the loop moves the pointer by the gap between the wanted and reached text length, at most
    /// ten times. For example, if index 12 lands where only 10 characters precede the pointer, it
    /// moves 2 symbols forward and checks again.
    /// </summary>
    private TextPointer ScreenPointToTextPointer(FlowDocument document, Point screenPoint)
    {
      // Locate the point in the paragraph.
      var provider = new DocumentAutomationPeer(document);
      var textProvider = provider.GetPattern(PatternInterface.Text)
                                  as System.Windows.Automation.Provider.ITextProvider;
      var range = textProvider.RangeFromPoint(screenPoint);
      range.MoveEndpointByUnit(System.Windows.Automation.Text.TextPatternRangeEndpoint.Start, System.Windows.Automation.Text.TextUnit.Document, -1);
      int characterIndex = range.GetText(int.MaxValue).Length;

      // Convert the point to a TextPointer and insert the caret.
      TextPointer caretPointer = document.ContentStart.GetPositionAtOffset(characterIndex);
      for (int i = 0; i < 10; i++)
      {
        int currentCharIndex = characterIndex - new TextRange(document.ContentStart, caretPointer).Text.Length;
        if (currentCharIndex == 0)
        {
          break;
        }
        caretPointer = caretPointer.GetPositionAtOffset(currentCharIndex);
      }
      return caretPointer;
    }
    #endregion

  }
}
