using System;

namespace tordaVel.Player.Models
{
	/// <summary>
	/// An update of the app that is available.
	/// </summary>
	public interface IUpdateInfo
	{
		bool IsMandatory { get; }

		Uri DownloadURL { get; }
	}
}
