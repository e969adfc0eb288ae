/*
 * Logger that discards every message, exposed as a single lazily created instance. The options
 * fall back to it when no logger is set.
 */
using System;

namespace WelbeBex.Xplat.Location
{
	internal class NoOpLogger : ILogger
	{
		public static ILogger Instance => instance.Value;
		/// <summary>
		/// The private constructor keeps Instance the only object.
		/// </summary>
		private NoOpLogger()
		{
		}

		private static readonly Lazy<NoOpLogger> instance = new Lazy<NoOpLogger>(() => new NoOpLogger());

		void ILogger.Verbose(object value, Exception exception)
		{
		}

		void ILogger.Debug(object value, Exception exception)
		{
		}

		void ILogger.Info(object value, Exception exception)
		{
		}

		void ILogger.Warning(object value, Exception exception)
		{
		}

		void ILogger.Error(object value, Exception exception)
		{
		}
	}
}
