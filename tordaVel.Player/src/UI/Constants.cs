using System;

namespace tordaVel.Player.UI
{
	/// <summary>
	/// Shared so every screen transition runs for the same 300 ms.
	/// </summary>
	public static class Constants
	{
		/// <summary>
		/// How long the screens take to move, fade in and fade out.
		/// </summary>
		public static readonly TimeSpan ViewControllerAnimationDuration = TimeSpan.FromMilliseconds(300);
	}
}
