namespace tordaVel.API.Models
{
	/// <summary>
	/// Each payment method reports its kind; CreditCard is the only kind defined.
	/// </summary>
	public interface IPaymentMethod
	{
		PaymentMethodType Type { get; }
	}
}
