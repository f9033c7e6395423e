namespace Qualeria.Integration.Registers.Mappers
{
    public static class UnitExtensions
    {
        /// <summary>
        /// Normalises a unit so that mappings match whatever way the unit was written: trimmed, lower case,
        /// and superscript powers as plain digits ("M²" and "m2" both become "m2").
        /// </summary>
        public static string TransformUnit(this string unit)
        {
            return unit?.Trim().ToLowerInvariant().Replace("²", "2").Replace("³", "3");
        }
    }
}
