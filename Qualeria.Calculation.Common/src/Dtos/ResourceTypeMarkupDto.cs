namespace Qualeria.Calculation.Common.Dtos
{
    /// <summary>
    /// Data-transfer-objekt för en resurstyps?markup
    /// </summary>
    public class ResourceTypeMarkupDto
    {
        /// <summary>
        /// Resurstypens typ (som int)
        /// </summary>
        public int Kind { get; set; }

        /// <summary>
        /// Markup-värdet för denna resurstyp
        /// </summary>
        public double Markup { get; set; }
    }
}
