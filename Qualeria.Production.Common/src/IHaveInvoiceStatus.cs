/*
 * Contract for entities that expose an id, an invoice status and a display number.
 */
using Qualeria.Production.Common.Dtos;

namespace Qualeria.Production.Common;

public interface IHaveInvoiceStatus
{
	Guid Id { get; set; }
	InvoiceStatusDto? InvoiceStatus { get; set; }

	string DisplayNumber { get; }
}
