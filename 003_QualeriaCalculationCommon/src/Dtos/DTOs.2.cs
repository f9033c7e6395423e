namespace Qualeria.Calculation.Common.Dtos
{
    public class ProjectListItemDto
    {
        public System.Guid Id { get; set; }
        public string Name { get; set; }
        public string Number { get; set; }
    }
}
