namespace Qualeria.Calculation.Common.Interfaces
{
    /// <summary>
    /// The state of a change group (IGroup.ChangeStatus, stored as an int). 5 is a rejected change
    /// that is done anyway (FastGroup.IsRejectedButDoneChange).
    /// </summary>
    public enum ChangeStatus
    {
        None = 0,
        Added = 1,
        Deleted = 2,
        Changed = 3,
        RejectedChange = 4,
        OldVersionForChanged = 5,
        Done = 6,
        DoneCanceled = 7
    }
}
