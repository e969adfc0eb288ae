/*
 * CreditCard is the only value and, being zero, also the default.
 */
namespace tordaVel.API.Models
{
	public enum PaymentMethodType
	{
		CreditCard
	}
}
