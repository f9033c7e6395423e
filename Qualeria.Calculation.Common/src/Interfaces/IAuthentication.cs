namespace Qualeria.Calculation.Common.Interfaces
{
    /// <summary>
    /// The signed-in user's authentication.
    /// </summary>
    public interface IAuthentication
    {
    }
}
