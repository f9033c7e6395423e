namespace Qualeria.Utilities.Interfaces
{
    /// <summary>
    /// A control whose rights come from an ICRUD access object.
    /// </summary>
    public interface IAccessRightControl
    {
        ICRUD Access { get; set; }
    }
}
