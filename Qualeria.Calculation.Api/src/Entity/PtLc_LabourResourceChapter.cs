/*
 * Entity class for a chapter string attached to a labour resource: PtLc_Lr_ID holds the Guid key
 * of the PtLr_LabourResource reached through the navigation property.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Data.SqlClient;
using System.Data.Common;
using Qualeria.Production.Common;
using Qualeria.Calculation.Common;
using System.Linq.Expressions;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using Qualeria.Utilities;

namespace Qualeria.Calculation.Api.Entity
{
    public class PtLc_LabourResourceChapter
    {
        public System.Guid PtLc_ID { get; set; }
        public System.Guid PtLc_Lr_ID { get; set; }
        public string PtLc_Chapter { get; set; }
    
        public virtual PtLr_LabourResource PtLr_LabourResource { get; set; }
    }
}
