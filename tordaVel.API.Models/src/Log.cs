/*
 * Forwards each call to the static Serilog logger at the matching level. Every method takes any
 * object as the message plus an optional exception, and passes them to Serilog with the exception
 * first.
 */
using System;
using L = Serilog.Log;

namespace tordaVel.API.Models {
	internal static class Log {

		/// <summary>
		/// The message is turned into a string with ToString and passed as a Serilog message
		/// template, so any braces in it are read as placeholders.
		/// </summary>
		public static void Verbose( object message, Exception exception = null ) {
			L.Verbose( exception, message?.ToString() );
		}

		public static void Debug( object message, Exception exception = null ) {
			L.Debug( exception, message?.ToString() );
		}

		public static void Info( object message, Exception exception = null ) {
			L.Information( exception, message?.ToString() );
		}

		public static void Warning( object message, Exception exception = null ) {
			L.Warning( exception, message?.ToString() );
		}

		public static void Error( object message, Exception exception = null ) {
			L.Error( exception, message?.ToString() );
		}

		public static void Fatal( object message, Exception exception = null ) {
			L.Fatal( exception, message?.ToString() );
		}
	}
}
