namespace WelbeBex.Xplat.UI
{
	/// <summary>
	/// Use this to display arbitrary text on screen.
	/// 
	/// Please note that <see cref="IView.Width"/> and <see cref="IView.Height"/> are
	/// specified as the maximum size required to display the label. For example, a
	/// centre-aligned label that is 15pt tall that is in a rect in the middle of the screen
	/// will be displayed with its text vertically centred with the rect. An attempt to layout a
	/// label's text containing at least 1 non-white space characters that wants to be taller
	/// than <see cref="IView.Height"/> will fail. Having set a label's <see cref="IView.Height"/>
	/// to less than <see cref="Font.Size"/> is a common cause.
	/// 
	/// To avoid wasting available space or showing dead space, do not specify an
	/// approximate size, rather a maximum size, if a label is centred either vertically or
	/// horizontally. Set the width and height to as wide and as tall as it can ever be whilst not
	/// causing other elements to be hidden. See how <see cref="Welcome.WelcomeView"/>
	/// lays out its <see cref="ILabel"/> for reference.
	/// </summary>
	public interface ILabel : IView
	{
		/// <summary>
		/// How many lines of text can be displayed (if there is not sufficient space
		/// for this number of lines of text some text will be hidden).
		/// </summary>
		/// <remarks>
		/// Set this to 0 to specify no limit.
		/// </remarks>
		int MaximumLines { get; set; }

		/// <summary>
		/// When there is insufficient horizontal space for the full width of a line of text
		/// (usually this is at the end of the first or only line), how should the text overflow be handled?
		/// Default is 'middle'.
		/// </summary>
		LineTruncation LineTruncationMode { get; set; }

		/// <summary>
		/// How text should be arranged within the view if its less tall / wide than the area allocated for the view.
		/// </summary>
		HorizontalGravity HorizontalGravity { get; set; }

		/// <inheritdoc cref="HorizontalGravity" />
		VerticalGravity VerticalGravity { get; set; }

		/// <summary>
		/// The font to use to display the text.
		/// </summary>
		/// <seealso cref="Font"/>
		Font Font { get; set; }

		/// <summary>
		/// The colour to use to render the text.
		/// </summary>
		Colour TextColour { get; set; }

		/// <summary>
		/// The text to display.
		/// </summary>
		string Text { get; set; }

		/// <summary>
		/// The amount by which to inset the text from the edges of the view.
		/// </summary>
		EdgeInsets Padding { get; set; }
	}
}
