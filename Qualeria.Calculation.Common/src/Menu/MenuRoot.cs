/*
 * Closes the generic menu root base over MenuItem and adds no members of its own.
 */
using Qualeria.Calculation.Common.Menu;

namespace Qualeria.Calculation.Common.Menu
{
    public class MenuRoot : MenuRootBase<MenuItem>
    {
    }
}
