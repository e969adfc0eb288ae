namespace WelbeBex.Xplat.UI.WPF
{
	/// <summary>
	/// A button with a label: an icon-and-text button that is given no icon.
	/// </summary>
	public class XTextButton : XIconTextButton, ITextButton
	{
		/// <summary>
		/// Exposes the inherited LabelView under this interface's name.
		/// </summary>
		public XLabel Label => LabelView;
	}
}
