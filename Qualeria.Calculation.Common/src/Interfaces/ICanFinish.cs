/*
 * Declares one settable flag, IsFinished, for items that can be finished.
 */
namespace Qualeria.Calculation.Common.Interfaces
{
    public interface ICanFinish
    {
        bool IsFinished { get; set; }
    }
}
