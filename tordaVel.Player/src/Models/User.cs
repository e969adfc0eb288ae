/*
 * Wraps the API client user and exposes identity and contact fields. It also stores the last
 * successful login in the API model's Extra data.
 */
using System;

namespace tordaVel.Player.Models
{
	public class User : APIBackedModel<User, API.Models.ClientUser>
	{
		public User(API.Models.ClientUser apiModel) : base(apiModel)
		{
		}

		public int ID => APIModel.ID;
		public string Username => APIModel.AppUsername;
		public string GivenName => APIModel.GivenName;
		public string FamilyName => APIModel.FamilyName;
		/// <summary>
		/// A null part becomes empty in the concatenation and Trim removes the leftover space, so a
		/// given name "A" with a null family name gives "A".
		/// </summary>
		public string FullName => (GivenName + " " + FamilyName).Trim();
		public string EmailAddress => APIModel.EmailAddress;
		public string Phone => APIModel.Phone;
		/// <summary>
		/// Creates a new Client wrapper on every read.
		/// </summary>
		public Client Client => new Client(APIModel.Client);

		public DateTimeOffset? LastSuccessfulLogin
		{
			// Any stored value that isn't a DateTimeOffset reads back as null.
			get => APIModel.Extra.lastSuccessfulLogin as DateTimeOffset?;
			set => APIModel.Extra.lastSuccessfulLogin = value;
		}
	}
}
