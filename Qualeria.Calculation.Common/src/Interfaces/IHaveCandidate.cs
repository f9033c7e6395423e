/*
 * Exposes a settable candidate ID and a read-only candidate contact ID, both nullable.
 */
using System;

namespace Qualeria.Calculation.Common.Interfaces
{
    public interface IHaveCandidate
    {
        public Guid? CandidateID { get; set; }
        public Guid? CandidateContactID { get; }
    }
}
