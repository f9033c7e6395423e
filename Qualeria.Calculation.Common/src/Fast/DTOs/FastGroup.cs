using Qualeria.Calculation.Common.Interfaces;

namespace Qualeria.Calculation.Common.Fast.DTOs
{
    public class FastGroup : FastItemWithNumber, IGroup
    {
        // Denne er ment å settes i gui og er ikke mapped.
        public bool IsAcceptedChange { get; set; }

        public bool IsRejectedButDoneChange => ChangeStatus == 5;
        public int ChangeStatus { get; set; }

        public bool HaveMilestone => false;

        public string MilestoneName => null;
        public FastGroup() : base('G')
        {
        }
    }
}
