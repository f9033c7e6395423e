using System;

namespace Qualeria.Production.Common.Dtos
{
    public class ActivityTemplate : SyncTemplate
    {
        /// <summary>
        /// Skabelon til timeregistrering på aktiviteter i skyen
        /// </summary>
        public ActivityTemplate()
        {
            Id = Guid.NewGuid();
            Type = SyncTemplateType.HourRegistrationCloudActivity;
        }
    }
}
