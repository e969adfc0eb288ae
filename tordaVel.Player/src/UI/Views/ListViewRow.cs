/*
 * The base row style for the app's lists: a blue background that darkens when highlighted, a white
 * bold title, dark grey detail text and, by default, a chevron disclosure icon. Setting
 * AccessoryImage replaces the accessory view with a new image view 22 units wide. Reading it gives
 * null when the accessory is not an image view.
 */
using WelbeBex.Graphics.Icons;
using WelbeBex.Xplat.UI;
using WelbeBex.Xplat.UI.WPF;

namespace tordaVel.Player.UI.Views
{
	public class ListViewRow : XListViewRow
	{
		/// <summary>
		/// Both images are built when the class is first initialised, so the icon service must be
		/// registered by then.
		/// </summary>
		public static readonly Image DefaultDisclosureImage = Icon.Image("chevron-right", 20, Colour.White);
		public static readonly Image PlayDisclosureImage    = Icon.Image("play", 15, BrandColour.Pink);

		private static XIconService Icon => Once<XIconService>.Get(() => (XIconService) App.ServiceProvider.GetService(typeof(XIconService)));

		public Image AccessoryImage
		{
			get => (AccessoryView as IImageView)?.Image;
			set => BindAccessoryImage(value);
		}

		public override void ConfigureDefaults()
		{
			base.ConfigureDefaults();

			BackgroundColour = BrandColour.Blue;
			HighlightedBackgroundColour = BrandColour.Blue.DarkerShade(1f);

			TextLabel.Font = BrandFont.ProximaNovaBold(17f);
			TextLabel.TextColour = Colour.White;

			DetailTextLabel.Font = BrandFont.ProximaNovaRegular(14f);
			DetailTextLabel.TextColour = BrandColour.DarkGrey;

			AccessoryImage = DefaultDisclosureImage;
		}

		private void BindAccessoryImage(Image image)
		{
			AccessoryView = this.CreateView<IImageView>(view => {
				view.ScaleMode = ImageScaleMode.Default;
				view.Image = image;
				view.AsNative().Width = 22d;
			});
		}
	}
}
