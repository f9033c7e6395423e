using System.Collections.Generic;

namespace Qualeria.Calculation.Common.Dtos
{
    /// <summary>
    /// Data-transfer-object för en markup-post
    /// </summary>
    public class MarkupItemDto
    {
        /// <summary>
        /// Det unika menu-number som kopplar ihop en MarkupItemDto med ett MenuItem
        /// </summary>
        public string ZenvoriaMenuItemNumber { get; set; }

        /// <summary>
        /// Benämning av kapitlet / byggdelen / vånings-nivån
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Nummer för kapitlet / byggdelen
        /// </summary>
        public string Number { get; set; }

        /// <summary>
        /// Nivån i strukturen (0=kapitel, 1=byggdel, 2=vånings-nivå)
        /// </summary>
        public int Level { get; set; }

        public decimal Price { get; set; }
        
        public decimal PricePieceWork { get; set; }

        public double SocialCostFactor { get; set; }
        public double SocialAndDirecCostFactor { get; set; }

        /// <summary>
        /// Ordlista med markupper per resurstyp
        /// </summary>
        public Dictionary<string, ResourceTypeMarkupDto> Markups { get; set; }

        /// <summary>
        /// Löneberäknings-inställningar som är specifika för detta menu-item
        /// </summary>
        public SalaryCalculatorSettingsDto SalaryCalculatorSettingsData { get; set; }

        public MarkupItemDto() {
            Markups = new Dictionary<string, ResourceTypeMarkupDto>();
        }


        /// <summary>
        /// Skapar en tom MarkupItemDto för ett menu-item som saknar markups
        /// </summary>
        public static MarkupItemDto CreateEmptyMarkup(string zenvoriaMenuItemNumber, string name, string number, int level)
        {
            return new MarkupItemDto
            {
                ZenvoriaMenuItemNumber = zenvoriaMenuItemNumber,
                Name = name,
                Number = number,
                Level = level,
                Price = 0,
                PricePieceWork = 0,
                SocialCostFactor = 0,
                SocialAndDirecCostFactor = 0,
            };
        }
    }
}
