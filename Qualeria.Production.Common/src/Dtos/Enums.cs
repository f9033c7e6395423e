/*
 * Shared enumerations for production DTOs, covering change workflow status, contract kinds, Gantt
 * grouping, invoice drafts, invoice sources, statuses and types, payment modes and sync templates.
 */
namespace Qualeria.Production.Common.Dtos
{
	public enum ChangeStatus
	{
		Created = 0,
		NotificationSent = 1,
		DetailsSent = 2,
		Accepted = 3,
		Invoiced = 4,
		RejectedButDone = 5,
		RejectedNotDone = 6,
		Disputed = 7
	}

	public enum ContractTypes
	{
		None = 0,
		NS8405 = 1,
		NS8407 = 2,
		NS8406 = 3,
		NS8415 = 4,
		NS8416 = 5,
		NS8417 = 6,
		Consumer = 7,
		Craftsman = 8,
	}

	public enum GanttProjectType
	{
		Milestone = 0,
		Category = 1,
		Trade = 2,
		Accountplan = 3,
		Custom = 4,
	}

	public enum InvoiceDraftStatus
	{
		Created = 0,
		Issued = 1
	}

	public enum InvoiceDraftType
	{
		Change = 0,
		Period = 1,
		FinalInvoice = 2
	}

	/// <summary>
	/// Each named source except Unknown is a distinct power of two.
	/// </summary>
	public enum InvoiceSource
	{
		Unknown = 0,
		Manual = 1,
		Order = 2,
		Logiq = 4,
		File = 8,
		Interim = 16
	}

	public enum InvoiceStatus
	{
		Received = 0,
		Rejected = 2,
		Accepted = 4,
		Paid = 8,
		Disputed = 16
	}

	public enum InvoiceTypes
	{
		Invoice             = 1,
		CreditNote          = 2,
		SupplierInvoice     = 4,
		SubContractorInvoice = 8,
		SubContractorChange = 16
	}

	/// <summary>
	/// Numbering starts at 1, so ByFixedPercentage is 2, ByFixedAmounts is 3, and a default zero
	/// matches no member.
	/// </summary>
	public enum PaymentMode
	{
		ByProgress = 1,
		ByFixedPercentage,
		ByFixedAmounts
	}

	/// <summary>
	/// Members take implicit values 0 through 4 in declaration order.
	/// </summary>
	public enum SyncTemplateType
	{
		HourRegistrationCloudActivity,
		VoucherCsv,
		VoucherMamut,
		VoucherVisma,
		Voucher24Seven
	}
}
