/*
 * Declares an empty interface for database settings, with no members.
 */
namespace Qualeria.Calculation.Common.Interfaces
{
    public interface IDatabaseSettings
    {
    }
}
