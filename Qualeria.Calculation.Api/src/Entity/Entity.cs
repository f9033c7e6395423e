/*
 * Declares plain data classes: one flat row type, EdgesAndItem, that joins a source-to-target edge
 * with the target's fields, and keyed classes for contacts, documents, lookup values, projects,
 * text documents and production records. No class holds logic, and values enter and leave only
 * through public auto-properties. Relations appear twice, once as Guid key properties and once as
 * virtual navigation properties, and nothing here keeps the two in agreement. Constructors, where
 * present, only set each collection navigation to an empty HashSet, so callers can add to it at
 * once; single-reference navigations start out null.
 */
using System;
using System.Collections.Generic;

namespace Qualeria.Calculation.Api.Entity
{
    /// <summary>
    /// One flat row per edge: the Source fields carry only the source's id, type and name, while
    /// the Target fields carry the whole target record, so one instance describes one child under
    /// one parent at depth EdgeLevel.
    /// </summary>
    public class EdgesAndItem
    {
        public System.Guid ID { get; set; }
        public System.Guid CalculationID { get; set; }
        /// <summary>
        /// Nullable, so a row with no order (null) stays distinct from one ordered at 0.
        /// </summary>
        public Nullable<int> Order { get; set; }
        /// <summary>
        /// Quantity is a plain double that defaults to 0, while its amendment, Zenvoria and tariff
        /// variants are nullable; QuantityString is separate text that this class never parses or
        /// keeps in step with Quantity.
        /// </summary>
        public double Quantity { get; set; }
        public Nullable<double> QuantityAmendment { get; set; }
        public Nullable<double> QuantityZenvoria { get; set; }
        public Nullable<double> QuantityTariff { get; set; }
        public string QuantityString { get; set; }
        /// <summary>
        /// Arithmetic on these nullable doubles is lifted, so a null operand makes the result null:
        /// with FullCost null, FullCost * 2 is null, not 0.
        /// </summary>
        public Nullable<double> FullCost { get; set; }
        /// <summary>
        /// Nothing in this class derives a Unit value from its total or from Quantity; each pair is
        /// filled independently by whoever sets them.
        /// </summary>
        public Nullable<double> UnitFullCost { get; set; }
        public Nullable<double> Consumption { get; set; }
        public Nullable<double> TimeConsumptionGross { get; set; }
        public Nullable<double> UnitTimeConsumptionGross { get; set; }
        public Nullable<double> SalesPrice { get; set; }
        public Nullable<double> UnitSalesPrice { get; set; }
        /// <summary>
        /// Factor is a float while its neighbours are doubles; widening is implicit but not exact,
        /// so 0.1f read as a double is 0.10000000149011612, and narrowing back needs an explicit
        /// cast.
        /// </summary>
        public Nullable<float> Factor { get; set; }
        public string TariffData { get; set; }
        public int EdgeLevel { get; set; }
        public System.Guid SourceID { get; set; }
        public string SourceItemType { get; set; }
        public string SourceName { get; set; }
        public System.Guid TargetID { get; set; }
        public string TargetItemType { get; set; }
        public string TargetName { get; set; }
        public string TargetDescription { get; set; }
        public string TargetUnit { get; set; }
        public double TargetRate { get; set; }
        /// <summary>
        /// A three-state flag; a bool? cannot be tested directly in an if, so callers write
        /// TargetIsTemplate == true, which treats null as false.
        /// </summary>
        public Nullable<bool> TargetIsTemplate { get; set; }
        public string TargetNumber { get; set; }
        public string TargetCode { get; set; }
        public string TargetCodeType { get; set; }
        public string TargetDimension { get; set; }
        public string TargetNumberDetails { get; set; }
        public string TargetCodeUserSelection { get; set; }
        /// <summary>
        /// Plain bool that defaults to false; TargetDefaultOptional below is a separate nullable
        /// flag and is not tied to this one.
        /// </summary>
        public bool TargetOptional { get; set; }
        public Nullable<double> TargetProfit { get; set; }
        public string TargetInternalComment { get; set; }
        public string TargetExternalComment { get; set; }
        public string TargetUserDescription { get; set; }
        public Nullable<int> TargetInOutCode { get; set; }
        public Nullable<System.Guid> TargetOriginID { get; set; }
        public Nullable<bool> TargetOriginIsPriceBank { get; set; }
        public string TargetNS3459ID { get; set; }
        public string TargetCodeRevision { get; set; }
        public string TargetCodeName { get; set; }
        public string TargetCustomIdentifier { get; set; }
        public string TargetArticleNumber { get; set; }
        public Nullable<int> TargetKind { get; set; }
        public Nullable<bool> TargetIsPrecut { get; set; }
        public Nullable<double> TargetPrecutPercent { get; set; }
        public Nullable<double> TargetPrecutLength { get; set; }
        public Nullable<System.Guid> TargetArticleID { get; set; }
        public Nullable<System.Guid> TargetSupplierID { get; set; }
        public string TargetSupplierName { get; set; }
        public Nullable<System.Guid> TargetCandidateId { get; set; }
        public Nullable<System.Guid> TargetCandidateContactID { get; set; }
        public bool TargetIsFinished { get; set; }
        public string TargetBuildingPartNumber { get; set; }
        public string TargetTradeNr { get; set; }
        public Nullable<bool> TargetOverrideAdvancedProfitRate { get; set; }
        public Nullable<System.Guid> TargetBuildingTypeID { get; set; }
        public Nullable<int> TargetItemSubType { get; set; }
        public string TargetFireClass { get; set; }
        public Nullable<double> TargetUValue { get; set; }
        public string TargetIfcDrawingID { get; set; }
        public string TargetIfcDrawingType { get; set; }
        public string TargetIfcReference { get; set; }
        public Nullable<bool> TargetVATExemption { get; set; }

        public Nullable<double> QuantityDelta { get; set; }
        public string TargetNS3459Number { get; set; }
        public string TargetNS8360ID { get; set; }
        /// <summary>
        /// Non-nullable, so a row that never sets it reads 0.
        /// </summary>
        public int TargetArticleNumberType { get; set; }
        /// <summary>
        /// Stored as a number, so leading zeros are lost: the text 00012345 becomes 12345, and
        /// turning it back into text needs padding to the wanted width.
        /// </summary>
        public Nullable<long> TargetGtinNumber { get; set; }
        public Nullable<System.Guid> TargetMilestoneId { get; set; }
        public string TargetMilestoneName { get; set; }

        public Nullable<bool> TargetDefaultOptional { get; set; }
    }

    /// <summary>
    /// Contact record with scalar fields and four collection navigations, two of which hold
    /// FXPr_Project.
    /// </summary>
    public class FXCt_Contact
    {
        public System.Guid FXCt_ID { get; set; }
        public string FXCt_Insignia { get; set; }
        public string FXCt_Title { get; set; }
        public string FXCt_PrimaryName { get; set; }
        public string FXCt_SecondaryName { get; set; }
        public string FXCt_Position { get; set; }
        public string FXCt_Comment { get; set; }
        public string FXCt_Number { get; set; }
        public string FXCt_AccountNumber { get; set; }
        public string FXCt_CustomerNumber { get; set; }
        public Nullable<int> FXCt_Employees { get; set; }
        public bool FXCt_Active { get; set; }
        public int FXCt_ContactType { get; set; }
        /// <summary>
        /// Nullable, so a contact that has never been used has no date at all rather than a default
        /// one.
        /// </summary>
        public Nullable<System.DateTime> FXCt_DateLastUsed { get; set; }
        public string FXCt_GLNNumber { get; set; }

        public virtual ICollection<AUUs_User> AUUs_User { get; set; }
        public virtual ICollection<FXPr_Project> FXPr_Project { get; set; }
        /// <summary>
        /// A second collection of the same project type; these classes don't say which project key
        /// each of the two collections stands for, so the wrong one yields the wrong set of
        /// projects.
        /// </summary>
        public virtual ICollection<FXPr_Project> FXPr_Project1 { get; set; }

        public virtual ICollection<PtLr_LabourResource> PtLr_LabourResource { get; set; }

        /// <summary>
        /// FXPr_Project does not override Equals, so its sets compare by reference: adding the same
        /// instance twice keeps one entry, but two separate instances with the same FXPr_ID are
        /// both kept.
        /// </summary>
        public FXCt_Contact()
        {
            this.AUUs_User = new HashSet<AUUs_User>();
            this.FXPr_Project = new HashSet<FXPr_Project>();
            this.FXPr_Project1 = new HashSet<FXPr_Project>();
            this.PtLr_LabourResource = new HashSet<PtLr_LabourResource>();
        }
    }

    /// <summary>
    /// Links a document to an owner; the document side has both a key and a navigation, while the
    /// owner is named only by id and a numeric type.
    /// </summary>
    public class FXDl_DocumentLink
    {
        public System.Guid FXDl_ID { get; set; }
        public System.Guid FXDl_Do_ID { get; set; }
        /// <summary>
        /// There is no navigation for the owner; FXDl_OwnerType has to be read to know what kind of
        /// record FXDl_Owner_ID points at.
        /// </summary>
        public System.Guid FXDl_Owner_ID { get; set; }
        public int FXDl_OwnerType { get; set; }

        public virtual FXDo_Document FXDo_Document { get; set; }
    }

    /// <summary>
    /// Document header that groups links, tags, versions and Ca_NobbDoc entries, plus an optional
    /// user.
    /// </summary>
    public class FXDo_Document
    {
        public System.Guid FXDo_ID { get; set; }
        public string FXDo_Name { get; set; }
        public string FXDo_Extension { get; set; }
        public string FXDo_Keywords { get; set; }
        /// <summary>
        /// A bare Guid with no navigation; nothing here checks that it matches an entry in
        /// FXDv_DocumentVersion.
        /// </summary>
        public System.Guid FXDo_CurrentversionID { get; set; }
        public System.Guid FXDo_OwnerID { get; set; }
        public Nullable<System.Guid> FXDo_Us_ID { get; set; }
        public string FXDo_Comment { get; set; }
        public int FXDo_Type { get; set; }
        public Nullable<int> FXDo_Order { get; set; }
        public string FXDo_Resolution { get; set; }

        public virtual ICollection<FXDl_DocumentLink> FXDl_DocumentLink { get; set; }
        public virtual ICollection<FXDt_DocumentTag> FXDt_DocumentTag { get; set; }
        public virtual ICollection<FXDv_DocumentVersion> FXDv_DocumentVersion { get; set; }
        public virtual ICollection<Ca_NobbDoc> Ca_NobbDoc { get; set; }

        /// <summary>
        /// Navigation to the user beside the nullable FXDo_Us_ID; a document with no user leaves
        /// both unset.
        /// </summary>
        public virtual AUUs_User AUUs_User { get; set; }

        public FXDo_Document()
        {
            this.FXDl_DocumentLink = new HashSet<FXDl_DocumentLink>();
            this.FXDt_DocumentTag = new HashSet<FXDt_DocumentTag>();
            this.FXDv_DocumentVersion = new HashSet<FXDv_DocumentVersion>();
            this.Ca_NobbDoc = new HashSet<Ca_NobbDoc>();
        }
    }

    /// <summary>
    /// Join row between one document and one lookup value, each reachable both by Guid and by
    /// navigation.
    /// </summary>
    public class FXDt_DocumentTag
    {
        public System.Guid FXDt_ID { get; set; }
        public System.Guid FXDt_Do_ID { get; set; }
        public System.Guid FXDt_Lv_ID { get; set; }

        public virtual FXDo_Document FXDo_Document { get; set; }
        public virtual FXLv_LookupValue FXLv_LookupValue { get; set; }
    }

    /// <summary>
    /// A single version of a document; its content can sit inline in FXDv_Data or be reached by
    /// FXDv_Path, and FXDv_StorageType is the int stored with them.
    /// </summary>
    public class FXDv_DocumentVersion
    {
        public System.Guid FXDv_ID { get; set; }
        public System.Guid FXDv_DocumentID { get; set; }
        public int FXDv_StorageType { get; set; }
        public int FXDv_Version { get; set; }
        public string FXDv_OriginalPath { get; set; }
        public Nullable<System.DateTime> FXDv_VersionDate { get; set; }
        public string FXDv_Comment { get; set; }
        public string FXDv_Path { get; set; }
        /// <summary>
        /// Arrays are reference types, so reading this property and changing the array changes this
        /// instance's data too; copy the array first if it must stay unchanged.
        /// </summary>
        public byte[] FXDv_Data { get; set; }
        public Nullable<System.Guid> FXDv_Us_ID { get; set; }
        public byte[] FXDv_Thumbnail { get; set; }
        public string FXDv_Extension { get; set; }
        /// <summary>
        /// An int? tops out at 2,147,483,647, so a size beyond about 2 GiB cannot be stored here.
        /// </summary>
        public Nullable<int> FXDv_FileSize { get; set; }

        public virtual FXDo_Document FXDo_Document { get; set; }
        public virtual AUUs_User AUUs_User { get; set; }
    }

    /// <summary>
    /// Lookup values form a tree through themselves: FXLv_Parent_Lv_ID points upward and the two
    /// self-typed navigations hold the links.
    /// </summary>
    public class FXLv_LookupValue
    {
        public System.Guid FXLv_ID { get; set; }
        public System.Guid FXLv_Owner_ID { get; set; }
        public System.Guid FXLv_Product_ID { get; set; }
        /// <summary>
        /// Null here marks a value with no parent.
        /// </summary>
        public Nullable<System.Guid> FXLv_Parent_Lv_ID { get; set; }
        public string FXLv_Name { get; set; }
        public int FXLv_Code { get; set; }
        public string FXLv_Description { get; set; }
        public Nullable<int> FXLv_Order { get; set; }
        public bool FXLv_IsSystemValue { get; set; }
        public string FXLv_MetaData { get; set; }

        public virtual ICollection<FXDt_DocumentTag> FXDt_DocumentTag { get; set; }
        /// <summary>
        /// The collection holds child values; FXLv_LookupValue2 below is the single parent
        /// navigation, and the numbered names do not say which is which.
        /// </summary>
        public virtual ICollection<FXLv_LookupValue> FXLv_LookupValue1 { get; set; }
        public virtual FXLv_LookupValue FXLv_LookupValue2 { get; set; }
        /// <summary>
        /// Two project collections, matching the two lookup keys on FXPr_Project; which key feeds
        /// which collection is not expressed here.
        /// </summary>
        public virtual ICollection<FXPr_Project> FXPr_Project { get; set; }
        public virtual ICollection<FXPr_Project> FXPr_Project1 { get; set; }

        public FXLv_LookupValue()
        {
            this.FXDt_DocumentTag = new HashSet<FXDt_DocumentTag>();
            this.FXLv_LookupValue1 = new HashSet<FXLv_LookupValue>();
            this.FXPr_Project = new HashSet<FXPr_Project>();
            this.FXPr_Project1 = new HashSet<FXPr_Project>();
        }
    }

    /// <summary>
    /// Has no constructor because it holds no collections; all six navigations start null until
    /// set.
    /// </summary>
    public class FXPr_Project
    {
        public System.Guid FXPr_ID { get; set; }
        public string FXPr_Name { get; set; }
        public string FXPr_Number { get; set; }
        public string FXPr_Description { get; set; }
        public System.DateTime FXPr_CreatedDate { get; set; }
        /// <summary>
        /// Creation fields are non-nullable while the modification fields are nullable, so an
        /// unmodified project has null for both FXPr_ModifiedDate and FXPr_ModifiedBy.
        /// </summary>
        public System.Guid FXPr_CreatedBy { get; set; }
        public Nullable<System.DateTime> FXPr_ModifiedDate { get; set; }
        public Nullable<System.Guid> FXPr_ModifiedBy { get; set; }
        public Nullable<System.Guid> FXPr_Status_Lv_ID { get; set; }
        public Nullable<System.Guid> FXPr_CustomerID { get; set; }
        public Nullable<System.Guid> FXPr_ContactID { get; set; }
        public Nullable<System.Guid> FXPr_ProjectType_Lv_ID { get; set; }

        /// <summary>
        /// Two user, two contact and two lookup navigations pair with the Guid keys above, but the
        /// numbered names do not say which key each follows.
        /// </summary>
        public virtual AUUs_User AUUs_User { get; set; }
        public virtual AUUs_User AUUs_User1 { get; set; }
        public virtual FXCt_Contact FXCt_Contact { get; set; }
        public virtual FXCt_Contact FXCt_Contact1 { get; set; }
        public virtual FXLv_LookupValue FXLv_LookupValue { get; set; }
        public virtual FXLv_LookupValue FXLv_LookupValue1 { get; set; }
    }

    /// <summary>
    /// Text document stored as both a binary file and plain text; nothing here keeps FXTc_PlainText
    /// in step with FXTc_BinaryFile.
    /// </summary>
    public class FXTc_TxTextcontrol
    {
        public System.Guid FXTc_ID { get; set; }
        public string FXTc_Name { get; set; }
        public Nullable<System.Guid> FXTc_OwnerId { get; set; }
        /// <summary>
        /// Unlike FXDl_OwnerType, the owner type here is a string, so the two owner schemes cannot
        /// be compared directly.
        /// </summary>
        public string FXTc_OwnerType { get; set; }
        public Nullable<System.DateTime> FXTc_Created { get; set; }
        public Nullable<System.DateTime> FXTc_Modified { get; set; }
        public Nullable<bool> FXTc_IsTemplate { get; set; }
        public byte[] FXTc_BinaryFile { get; set; }
        public string FXTc_PlainText { get; set; }
        public string FXTc_Description { get; set; }
        /// <summary>
        /// Non-nullable key with a matching navigation, so every instance is meant to name a
        /// product.
        /// </summary>
        public System.Guid FXTc_ProductId { get; set; }

        public virtual AUPr_Product AUPr_Product { get; set; }
    }

    /// <summary>
    /// A numbered change on one item inside a production, with optional contact, sent, notification
    /// and reply dates and a status.
    /// </summary>
    public class Pr_ChangeItem
    {
        public System.Guid ID { get; set; }
        public System.Guid ProductionID { get; set; }
        public System.Guid ItemID { get; set; }
        public Nullable<System.Guid> ContactID { get; set; }
        public System.DateTime CreatedDate { get; set; }
        public int Number { get; set; }
        public Nullable<System.DateTime> SentDate { get; set; }
        public Nullable<int> Status { get; set; }
        public Nullable<System.DateTime> NotificationSentDate { get; set; }
        public Nullable<System.DateTime> ReplyDueDate { get; set; }
        /// <summary>
        /// Kept as opaque text; this class never parses it.
        /// </summary>
        public string ChangeData { get; set; }

        public virtual Ca_CalculationItem Ca_CalculationItem { get; set; }
        public virtual Pr_Production Pr_Production { get; set; }
    }

    /// <summary>
    /// Gantt group with its own scheduling values and a fixed-or-not flag for each end date; it
    /// belongs to one Gantt project and holds items and references.
    /// </summary>
    public class Pr_GanttGroup
    {
        public System.Guid ID { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Workers and HoursPerDay are nullable here, while Pr_GanttProject has its own HoursPerDay
        /// and WorkersPerGroup; these classes apply no fallback from one to the other.
        /// </summary>
        public Nullable<double> Workers { get; set; }
        public Nullable<double> HoursPerDay { get; set; }
        public Nullable<bool> IsStartDateFixed { get; set; }
        public Nullable<System.DateTime> StartDate { get; set; }
        public Nullable<bool> IsEndDateFixed { get; set; }
        public Nullable<System.DateTime> EndDate { get; set; }
        public System.Guid ProductionID { get; set; }
        public System.Guid ProjectID { get; set; }
        public int Order { get; set; }
        public int Type { get; set; }
        /// <summary>
        /// TimeConsuption is a stored double and DaysRequired a stored nullable double; neither is
        /// computed from the other fields in this class.
        /// </summary>
        public double TimeConsuption { get; set; }
        public Nullable<double> DaysRequired { get; set; }

        public virtual Pr_GanttProject Pr_GanttProject { get; set; }
        public virtual ICollection<Pr_GanttItem> Pr_GanttItem { get; set; }
        public virtual ICollection<Pr_GanttReference> Pr_GanttReference { get; set; }

        public Pr_GanttGroup()
        {
            this.Pr_GanttItem = new HashSet<Pr_GanttItem>();
            this.Pr_GanttReference = new HashSet<Pr_GanttReference>();
        }
    }

    /// <summary>
    /// Places one item in one group, with an optional start time.
    /// </summary>
    public class Pr_GanttItem
    {
        public System.Guid ID { get; set; }
        public System.Guid ProductionID { get; set; }
        public Nullable<System.DateTime> StartTime { get; set; }
        public System.Guid ItemID { get; set; }
        public System.Guid GroupID { get; set; }

        public virtual Pr_GanttGroup Pr_GanttGroup { get; set; }
    }

    /// <summary>
    /// Top of a Gantt plan inside a production; its groups hang from Pr_GanttGroup.
    /// </summary>
    public class Pr_GanttProject
    {
        public System.Guid ID { get; set; }
        public System.Guid ProductionID { get; set; }
        public string Name { get; set; }
        public int Type { get; set; }
        public Nullable<double> HoursPerDay { get; set; }
        public Nullable<double> WorkersPerGroup { get; set; }
        
        public virtual ICollection<Pr_GanttGroup> Pr_GanttGroup { get; set; }
        public virtual Pr_Production Pr_Production { get; set; }

        public Pr_GanttProject()
        {
            this.Pr_GanttGroup = new HashSet<Pr_GanttGroup>();
        }
    }

    /// <summary>
    /// Joins two groups through InGroup and OutGroup, but it has a single Pr_GanttGroup navigation,
    /// so only one end is reachable by navigation.
    /// </summary>
    public class Pr_GanttReference
    {
        public System.Guid ID { get; set; }
        public System.Guid ProductionID { get; set; }
        public System.Guid InGroup { get; set; }
        public System.Guid OutGroup { get; set; }

        public virtual Pr_GanttGroup Pr_GanttGroup { get; set; }
    }

    public class Pr_HourRegistration
    {
        public System.Guid ID { get; set; }
        public System.Guid ProductionID { get; set; }
        /// <summary>
        /// Hours is a float, so adding many entries can drift slightly; 0.1f summed ten times is
        /// not exactly 1.
        /// </summary>
        public float Hours { get; set; }
        public System.DateTime Date { get; set; }
        public Nullable<System.Guid> ItemID { get; set; }
        /// <summary>
        /// Level, chapter, milestone and post-tag numbers and names are copied onto each
        /// registration as text, so they stay as written even if the item they came from changes.
        /// </summary>
        public string Level1Number { get; set; }
        public string Level2Number { get; set; }
        public string Level3Number { get; set; }
        public string Level1Name { get; set; }
        public string Level2Name { get; set; }
        public string Level3Name { get; set; }
        /// <summary>
        /// ExternalID and SyncDate let a registration be matched to, and timestamped against, an
        /// outside source.
        /// </summary>
        public string ExternalID { get; set; }
        public Nullable<System.DateTime> SyncDate { get; set; }
        public string Comment { get; set; }
        public string ChapterNumber { get; set; }
        public string ChapterName { get; set; }
        public string UserName { get; set; }
        public Nullable<System.Guid> UserID { get; set; }
        public string MilestoneNumber { get; set; }
        public string MilestoneName { get; set; }
        public string PostTagNumber { get; set; }
        public string PostTagName { get; set; }
        /// <summary>
        /// Nullable, so a registration may carry no multiplier; nothing here applies it to Hours.
        /// </summary>
        public Nullable<int> Multiplier { get; set; }

        public virtual Pr_Production Pr_Production { get; set; }
    }

    /// <summary>
    /// Invoice in a production, optionally tied to a subcontractor and holding its lines.
    /// </summary>
    public class Pr_Invoice
    {
        public System.Guid ID { get; set; }
        public System.Guid ProductionID { get; set; }
        public string Heading { get; set; }
        public int Number { get; set; }
        public string Description { get; set; }
        public string RefNumber { get; set; }
        public Nullable<System.Guid> ContactID { get; set; }
        public Nullable<System.DateTime> IssuedDate { get; set; }
        public Nullable<System.DateTime> DueDate { get; set; }
        public bool IsTemporary { get; set; }
        public int InvoiceType { get; set; }
        public Nullable<System.Guid> SubcontractorID { get; set; }
        public Nullable<int> InvoiceStatus { get; set; }
        /// <summary>
        /// OwnerId is a string, unlike the Guid ids elsewhere in this class.
        /// </summary>
        public string OwnerId { get; set; }
        public Nullable<int> Source { get; set; }

        /// <summary>
        /// The subcontractor relation is held on both sides, here and in
        /// Pr_Subcontractor.Pr_Invoice, and nothing keeps the two sides in step.
        /// </summary>
        public virtual Pr_Subcontractor Pr_Subcontractor { get; set; }
        public virtual Pr_Production Pr_Production { get; set; }
        public virtual ICollection<Pr_InvoiceLine> Pr_InvoiceLine { get; set; }

        public Pr_Invoice()
        {
            this.Pr_InvoiceLine = new HashSet<Pr_InvoiceLine>();
        }
    }

    /// <summary>
    /// Draft entry whose Reference is a bare Guid with no navigation, so its target type is known
    /// only through Type.
    /// </summary>
    public class Pr_InvoiceDraft
    {
        public System.Guid ID { get; set; }
        public System.Guid ProductionID { get; set; }
        public System.Guid Reference { get; set; }
        public int Type { get; set; }
        public int Status { get; set; }
        public System.DateTime Date { get; set; }
        
        public virtual Pr_Production Pr_Production { get; set; }
    }

    public class Pr_InvoiceLine
    {
        public System.Guid ID { get; set; }
        public System.Guid InvoiceID { get; set; }
        public string Text { get; set; }
        /// <summary>
        /// Money here is decimal, unlike the doubles in EdgesAndItem: 0.1 + 0.2 is
        /// 0.30000000000000004 as double but exactly 0.3 as decimal.
        /// </summary>
        public Nullable<decimal> Amount { get; set; }
        public Nullable<System.Guid> ItemID { get; set; }
        public string Level1Number { get; set; }
        public string Level2Number { get; set; }
        public string Level3Number { get; set; }

        public virtual Pr_Invoice Pr_Invoice { get; set; }
    }

    /// <summary>
    /// Progress for one item in one period, with the costs and holdback for that period.
    /// </summary>
    public class Pr_ItemProgress
    {
        public System.Guid ID { get; set; }
        public System.Guid PeriodID { get; set; }
        public System.Guid ItemID { get; set; }
        /// <summary>
        /// Progress and TotalQuantity are doubles but the amounts are decimals, and C# has no
        /// implicit conversion between the two, so (decimal)0.5 * 1000m must be cast to give 500m.
        /// </summary>
        public double Progress { get; set; }
        public double TotalQuantity { get; set; }
        public decimal FullCost { get; set; }
        public decimal SalesPrice { get; set; }
        public decimal HoldbackAmount { get; set; }

        public virtual Pr_Period Pr_Period { get; set; }
    }

    public class Pr_Period
    {
        public System.Guid ID { get; set; }
        public System.Guid ProductionID { get; set; }
        public System.DateTime StartDate { get; set; }
        public System.DateTime EndDate { get; set; }
        public Nullable<System.DateTime> InvoicedDate { get; set; }
        public int Number { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Nullable totals that this class does not sum from Pr_ItemProgress.HoldbackAmount or any
        /// other field.
        /// </summary>
        public Nullable<decimal> TotalInvoicableAmount { get; set; }
        public Nullable<decimal> TotalHoldbackAmount { get; set; }

        public virtual ICollection<Pr_ItemProgress> Pr_ItemProgress { get; set; }
        public virtual Pr_Production Pr_Production { get; set; }

        public Pr_Period()
        {
            this.Pr_ItemProgress = new HashSet<Pr_ItemProgress>();
        }
    }

    /// <summary>
    /// Production record that hangs off one calculation and owns nine collections of production
    /// data.
    /// </summary>
    public class Pr_Production
    {
        public System.Guid ID { get; set; }
        public System.Guid CalculationID { get; set; }
        public Nullable<int> ContractType { get; set; }
        /// <summary>
        /// Holdback rates are stored as given; whether they are on a 0 to 1 or a 0 to 100 scale is
        /// not fixed here.
        /// </summary>
        public Nullable<double> HoldbackPeriodPercent { get; set; }
        public Nullable<double> HoldbackTotalPercent { get; set; }
        public Nullable<int> ChangeCount { get; set; }
        public Nullable<int> VoucherDateOption { get; set; }
        /// <summary>
        /// These four Data fields are opaque text; this class does not parse or check them.
        /// </summary>
        public string FinalInvoiceData { get; set; }
        public string PaymentPlanData { get; set; }
        public string CloudSettingsData { get; set; }
        public string TemporaryCostsData { get; set; }

        public virtual Ca_Calculation Ca_Calculation { get; set; }
        public virtual ICollection<Pr_ChangeItem> Pr_ChangeItem { get; set; }
        public virtual ICollection<Pr_GanttProject> Pr_GanttProject { get; set; }
        public virtual ICollection<Pr_HourRegistration> Pr_HourRegistration { get; set; }
        public virtual ICollection<Pr_Invoice> Pr_Invoice { get; set; }
        public virtual ICollection<Pr_InvoiceDraft> Pr_InvoiceDraft { get; set; }
        public virtual ICollection<Pr_Period> Pr_Period { get; set; }
        public virtual ICollection<Pr_ProductionItem> Pr_ProductionItem { get; set; }
        public virtual ICollection<Pr_Subcontractor> Pr_Subcontractor { get; set; }
        public virtual ICollection<Pr_SyncTemplate> Pr_SyncTemplate { get; set; }

        /// <summary>
        /// Sets all nine collections empty, so a new production can collect periods, invoices and
        /// the rest without null checks.
        /// </summary>
        public Pr_Production()
        {
            this.Pr_ChangeItem = new HashSet<Pr_ChangeItem>();
            this.Pr_GanttProject = new HashSet<Pr_GanttProject>();
            this.Pr_HourRegistration = new HashSet<Pr_HourRegistration>();
            this.Pr_Invoice = new HashSet<Pr_Invoice>();
            this.Pr_InvoiceDraft = new HashSet<Pr_InvoiceDraft>();
            this.Pr_Period = new HashSet<Pr_Period>();
            this.Pr_ProductionItem = new HashSet<Pr_ProductionItem>();
            this.Pr_Subcontractor = new HashSet<Pr_Subcontractor>();
            this.Pr_SyncTemplate = new HashSet<Pr_SyncTemplate>();
        }
    }

    /// <summary>
    /// Ties a calculation item to a production, with snapshot quantity and unit prices and an
    /// optional subcontractor.
    /// </summary>
    public class Pr_ProductionItem
    {
        public System.Guid ID { get; set; }
        public System.Guid ItemID { get; set; }
        public System.Guid ProductionID { get; set; }
        public Nullable<double> ProgressInPeriod { get; set; }
        public string Comment { get; set; }
        public Nullable<double> OriginalQuantity { get; set; }
        /// <summary>
        /// These unit prices are decimal while EdgesAndItem uses double, so copying between them
        /// needs an explicit cast.
        /// </summary>
        public Nullable<decimal> OriginalUnitFullCost { get; set; }
        public Nullable<decimal> OriginalUnitSalesPrice { get; set; }
        public bool IsFinished { get; set; }
        /// <summary>
        /// Null means no subcontractor; when set it should match the Pr_Subcontractor navigation,
        /// though nothing here enforces that.
        /// </summary>
        public Nullable<System.Guid> SubcontractorID { get; set; }

        public virtual Ca_CalculationItem Ca_CalculationItem { get; set; }
        public virtual Pr_Production Pr_Production { get; set; }
        public virtual Pr_Subcontractor Pr_Subcontractor { get; set; }
    }

    /// <summary>
    /// Subcontractor inside one production, with an optional contact and free-text notes.
    /// </summary>
    public class Pr_Subcontractor
    {
        public System.Guid ID { get; set; }
        public System.Guid ProductionID { get; set; }
        public Nullable<System.Guid> ContactID { get; set; }
        public string Name { get; set; }
        public Nullable<int> ContractType { get; set; }
        public string Notes { get; set; }

        public virtual ICollection<Pr_Invoice> Pr_Invoice { get; set; }
        public virtual Pr_Production Pr_Production { get; set; }
        public virtual ICollection<Pr_ProductionItem> Pr_ProductionItem { get; set; }

        public Pr_Subcontractor()
        {
            this.Pr_Invoice = new HashSet<Pr_Invoice>();
            this.Pr_ProductionItem = new HashSet<Pr_ProductionItem>();
        }
    }

    /// <summary>
    /// Holds the same level, chapter, milestone and post-tag number fields as Pr_HourRegistration,
    /// plus a Type and a Reference; no matching between the two is done in these classes.
    /// </summary>
    public class Pr_SyncTemplate
    {
        public System.Guid ID { get; set; }
        public System.Guid ProductionID { get; set; }
        public string Level1Number { get; set; }
        public string Level2Number { get; set; }
        public string Level3Number { get; set; }
        public string ChapterNumber { get; set; }
        public Nullable<System.Guid> ItemID { get; set; }
        public int Type { get; set; }
        public string Reference { get; set; }
        public string MilestoneNumber { get; set; }
        public string PostTagNumber { get; set; }

        public virtual Pr_Production Pr_Production { get; set; }
    }

    /// <summary>
    /// Final-invoice totals for the production keyed by PtFi_Pr_ID, kept as nullable decimal sums.
    /// </summary>
    public class PtFi_FinalInvoice
    {
        public System.Guid PtFi_ID { get; set; }
        public System.Guid PtFi_Pr_ID { get; set; }
        /// <summary>
        /// The lifted operators return null if any sum is null: PtFi_ContractSum 1000m plus a null
        /// PtFi_ChangesSum gives null, so callers use GetValueOrDefault() when missing sums should
        /// count as 0. PtFi_FinalSum is stored, not computed here.
        /// </summary>
        public Nullable<decimal> PtFi_ContractSum { get; set; }
        public Nullable<decimal> PtFi_ChangesSum { get; set; }
        public Nullable<decimal> PtFi_PriceIncreaseSum { get; set; }
        public Nullable<decimal> PtFi_DeniedChangesSum { get; set; }
        public Nullable<decimal> PtFi_OtherSum { get; set; }
        public Nullable<decimal> PtFi_InvoicedSum { get; set; }
        public Nullable<decimal> PtFi_HoldBackSum { get; set; }
        public Nullable<decimal> PtFi_FinalSum { get; set; }
        public string PtFi_Comment { get; set; }

        public virtual PtPr_Production PtPr_Production { get; set; }
    }
}
