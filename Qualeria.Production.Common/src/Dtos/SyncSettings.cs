using System;
using System.Collections.Generic;

namespace Qualeria.Production.Common.Dtos
{
    public class SyncSettings
    {
        public Guid Id { get; set; }

        /// <summary>
        /// Id of linked production
        /// </summary>
        public Guid ProductionId { get; set; }

        /// <summary>
        /// Dato til brug for automatisk opdatering af fremdrift. Dagens dato - N kan gemmes her, alternativt, senest opdateret dato
        /// </summary>
        public SyncHistory LastSync { get; set; }

        /// <summary>
        /// List over skabeloner
        /// </summary>
        public List<ActivityTemplate> Templates { get; set; }
    }
}
