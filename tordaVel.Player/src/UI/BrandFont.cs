/*
 * Factory methods for the brand fonts. Each pairs a family and weight name with the caller's size
 * and returns a new Font on every call.
 */
using WelbeBex.Xplat.UI;

namespace tordaVel.Player.UI
{
	public static class BrandFont
	{
		public static Font CachetMedium(float size)
		{
			return new Font("Cachet Std", "Medium", size);
		}

		public static Font ProximaNovaRegular(float size)
		{
			return new Font("Proxima Nova", "Regular", size);
		}

		public static Font ProximaNovaBold(float size)
		{
			return new Font("Proxima Nova", "Bold", size);
		}
	}
}
