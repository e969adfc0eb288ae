using System;

namespace tordaVel.API.Models
{
	/// <summary>
	/// Marks the app types for which a model property is serialised.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	public class VisibleToAttribute : Attribute
	{
		/// <summary>
		/// Takes a single AppType. At the use site, several apps are combined with |.
		/// </summary>
		public VisibleToAttribute(AppType appType)
		{
			AppType = appType;
		}

		public AppType AppType { get; }
	}
}
