/*
 * List row with a custom content container, image, text and detail labels, an accessory view and a
 * highlight colour.
 */
namespace WelbeBex.Xplat.UI
{
	public interface IListViewRow : IView
	{
		IContainerView CustomContentView { get; }

		Colour HighlightedBackgroundColour { get; set; }

		IImageView ImageView { get; }
		ILabel TextLabel { get; }
		ILabel DetailTextLabel { get; }
		IView AccessoryView { get; set; }
	}
}
