namespace tordaVel.API.Models
{
	/// <summary>
	/// An e-mail address with the display name of its owner.
	/// </summary>
	public class EmailAddress
	{
		/// <summary>
		/// Both values are fixed at construction, and null is accepted for either.
		/// </summary>
		public EmailAddress(string address, string name)
		{
			Address = address;
			Name = name;
		}

		public string Address { get; }

		public string Name { get; }
	}
}
