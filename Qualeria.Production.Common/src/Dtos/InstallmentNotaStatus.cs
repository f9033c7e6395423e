/*
 * Status values for an installment nota, with Unknown placed outside the ordinary range.
 */
namespace Qualeria.Production.Common.Dtos;

public enum InstallmentNotaStatus
{
	Unknown = -1,

	Draft = 0,
	Issued,
	Credited,
	PartiallyCredited,
	Paid,
	PartiallyPaid
}
