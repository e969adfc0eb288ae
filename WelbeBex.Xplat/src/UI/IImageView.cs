/*
 * Image view whose image is set directly or loaded from a URL, with a way to cancel that load.
 */
using System;

namespace WelbeBex.Xplat.UI
{
	public interface IImageView : IView
	{
		Image Image { get; set; }
		ImageScaleMode ScaleMode { get; set; }

		void SetImageFromURL(Uri url, ImageViewLoadOptions options);
		void CancelCurrentImageLoad();
	}
}
