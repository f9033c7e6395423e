/*
 * An Entity Framework 6 database-first context: it opens the connection named "Entities" in the
 * application config, exposes one queryable DbSet per mapped table, and wraps the store function
 * CheckTargetAccess so it can be called from C# or composed into LINQ queries. The entity model is
 * read from the mapping metadata in that connection string, not built from the classes. Calls go
 * through the DbSets or CheckTargetAccess, and changes are saved through the inherited DbContext
 * members. The class is partial, so other declarations can add members to the same context.
 */
using System;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq;

namespace Qualeria.Calculation.Api.Entity
{
    public partial class Entities : DbContext
    {
        /// <summary>
        /// The "name=" form makes EF look the connection string up by name in config and throw if
        /// it is missing, instead of falling back to a database name inferred by convention.
        /// </summary>
        public Entities()
            : base("name=Entities")
        {
        }

        /// <summary>
        /// EF calls this only when it builds the model by Code First conventions; a context loaded
        /// from mapping metadata never reaches it.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Throwing here makes any attempt to use this context in Code First mode fail at once
            // rather than build a model that doesn't match the database.
            throw new UnintentionalCodeFirstException();
        }
    
        /// <summary>
        /// Each property exposes one mapped entity set for querying, adding and removing; they are
        /// virtual so a subclass or test double can replace them.
        /// </summary>
        public virtual DbSet<Ca_Calculation> Ca_Calculation { get; set; }
        public virtual DbSet<FXDl_DocumentLink> FXDl_DocumentLink { get; set; }
        public virtual DbSet<FXDo_Document> FXDo_Document { get; set; }
        public virtual DbSet<FXDt_DocumentTag> FXDt_DocumentTag { get; set; }
        public virtual DbSet<FXDv_DocumentVersion> FXDv_DocumentVersion { get; set; }
        public virtual DbSet<Ca_NobbDoc> Ca_NobbDoc { get; set; }
        public virtual DbSet<Ca_NobbLink> Ca_NobbLink { get; set; }
        public virtual DbSet<Ca_AssignedTag> Ca_AssignedTag { get; set; }
        public virtual DbSet<Ca_SelectedTag> Ca_SelectedTag { get; set; }
        public virtual DbSet<Ca_Tag> Ca_Tag { get; set; }
        public virtual DbSet<Ca_TagGroup> Ca_TagGroup { get; set; }
        public virtual DbSet<AUAu_Authentication> AUAu_Authentication { get; set; }
        public virtual DbSet<AUUs_User> AUUs_User { get; set; }
        public virtual DbSet<AUPr_Product> AUPr_Product { get; set; }
        public virtual DbSet<AURo_Role> AURo_Role { get; set; }
        public virtual DbSet<FXPr_Project> FXPr_Project { get; set; }
        public virtual DbSet<Ca_CalculationProject> Ca_CalculationProject { get; set; }
        public virtual DbSet<FXCt_Contact> FXCt_Contact { get; set; }
        public virtual DbSet<Ca_CalculationItem> Ca_CalculationItem { get; set; }
        /// <summary>
        /// The set name here is plural while the entity type is singular, so LINQ code must use
        /// EdgesAndItems, not the type name.
        /// </summary>
        public virtual DbSet<EdgesAndItem> EdgesAndItems { get; set; }
        public virtual DbSet<Ca_CalculationDirectEdge> Ca_CalculationDirectEdge { get; set; }
        public virtual DbSet<FXLv_LookupValue> FXLv_LookupValue { get; set; }
        public virtual DbSet<AURa_RoleAuthorization> AURa_RoleAuthorization { get; set; }
        public virtual DbSet<AUAz_Authorization> AUAz_Authorization { get; set; }
        public virtual DbSet<FXTc_TxTextcontrol> FXTc_TxTextcontrol { get; set; }
        public virtual DbSet<Pr_ChangeItem> Pr_ChangeItem { get; set; }
        public virtual DbSet<Pr_GanttGroup> Pr_GanttGroup { get; set; }
        public virtual DbSet<Pr_GanttItem> Pr_GanttItem { get; set; }
        public virtual DbSet<Pr_GanttProject> Pr_GanttProject { get; set; }
        public virtual DbSet<Pr_GanttReference> Pr_GanttReference { get; set; }
        public virtual DbSet<Pr_HourRegistration> Pr_HourRegistration { get; set; }
        public virtual DbSet<Pr_Invoice> Pr_Invoice { get; set; }
        public virtual DbSet<Pr_InvoiceDraft> Pr_InvoiceDraft { get; set; }
        public virtual DbSet<Pr_InvoiceLine> Pr_InvoiceLine { get; set; }
        public virtual DbSet<Pr_ItemProgress> Pr_ItemProgress { get; set; }
        public virtual DbSet<Pr_Period> Pr_Period { get; set; }
        public virtual DbSet<Pr_Production> Pr_Production { get; set; }
        public virtual DbSet<Pr_ProductionItem> Pr_ProductionItem { get; set; }
        public virtual DbSet<Pr_Subcontractor> Pr_Subcontractor { get; set; }
        public virtual DbSet<Pr_SyncTemplate> Pr_SyncTemplate { get; set; }
        public virtual DbSet<PtFi_FinalInvoice> PtFi_FinalInvoice { get; set; }
        public virtual DbSet<PtLc_LabourResourceChapter> PtLc_LabourResourceChapter { get; set; }
        public virtual DbSet<PtLr_LabourResource> PtLr_LabourResource { get; set; }
        public virtual DbSet<PtPl_ProductionLabour> PtPl_ProductionLabour { get; set; }
        public virtual DbSet<PtPp_ProductionPeriod> PtPp_ProductionPeriod { get; set; }
        public virtual DbSet<PtPr_Production> PtPr_Production { get; set; }
        public virtual DbSet<PtPw_PeriodWorkPackageProgress> PtPw_PeriodWorkPackageProgress { get; set; }
        public virtual DbSet<PtWd_WorkPackageDetail> PtWd_WorkPackageDetail { get; set; }
        public virtual DbSet<PtWh_WorkHoursPerDay> PtWh_WorkHoursPerDay { get; set; }
        public virtual DbSet<PtWp_WorkPackage> PtWp_WorkPackage { get; set; }
        public virtual DbSet<PtWW_WorkPackageDependency> PtWW_WorkPackageDependency { get; set; }

        /// <summary>
        /// The attribute maps this method to the function in the "Entities" model namespace, so
        /// inside a LINQ query it becomes a call to that function instead of running as C#.
        /// </summary>
        [DbFunction("Entities", "CheckTargetAccess")]
        public virtual IQueryable<CheckTargetAccess_Result> CheckTargetAccess(Nullable<System.Guid> authenticationId, Nullable<System.Guid> targetId)
        {
            // A null id still gets a parameter with type Guid and no value, so the function
            // receives a typed null; for example CheckTargetAccess(someId, null) passes someId and
            // a null targetId.
            var authenticationIdParameter = authenticationId.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("authenticationId", authenticationId) :
                new System.Data.Entity.Core.Objects.ObjectParameter("authenticationId", typeof(System.Guid));
    
            var targetIdParameter = targetId.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("targetId", targetId) :
                new System.Data.Entity.Core.Objects.ObjectParameter("targetId", typeof(System.Guid));
    
            // The Entity SQL parameter names must match the ObjectParameter names above; the query
            // is deferred and runs only when the result is enumerated.
            return ((System.Data.Entity.Infrastructure.IObjectContextAdapter)this).ObjectContext.CreateQuery<CheckTargetAccess_Result>("[Entities].[CheckTargetAccess](@authenticationId, @targetId)", authenticationIdParameter, targetIdParameter);
        }

    }
}
