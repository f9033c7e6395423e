namespace WPF
{
    /// <summary>
    /// Placeholder entry of a selection list that stands for "nothing selected"; IsNullConverter
    /// treats it as empty when asked to.
    /// </summary>
    public class NotSelectedListItem
    {
    }
}
