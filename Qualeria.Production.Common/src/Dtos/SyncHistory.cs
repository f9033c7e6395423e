using System;

namespace Qualeria.Production.Common.Dtos
{
    public class SyncHistory
    {
        /// <summary>
        /// Id of the synchronized project
        /// </summary>
        public Guid ProjectId { get; set; }


        public DateTime LastSync { get; set; }
    }
}
