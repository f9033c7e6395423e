namespace Qualeria.Calculation.Common.Interfaces
{
    public interface IHaveRate
    {
        /// <summary>
        /// Rate can be set directly using this setter
        /// </summary>
        double Rate { get; set; }

        bool CanEditRate { get; }

        bool OverrideAdvancedProfitRate { get; set; }
    }
}
