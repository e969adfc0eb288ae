// Stand-in for Microsoft.AppCenter (not served here), a crash-reporting and analytics service that is not rebuilt:
// starting it and naming the user do nothing, and nothing is reported anywhere.
using System;

namespace Microsoft.AppCenter
{
	public static class AppCenter
	{
		/// <summary>
		/// Empty here, unlike AppCenter, which starts the services.
		/// </summary>
		public static void Start(string appSecret, params Type[] services)
		{
		}

		public static void SetUserId(string userId)
		{
		}
	}
}

namespace Microsoft.AppCenter.Crashes
{
	/// <summary>
	/// The crash reporting service, to start with <see cref="AppCenter.Start"/>.
	/// </summary>
	public class Crashes
	{
	}
}

namespace Microsoft.AppCenter.Analytics
{
	/// <summary>
	/// The analytics service, to start with <see cref="AppCenter.Start"/>.
	/// </summary>
	public class Analytics
	{
	}
}
