/*
 * Returns an empty string for every key, without doing any lookup.
 */
namespace Qualeria.Calculation.Common
{
    public class LocalizationResourceFactory
    {
        public static string Get(string key)
        {
            return string.Empty;
        }
    }

}
