using Microsoft.Extensions.Logging;
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace tordaVel.Player
{
    public static class ILoggerExtensions
    {
        public static void Trace(this ILogger logger, object message, Exception exception = null, string scope = null)
        {
            logger?.LogTrace(exception, EnsureMessage(message, scope));
        }

        public static void Debug(this ILogger logger, object message, Exception exception = null, string scope = null)
        {
            logger?.LogDebug(exception, EnsureMessage(message, scope));
        }

        public static void Info(this ILogger logger, object message, Exception exception = null, string scope = null)
        {
            logger?.LogInformation(exception, EnsureMessage(message, scope));
        }

        public static void Warning(this ILogger logger, object message, Exception exception = null, string scope = null)
        {
            logger?.LogWarning(exception, EnsureMessage(message, scope));
        }

        public static void Error(this ILogger logger, object message, Exception exception = null, string scope = null)
        {
            logger?.LogError(exception, EnsureMessage(message, scope));
        }

        private static string EnsureMessage(object message, string scope)
        {
            string scopeString = string.IsNullOrWhiteSpace(scope) ? "" : $"[{scope}] ";
            string messageString = message?.ToString() ?? "(no message)";
            return $"{scopeString}{messageString}";
        }
    }

    public static class Shell
    {
        public static async Task<ExecuteResult> ExecuteAsync(string path, string args = null, ILogger log = null, TimeSpan? maximumTime = null)
        {
            return await Task.Run(() =>
            {
                using (Process process = new Process())
                {
                    process.StartInfo.CreateNoWindow = true;
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.RedirectStandardOutput = true;
                    process.StartInfo.RedirectStandardError = true;

                    process.StartInfo.FileName = path;
                    process.StartInfo.Arguments = args;

                    process.Start();

                    string outputString = process.StandardOutput.ReadToEnd()?.Trim()?.Replace("\0", "");
                    string errorString = process.StandardError.ReadToEnd()?.Trim()?.Replace("\0", "");

                    if (string.IsNullOrWhiteSpace(outputString)) outputString = null;
                    if (string.IsNullOrWhiteSpace(errorString)) errorString = null;

                    if (maximumTime != null)
                    {
                        if (maximumTime.Value.TotalMilliseconds > int.MaxValue)
                            maximumTime = TimeSpan.FromMilliseconds(int.MaxValue);
                        process.WaitForExit((int)maximumTime.Value.TotalMilliseconds);
                    }
                    else
                        process.WaitForExit();

                    if (outputString != null) log?.Info(outputString);
                    if (errorString != null) log?.Error(errorString);

                    return new ExecuteResult(outputString, errorString);
                }
            });
        }
    }

    public class ExecuteResult
    {
        public ExecuteResult(string output, string error)
        {
            Output = output;
            Error = error;
        }

        public string Output { get; }
        public string Error { get; }
    }
}
