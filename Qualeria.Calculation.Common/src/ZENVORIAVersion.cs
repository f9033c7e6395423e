/*
 * Holds an assembly version string and an integer database version, with no behaviour.
 */
namespace Qualeria.Calculation.Common
{
    public class ZENVORIAVersion
    {
        public string AssemblyVersion { get; set; }
        public int DatabaseVersion { get; set; }
    }
}
