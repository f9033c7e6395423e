using System;

namespace Qualeria.Production.Common.Dtos
{
    public abstract class SyncTemplate
    {
        public Guid Id { get; set; }

        /// <summary>
        /// Er en reference til id på den tilhørende Production
        /// </summary>
        public Guid ProductionId { get; set; }

        public string Level1Number { get; set; }

        public string Level2Number { get; set; }

        public string Level3Number { get; set; }

        public Guid? ItemId { get; set; }
        public SyncTemplateType Type { get; set; }
    }
}
