/*
 * Five-level logging contract used across the library; each method takes any message object and an
 * optional exception.
 */
using System;

namespace WelbeBex.Xplat.Location
{
	public interface ILogger
	{
		void Verbose(object value, Exception exception = null);
		void Debug(object value, Exception exception = null);
		void Info(object value, Exception exception = null);
		void Warning(object value, Exception exception = null);
		void Error(object value, Exception exception = null);
	}
}
