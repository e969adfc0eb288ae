/*
 * Gathers small helpers used across the player: logging shorthands that accept a null logger and
 * prefix an optional scope, a runner that starts an external program and collects its trimmed
 * output and error text, and value, sequence and string utilities for clamping, shuffling,
 * creating directories and comparing text the way it sorts. The program runner reports what the
 * program printed through the same logging shorthands, Information for output and Error for error
 * text.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace tordaVel.Player
{
    /// <summary>
    /// Each method does nothing when the logger is null; otherwise it passes the exception and the
    /// scoped message to the ILogger call of the matching level.
    /// </summary>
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

        /// <summary>
        /// Builds "[scope] message": a blank scope adds no prefix and a null message becomes "(no
        /// message)", so scope "Sync" with message 42 gives "[Sync] 42".
        /// </summary>
        private static string EnsureMessage(object message, string scope)
        {
            string scopeString = string.IsNullOrWhiteSpace(scope) ? "" : $"[{scope}] ";
            string messageString = message?.ToString() ?? "(no message)";
            return $"{scopeString}{messageString}";
        }
    }

    public static class Shell
    {
        /// <summary>
        /// Runs the program on a thread-pool thread with no window and both streams redirected,
        /// waits for it up to maximumTime or without limit when none is given, and returns its
        /// trimmed output and error text.
        /// </summary>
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

                    // If the program can't be started, Process.Start throws and the returned task
                    // faults with that exception.
                    process.Start();

                    // Both streams are read while the process runs, so neither fills up and blocks it.
                    var outputRead = process.StandardOutput.ReadToEndAsync();
                    var errorRead = process.StandardError.ReadToEndAsync();

                    // WaitForExit takes whole milliseconds as an int, so longer limits are capped
                    // at int.MaxValue (about 24.8 days); on timeout the process and its child
                    // processes are killed, and the reads below return what was written before
                    // that.
                    if (maximumTime != null)
                    {
                        if (maximumTime.Value.TotalMilliseconds > int.MaxValue)
                            maximumTime = TimeSpan.FromMilliseconds(int.MaxValue);
                        if (!process.WaitForExit((int)maximumTime.Value.TotalMilliseconds))
                            process.Kill(true);
                    }
                    else
                        process.WaitForExit();

                    // Result blocks until each stream has been read to its end; null characters
                    // are removed after trimming.
                    string outputString = outputRead.Result?.Trim()?.Replace("\0", "");
                    string errorString = errorRead.Result?.Trim()?.Replace("\0", "");

                    // Whitespace-only text counts as none, so callers can test Output or Error for
                    // null.
                    if (string.IsNullOrWhiteSpace(outputString)) outputString = null;
                    if (string.IsNullOrWhiteSpace(errorString)) errorString = null;

                    if (outputString != null) log?.Info(outputString);
                    if (errorString != null) log?.Error(errorString);

                    return new ExecuteResult(outputString, errorString);
                }
            });
        }
    }

    /// <summary>
    /// Holds a program's output and error text; each is null when the program printed nothing but
    /// whitespace to that stream.
    /// </summary>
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

    public static class UtilityExtensions
    {
        /// <summary>
        /// The value within the range of min and max, whichever of the two is the larger.
        /// </summary>
        public static float Clamp(this float value, float min, float max) => min > max ? Math.Clamp(value, max, min) : Math.Clamp(value, min, max);
        /// <summary>
        /// Like the float overload, the bounds may be given in either order: Clamp(-3, 10, 0) and
        /// Clamp(-3, 0, 10) both return 0.
        /// </summary>
        public static double Clamp(this double value, double min, double max) => min > max ? Math.Clamp(value, max, min) : Math.Clamp(value, min, max);
        public static int Clamp(this int value, int min, int max) => min > max ? Math.Clamp(value, max, min) : Math.Clamp(value, min, max);
        /// <summary>
        /// Clamps the tick counts through the private long overload, so these bounds may also come
        /// in either order.
        /// </summary>
        public static TimeSpan Clamp(this TimeSpan value, TimeSpan min, TimeSpan max) => TimeSpan.FromTicks(value.Ticks.Clamp(min.Ticks, max.Ticks));
        static long Clamp(this long value, long min, long max) => min > max ? Math.Clamp(value, max, min) : Math.Clamp(value, min, max);

        /// <summary>
        /// Whether two volumes (0 to 1) are too close to hear apart.
        /// </summary>
        public static bool IsSameVolume(this float volume, float otherVolume) => Math.Abs(volume - otherVolume) < 0.001f;

        /// <summary>
        /// Filter and Map are LINQ's Where and Select under other names, and like them run lazily,
        /// only when the result is enumerated.
        /// </summary>
        public static IEnumerable<T> Filter<T>(this IEnumerable<T> items, Func<T, bool> predicate) => items.Where(predicate);

        public static IEnumerable<TResult> Map<T, TResult>(this IEnumerable<T> items, Func<T, TResult> selector) => items.Select(selector);

        /// <summary>
        /// The items in a random order.
        /// </summary>
        public static IEnumerable<T> Shuffled<T>(this IEnumerable<T> items)
        {
            // Copying to an array first means the source is enumerated once and left in its order;
            // Random.Shared.Shuffle then reorders the copy in place.
            var shuffled = items.ToArray();
            Random.Shared.Shuffle(shuffled);
            return shuffled;
        }

        /// <summary>
        /// Creates the directory if it isn't there, and gives its path.
        /// </summary>
        public static string EnsureDirectory(this DirectoryInfo directory)
        {
            // DirectoryInfo.Create does nothing when the directory already exists and also creates
            // any missing parent directories.
            directory.Create();
            return directory.FullName;
        }

        /// <summary>
        /// The string as it sorts and groups: without accents, leading and trailing blanks or leading punctuation, in upper case.
        /// </summary>
        public static string ComparableString(this string value)
        {
            // Decomposing to FormD splits an accented letter into its base letter and combining
            // marks, which the loop drops: "Élan" becomes "Elan"; null is treated as "".
            var decomposed = (value ?? "").Normalize(NormalizationForm.FormD);
            var comparable = new StringBuilder();
            foreach (var character in decomposed)
            {
                if (CharUnicodeInfo.GetUnicodeCategory(character) != UnicodeCategory.NonSpacingMark)
                    comparable.Append(character);
            }
            // After recomposing and trimming, leading characters that are neither letters nor
            // digits are skipped, but trailing ones stay: "  'the End'" becomes "THE END'".
            return string.Concat(comparable.ToString().Normalize(NormalizationForm.FormC).Trim().SkipWhile(c => !char.IsLetterOrDigit(c))).ToUpperInvariant();
        }

        /// <summary>
        /// The index letter of a comparable string: its first letter from A to Z, or '#' for anything else.
        /// </summary>
        public static char ComparableChar(this string comparableString) => comparableString.Length > 0 && comparableString[0] >= 'A' && comparableString[0] <= 'Z' ? comparableString[0] : '#';

        /// <summary>
        /// Compares strings as people read them: case aside, and numbers in them by their value ("Track 2" before "Track 10").
        /// </summary>
        public static int NaturalCompareTo(this string value, string other) => string.Compare(value, other, CultureInfo.InvariantCulture, CompareOptions.NumericOrdering | CompareOptions.IgnoreCase);
    }
}
