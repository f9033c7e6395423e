namespace Qualeria.Calculation.Common.Contact.Interfaces
{
    public interface IContact
    {
        string EMail { get; set; }
    }
}
