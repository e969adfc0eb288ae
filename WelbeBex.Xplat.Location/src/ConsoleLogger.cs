/*
 * Writes log messages to standard output, each prefixed with a three-letter level tag such as
 * [INF] or [ERR]. When an exception is passed, its full text follows on a second line indented by
 * two spaces.
 */
using System;

namespace WelbeBex.Xplat.Location
{
	public class ConsoleLogger : ILogger
	{
		public void Verbose(object value, Exception exception = null)
		{
			Console.WriteLine($"[VRB] {value}");
			// A null exception adds nothing, so a plain message stays on a single line.
			if (exception != null)
			{
				Console.WriteLine($"  {exception}");
			}
		}

		public void Debug(object value, Exception exception = null)
		{
			Console.WriteLine($"[DBG] {value}");
			if (exception != null)
			{
				Console.WriteLine($"  {exception}");
			}
		}

		public void Info(object value, Exception exception = null)
		{
			Console.WriteLine($"[INF] {value}");
			if (exception != null)
			{
				Console.WriteLine($"  {exception}");
			}
		}

		public void Warning(object value, Exception exception = null)
		{
			Console.WriteLine($"[WRN] {value}");
			if (exception != null)
			{
				Console.WriteLine($"  {exception}");
			}
		}

		public void Error(object value, Exception exception = null)
		{
			Console.WriteLine($"[ERR] {value}");
			if (exception != null)
			{
				Console.WriteLine($"  {exception}");
			}
		}
	}
}
