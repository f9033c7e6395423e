/*
 * Carries an integer ID with a category and text. The parameterless constructor leaves all three
 * at their defaults, while the other constructor sets them directly.
 */
namespace Qualeria.Production.Common.Dtos
{
    public class ChangeNotificationValue
    {
        public int ID { get; set; }

        public string Category { get; set; }

        public string Text { get; set; } 
        
        public ChangeNotificationValue()
        {

        }

        public ChangeNotificationValue(int id, string category, string text)
        {
            this.ID = id;
            this.Category = category;
            this.Text = text;
        }
    }
}
