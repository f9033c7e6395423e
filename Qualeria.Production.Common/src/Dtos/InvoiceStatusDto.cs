/*
 * Holds one invoice draft's totals, payment figures, dates and installment status; the invoice id
 * and number may still be unset.
 */
namespace Qualeria.Production.Common.Dtos;

public class InvoiceStatusDto
{
	public Guid? InvoiceId { get; set; }
	public Guid InvoiceDraftId { get; set; }
	public int? InvoiceNumber { get; set; }
	public decimal TotalAmount { get; set; }
	public decimal TotalVat { get; set; }
	public decimal TotalLineAmountBeforeVat { get; set; }
	public decimal PaidAmount { get; set; }
	public decimal RestAmount { get; set; }
	public decimal CreditedAmount { get; set; }
	/// <summary>
	/// CreditedAmount is not subtracted here: a total of 100 with 40 paid gives 60.
	/// </summary>
	public decimal RemainingAmount => TotalAmount - PaidAmount;
	public DateTime? InvoiceDate { get; set; }
	public DateTime? IssueDate { get; set; }
	public DateTime? PaymentDueDate { get; set; }
	public InstallmentNotaStatus Status { get; set; }
}
