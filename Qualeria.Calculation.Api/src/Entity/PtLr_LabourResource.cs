/*
 * Holds one labour resource row: name, description, cost and sales rates, an external-labour flag,
 * an optional contact and an optional cloud user id. Its navigation collections reach the chapters
 * it belongs to, its production labour assignments and its daily work-hour rows. They are virtual
 * so EF can lazy-load them through proxies.
 */
using System;
using System.Collections.Generic;

namespace Qualeria.Calculation.Api.Entity
{
    public partial class PtLr_LabourResource
    {
        /// <summary>
        /// Starting the collections as empty sets lets code add related rows to a new, unsaved
        /// resource without a null check.
        /// </summary>
        public PtLr_LabourResource()
        {
            this.PtLc_LabourResourceChapter = new HashSet<PtLc_LabourResourceChapter>();
            this.PtPl_ProductionLabour = new HashSet<PtPl_ProductionLabour>();
            this.PtWh_WorkHoursPerDay = new HashSet<PtWh_WorkHoursPerDay>();
        }
    
        public System.Guid PtLr_ID { get; set; }
        public string PtLr_Name { get; set; }
        public decimal PtLr_Rate { get; set; }
        public bool PtLr_IsExternalLabour { get; set; }
        public string PtLr_Description { get; set; }
        public decimal PtLr_SalesRate { get; set; }
        /// <summary>
        /// This is nullable, so a resource can exist without a contact, and then FXCt_Contact stays
        /// null.
        /// </summary>
        public Nullable<System.Guid> PtLr_Contact_ID { get; set; }
    
        public virtual FXCt_Contact FXCt_Contact { get; set; }
        public virtual ICollection<PtLc_LabourResourceChapter> PtLc_LabourResourceChapter { get; set; }
        public virtual ICollection<PtPl_ProductionLabour> PtPl_ProductionLabour { get; set; }
        public virtual ICollection<PtWh_WorkHoursPerDay> PtWh_WorkHoursPerDay { get; set; }

        public Guid? PtLr_CloudUser_ID { get; set; }
    }
}
