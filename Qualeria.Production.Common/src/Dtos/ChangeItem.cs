/*
 * Holds one change in a production: its ids, number, name and description, the dates it was
 * created, sent, notified and due a reply, its status and its details.
 */
using System;

namespace Qualeria.Production.Common.Dtos
{
    public class ChangeItem
    {
        public Guid Id { get; set; }

        public Guid ProductionId { get; set; }

        /// <summary>
        /// The Id of the calculation item the change concerns
        /// </summary>
        public Guid ItemId { get; set; }

        public Guid? ContactId { get; set; }

        public int Number { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public DateTime CreatedDate { get; set; }

        public DateTime? SentDate { get; set; }

        public DateTime? NotificationSentDate { get; set; }

        public DateTime? ReplyDueDate { get; set; }

        public ChangeStatus Status { get; set; }

        public ChangeDetails Details { get; set; }
    }
}
