using System.Collections.Generic;

namespace Qualeria.Integration.Registers.Cvr
{
    public enum CvrCountry
    {
        NO,
        DK
    }

    /// <summary>
    /// The member name is the query key sent to the CVR service.
    /// </summary>
    public enum CvrSearchType
    {
        name
    }

    public class CvrResult
    {
        public int vat { get; set; }
        public string name { get; set; }
        public List<CvrOwners> owners { get; set; }
    }
}
