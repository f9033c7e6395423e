/*
 * Declares an empty RtfHelper class with no members.
 */
using Qualeria.Calculation.Common;

namespace Qualeria.Calculation.Common
{
    public class RtfHelper
    {
    }
}
