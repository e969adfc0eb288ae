/*
 * Button view with a normal image, a highlighted image and a scale mode.
 */
namespace WelbeBex.Xplat.UI
{
	public interface IImageButton : IButtonView
	{
		Image Image { get; set; }
		Image HighlightedImage { get; set; }

		ImageScaleMode ScaleMode { get; set; }
	}
}
