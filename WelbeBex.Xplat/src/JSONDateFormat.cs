using System.Runtime.Serialization.Json;
using System.Dynamic;

namespace WelbeBex.Xplat
{
	/// <summary>
	/// Date representation for JSON serialization &amp; deserialization.
	/// </summary>
	public enum JSONDateFormat
	{
		/// <summary>
		/// Date is represented as the number of seconds since 1st January 1970 00:00:00 UTC.
		/// </summary>
		UnixEpochSeconds,

		/// <summary>
		/// Date is represented as the number of milliseconds since 1st January 1970 00:00:00 UTC.
		/// </summary>
		UnixEpochMilliseconds,

		/// <summary>
		/// Date is represented as an ISO 8601 date and time string.
		/// </summary>
		ISO8601DateTime,

		/// <summary>
		/// Date is represented in the format used by Microsoft's WCF Data Contract Serializer.
		/// </summary>
		/// <example>
		/// /Date(1441756823090+0000)/
		/// </example>
		MicrosoftWCF,
	}
}
