namespace tordaVel.Player.Models
{
	public enum AccountLoadResultType
	{
		Success,

		/// <summary>
		/// The account could not be loaded: the credentials were refused, or the API could not be reached.
		/// </summary>
		Failure,

		/// <summary>
		/// The server has no account, subscription or licence set up for this device.
		/// </summary>
		AccountNotSetupOnServer
	}

	/// <summary>
	/// How loading the account went, with a message for the user when it failed.
	/// </summary>
	public class AccountLoadResult
	{
		/// <summary>
		/// One instance shared by every success, so a Message set on it is seen by all of them.
		/// </summary>
		public static AccountLoadResult Success { get; } = new AccountLoadResult(AccountLoadResultType.Success);

		public AccountLoadResult(AccountLoadResultType type)
		{
			Type = type;
		}

		/// <summary>
		/// A message always means a Failure.
		/// </summary>
		public AccountLoadResult(string message) : this(AccountLoadResultType.Failure)
		{
			Message = message;
		}

		public AccountLoadResultType Type { get; }

		public string Message { get; set; }
	}
}
