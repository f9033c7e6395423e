/*
 * Invalid-operation exception carrying a payment plan error code that callers can branch on.
 */
namespace Qualeria.Production.Common;

public class PaymentPlanException(PaymentPlanErrorCode errorCode, string message) : InvalidOperationException(message)
{
	public PaymentPlanErrorCode ErrorCode { get; } = errorCode;
}
