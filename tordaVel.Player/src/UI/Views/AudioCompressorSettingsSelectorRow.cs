/*
 * Shows one audio compressor settings option as a list row, with its label and description and a
 * disabled check box on the right that marks whether it is the current choice. Setting Settings
 * fills the two text labels from the model. Setting IsCurrent stores the flag and ticks or clears
 * the box. ConfigureDefaults applies the fonts, text colours and pink highlight.
 */
using System.Windows.Controls;
using tordaVel.API.Client;
using tordaVel.Player.UI.Views;
using WelbeBex.Xplat.UI;
using WelbeBex.Xplat.UI.WPF;

namespace tordaVel.Player.UI.Views
{
	public class AudioCompressorSettingsSelectorRow : XListViewRow
	{
		private CheckBox checkbox;

		private tordaVel.Player.Models.AudioCompressorSettings settings;
		private bool isCurrent;

		public AudioCompressorSettingsSelectorRow()
		{
			// Disabled so the user cannot tick it directly; its state changes only through
			// IsCurrent.
			checkbox = new CheckBox
			{
				Background = Colour.White,
				HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
				IsEnabled = false
			};

			AccessoryView = new XContainerView
			{
				Width = 30,
				Children = { checkbox }
			};
		}

		private void SetCurrent(bool isCurrent)
		{
			checkbox.IsChecked = isCurrent;
		}

		public tordaVel.Player.Models.AudioCompressorSettings Settings
		{
			get => settings;
			set
			{
				settings = value;
				// A null value throws here, after the field has already been replaced.
				TextLabel.Text = value.AppSettingsLabel;
				DetailTextLabel.Text = value.AppSettingsDescription;
			}
		}

		public bool IsCurrent
		{
			get => isCurrent;
			set
			{
				isCurrent = value;
				SetCurrent(value);
			}
		}

		public override void ConfigureDefaults()
		{
			base.ConfigureDefaults();

			HighlightedBackgroundColour = BrandColour.Pink;

			TextLabel.Font = BrandFont.ProximaNovaBold(18f);
			TextLabel.TextColour = BrandColour.DarkText;

			DetailTextLabel.Font = BrandFont.ProximaNovaRegular(13f);
			DetailTextLabel.TextColour = BrandColour.DarkText;
		}
	}
}
