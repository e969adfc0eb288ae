/*
 * Runs an external program without a window and waits for it, up to an optional time limit. It
 * returns the program's standard output trimmed, or an empty string. Standard error lines are
 * logged as errors as they arrive.
 */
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

				// Read while the process runs, so the maximum time holds even while it keeps its output open.
				var outputRead = process.StandardOutput.ReadToEndAsync();
				if (maximumTime != null)
				{
					if (maximumTime.Value.TotalMilliseconds > int.MaxValue)
					{
						// Limit to ~ 24 days (overflow will result into negative values for totalMilliSeconds).
						maximumTime = TimeSpan.FromMilliseconds(int.MaxValue);
					}

					// On timeout the process and its child processes are killed, which closes
					// standard output so the pending read can finish.
					if (!process.WaitForExit((int) maximumTime.Value.TotalMilliseconds))
					{
						process.Kill(true);
					}
				}
				else
				{
					process.WaitForExit();
				}
				// Result blocks until standard output is closed.
				var output = outputRead.Result;
				logger?.Verbose($"Shell.Execute({info}) exited.");

				return output?.Trim() ?? "";
			}
		}
	}
}
