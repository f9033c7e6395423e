/*
 * Declares IContact as an interface with no members.
 */
namespace Qualeria.Calculation.Common.Contact.Interfaces
{
    public interface IContact
    {
    }
}
