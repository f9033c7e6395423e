/*
 * Holds the result of checking a customer id: the decoded customer and organisation numbers, the
 * id itself, and whether the check passed.
 */
namespace ZendaRa.Tools
{
    public class CustomerIdInfo
    {
        public string CustomerNumber;
        public string OrgNumber;
        public bool CustomerIdOk;
        public string CustomerId;

        public CustomerIdInfo()
        {
            this.CustomerNumber = "";
            this.OrgNumber = "";
            this.CustomerId = "";
            this.CustomerIdOk = false;
        }
    }
}
