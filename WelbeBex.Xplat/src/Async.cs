using System;
using System.Threading.Tasks;
using System.Windows;

namespace WelbeBex.Xplat
{
	/// <summary>
	/// Runs work on the main (UI) thread, now or later.
	/// </summary>
	public static class Async
	{
		/// <summary>
		/// Runs the action on the main thread: at once when called there, else queued to it.
		/// </summary>
		public static void DoOnMain(Action action)
		{
			var dispatcher = Application.Current?.Dispatcher;
			if (dispatcher == null || dispatcher.CheckAccess())
			{
				action();
			}
			else
			{
				dispatcher.BeginInvoke(action);
			}
		}

		/// <summary>
		/// Runs the action on the main thread once the given number of seconds have passed.
		/// </summary>
		public static void DoAfter(double seconds, Action action) => DoAfter(TimeSpan.FromSeconds(seconds), action);

		public static void DoAfter(TimeSpan delay, Action action)
		{
			Task.Delay(delay).ContinueWith(_ => DoOnMain(action));
		}
	}
}
