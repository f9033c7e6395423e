using Qualeria.Calculation.Common.Interfaces;

namespace Qualeria.Calculation.Common.Dtos
{
    /// <summary>
    ///     A group ('G') of elements and posts (twin of FastGroup).
    /// </summary>
    public class Group : ItemWithNumber, IGroup
    {
        public bool IsAcceptedChange { get; set; }

        public bool IsRejectedButDoneChange => ChangeStatus == 5;

        public int ChangeStatus { get; set; }

        public Group() : base('G')
        {
        }
    }
}
