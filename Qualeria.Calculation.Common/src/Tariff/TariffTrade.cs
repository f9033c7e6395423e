namespace Qualeria.Calculation.Common.Tariff
{
    public enum TariffTrade
    {
        /// <summary>
        /// Tømrer
        /// </summary>
        Carpenter,

        /// <summary>
        /// Elektro
        /// </summary>
        Electro,

        /// <summary>
        /// VVS(Rørlegger)
        /// </summary>
        Vvs
    }
}
