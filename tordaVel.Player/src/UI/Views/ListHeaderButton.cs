/*
 * Builds a clickable header bar 49 units tall. A text label fills the left column and an icon sits
 * in an auto-sized right column. The BackgroundColour setter records the chosen colour. Mouse
 * movement then shows a shade worked out from that colour, and leaving restores it. Releasing the
 * left mouse button invokes Actioned, if one is set.
 */
using System;
using System.Windows.Controls;
using WelbeBex.Xplat.UI;
using WelbeBex.Xplat.UI.WPF;

namespace tordaVel.Player.UI.Views
{
	public class ListHeaderButton : XContainerView, IView
	{
		private Colour defaultBackgroundColour;

		private ILabel textLabel;
		private IImageView iconView;

		public ListHeaderButton()
		{
			Height = 49;

			// The star width lets the label take all the space the icon does not need.
			ColumnDefinitions.Add(new ColumnDefinition { Width = new System.Windows.GridLength(1d, System.Windows.GridUnitType.Star) });
			ColumnDefinitions.Add(new ColumnDefinition { Width = new System.Windows.GridLength(0d, System.Windows.GridUnitType.Auto) });

			TextLabel.AsNative<XLabel>(view => {
				view.Margin = new System.Windows.Thickness(15d, 0d, 0d, 0d);
				Grid.SetColumn(view, 0);
				Children.Add(view);
			});

			IconView.AsNative<XImageView>(view => {
				view.Margin = new System.Windows.Thickness(15d, 0d, 15d, 0d);
				Grid.SetColumn(view, 1);
				Children.Add(view);
			});
		}

		protected override void OnMouseMove(System.Windows.Input.MouseEventArgs e)
		{
			base.OnMouseMove(e);

			// The hover shade is always worked out from the stored colour, so repeated moves do
			// not darken it further each time.
			Background = defaultBackgroundColour.DarkerShade(1f).LighterShade(0.5f);
		}

		protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
		{
			base.OnMouseLeave(e);

			Background = defaultBackgroundColour;
		}

		protected override void OnMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonUp(e);
			Actioned?.Invoke();
		}

		public Colour BackgroundColour
		{
			get => base.BackgroundColour;
			set
			{
				// Kept apart from Background because hovering overwrites Background.
				defaultBackgroundColour = value;
				base.BackgroundColour = value;
			}
		}

		public ILabel TextLabel => textLabel
			?? (textLabel = this.CreateView<Label>(view => {
				view.TextColour = Colour.White;
				view.Font = BrandFont.ProximaNovaBold(18f);
			}));

		public IImageView IconView => iconView
			?? (iconView = this.CreateView<IImageView>(view => {
				view.ScaleMode = ImageScaleMode.Default;
			}));

		public Action Actioned { get; set; }

		public override void ConfigureDefaults()
		{
			BackgroundColour = BrandColour.DarkGrey;
		}
	}
}
