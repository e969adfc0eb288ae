using System;
using System.Diagnostics;

namespace WelbeBex.Xplat.Location
{
	public static class Shell
	{
		public static string Execute(string path, string args = null, TimeSpan? maximumTime = null, ILogger logger = null)
		{
			var info = path + " " + args;
			logger?.Verbose($"Shell.Execute({info}) started.");

			using (var process = new Process())
			{
				process.StartInfo.CreateNoWindow = true;
				process.StartInfo.UseShellExecute = false;
				process.StartInfo.RedirectStandardOutput = true;
				process.StartInfo.RedirectStandardError = true;
				process.StartInfo.FileName = path;
				process.StartInfo.Arguments = args;
				process.ErrorDataReceived += (sender, e) =>
				{
					if (e.Data != null)
					{
						logger?.Error($"Shell.Execute({info}) error: " + e.Data);
					}
				};

				process.Start();
				process.BeginErrorReadLine();

				var output = process.StandardOutput.ReadToEnd();
				if (maximumTime != null)
				{
					if (maximumTime.Value.TotalMilliseconds > int.MaxValue)
					{
						// Limit to ~ 24 days (overflow will result into negative values for totalMilliSeconds).
						maximumTime = TimeSpan.FromMilliseconds(int.MaxValue);
					}

					process.WaitForExit((int) maximumTime.Value.TotalMilliseconds);
				}
				else
				{
					process.WaitForExit();
				}
				logger?.Verbose($"Shell.Execute({info}) exited.");

				return output?.Trim() ?? "";
			}
		}
	}
}
