namespace Qualeria.Calculation.Common
{
    /// <summary>
    /// A code with its display text, e.g. a building part or a chapter.
    /// </summary>
    public class CodeNameItem
    {
        public string Code { get; set; }

        public string Text { get; set; }
    }
}
