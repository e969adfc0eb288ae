/*
 * Shows a section title in one padded label over a light grey background. The binder fills it
 * through TextLabel.
 */
using WelbeBex.Xplat.UI;

namespace WelbeBex.Xplat.UI.WPF
{
	public class XListViewSectionHeader : XContainerView, IListViewSectionHeader
	{
		private XLabel textLabel;
	
		public XListViewSectionHeader()
		{
			textLabel = new XLabel();
			textLabel.Padding = new EdgeInsets( 15, 0, 15, 0 );
			Children.Add(textLabel);
		
			BackgroundColour = Colour.FromRGB(230, 230, 230);
		}
	
		public ILabel TextLabel { get { return textLabel; } }
	}
}
