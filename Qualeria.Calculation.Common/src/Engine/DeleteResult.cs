namespace Qualeria.Calculation.Common.Engine
{
    /// <summary>
    /// DeleteResult
    /// </summary>
    public class DeleteResult
    {
        /// <summary>
        /// Denotes a success of not.
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// Denotes the reason why its denied to delete the item
        /// </summary>
        public DeleteResultReason Reason { get; set; }
    }
}
