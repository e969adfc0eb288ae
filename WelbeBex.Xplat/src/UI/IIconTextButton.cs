namespace WelbeBex.Xplat.UI
{
	/// <summary>
	/// Use this to create a button with an icon and a label.
	/// Alignment specifies how the icon is aligned relative to the label. When
	/// the button is pressed, the alpha of both the icon and the text are
	/// reduced to 0.5f. If you want to reduce the alpha further, just change
	/// the <see cref="IView.Alpha"/> on the <see cref="IIconTextButton"/>.
	/// </summary>
	public interface IIconTextButton : IButtonView, ITextButton
	{
		IconTextButtonAlignment Alignment { get; set; }

		Image Icon { get; set; }
		Image HighlightedIcon { get; set; }

		/// <summary>
		/// Icon and text each take their own integer horizontal adjustment, so either can be nudged
		/// without moving the other.
		/// </summary>
		int IconHorizontalPositionAdjustment { get; set; }
		int TextHorizontalPositionAdjustment { get; set; }
	}
}
