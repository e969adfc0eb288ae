/*
 * Horizontal alignment, where Center is an alias that shares Centre's value.
 */
namespace WelbeBex.Xplat.UI
{
	public enum HorizontalGravity
	{
		Left,
		Centre,
		Right,

		Center = Centre,
	}
}
