/*
 * Separates a payment plan that is invalid from one that cannot be obtained.
 */
namespace Qualeria.Production.Common;

public enum PaymentPlanErrorCode
{
	PaymentPlanNotValid,
	PaymentPlanUnavailable
}
