/*
 * Data holder for one unit record: its number, name, two code objects and links.
 */
namespace Qualeria.Integration.Registers.BrReg
{
    public class Enhet
    {
        public string organisasjonsnummer { get; set; }
        public string navn { get; set; }
        public Naeringskode1 naeringskode1 { get; set; }
        public InstitusjonellSektorkode institusjonellSektorkode { get; set; }
        public Links _links { get; set; }
    }
}
