/*
 * Groups four settable strings: NS3459ID, CodeRevision, CodeName and NS3459Number.
 */
namespace Qualeria.Calculation.Common.Interfaces
{
    public interface IHaveNS3459ID
    {
        string NS3459ID { get; set; }

        string CodeRevision { get; set; }

        string CodeName { get; set; }

        string NS3459Number { get; set; }
    }
}
