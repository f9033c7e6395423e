/*
 * Two small interfaces, each exposing one read-only sent flag.
 */
using System;

namespace Qualeria.Calculation.Common.Interfaces
{
    public interface ITender
    {
        Boolean IsSentCandidate { get; }
    }

    public interface ITenderPost
    {
        Boolean IsSent { get; }
    }
}
