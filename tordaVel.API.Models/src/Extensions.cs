/*
 * Trims a string and turns null, empty or all-whitespace input into null.
 */
using System;

namespace tordaVel.API.Models {
	internal static class Extensions {
		public static string NonEmptyOrNull( this string str ) {
			str = str?.Trim();
			return !String.IsNullOrEmpty( str )
				? str
				: null;
		}
	}
}
