/*
 * Exposes a read-only Name, the only member this interface declares.
 */
namespace Qualeria.Utilities.Interfaces
{
    public interface INameAndID
    {
        string Name { get; }
    }
}
