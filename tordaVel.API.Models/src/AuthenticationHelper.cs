using Newtonsoft.Json;
using System;
using System.Linq;
using System.Text;

namespace tordaVel.API.Models
{
	public static class AuthenticationHelper
	{
		/// <summary>
		/// Escape for ':' used in username and password.
		/// ':' escape in usernames and passwords is meant
		/// to be differentiable from actual usernames
		/// and passwords.
		/// </summary>
		const string BasicColonEscape = "|COLON|";

		/// <summary>
		/// Encodes username and password credentials in Base64 encoding
		/// suitable for making application/json-encoded HTTP requests.
		/// Escapes any ':' instances in username and password to not
		/// break System.Net.HttpListener Basic Authentication mechanism.
		/// </summary>
		/// <param name="username">Username in plain text.</param>
		/// <param name="password">Password in plain text.</param>
		/// <returns>Base64-encoded username and password username in format {username}:{password}</returns>
		public static string EncodeBasicCredentials(string username, string password)
		{
			// Null becomes empty. For example, ("a:b", "c") gives "a|COLON|b:c" before Base64, so
			// exactly one raw ':' is left to separate the fields.
			string credentials = (username ?? "").Replace(":", BasicColonEscape) + ':' + (password ?? "").Replace(":", BasicColonEscape);
			return Convert.ToBase64String(Encoding.UTF8.GetBytes(credentials));
		}

		/// <summary>
		/// Decodes Base64-encoded Basic authentication credentials of format {username}:{password}
		/// containing ':' escapes for ':' instances in username & password.
		/// </summary>
		/// <param name="encodedCredentials">Encoded credentials.</param>
		/// <returns></returns>
		public static (string username, string password) DecodeBasicCredentials(string encodedCredentials)
		{
			// Invalid Base64 throws FormatException from Convert. A raw ':' in either field gives
			// more than two parts and is rejected below.
			string[] parts = Encoding.UTF8.GetString(Convert.FromBase64String(encodedCredentials)).Split(':');

			if (parts.Length != 2)
				throw new FormatException("Invalid HTTP Basic Authorization credentials.");

			// Unescaping comes after the split, or the restored colons would be taken as
			// separators.
			return (parts[0].Replace(BasicColonEscape, ":"), parts[1].Replace(BasicColonEscape, ":"));
		}
	}
}
