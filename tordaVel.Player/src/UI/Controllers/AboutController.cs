using WelbeBex.Xplat.UI;
using WelbeBex.Xplat.UI.WPF;

namespace tordaVel.Player.UI.Controllers
{
    public class AboutController : ViewController
    {
        #region Properties

        // Init
        private int tordavelLogoActionCount;

        // Views
        private IImageButton tordavelLogoImage;
        private Views.Label versionLabel;
        private Views.Label dravoLioLabel;
        private IImageButton dravoLioLogoImage;
        private Views.Label sellaLorLabel;
        private IImageButton sellaLorLogoImage;
        private Views.Label welbeBexLabel;
        private IImageButton welbeBexLogoImage;
        private Views.Label superpoweredLabel;
        private IImageButton superpoweredLogoImage;
        /// <summary>
        /// Starts hidden and is revealed only by the fifth logo tap. Its text is set only inside
        /// ToggleDebugMode, which runs in that same step, so it has a label when it first appears.
        /// </summary>
        private Views.TextButton debugModeButton;
        private Views.Label copyrightLabel;

        #endregion

        public override void ViewDidLoadNative()
        {
            base.ViewDidLoadNative();

            // Root panel for the screen. Children of a vertical StackPanel appear in the order
            // they are added, so the order of the blocks below is the on-screen order.
            var layout = new System.Windows.Controls.StackPanel
            {
                Orientation = System.Windows.Controls.Orientation.Vertical,
                VerticalAlignment = System.Windows.VerticalAlignment.Stretch,
                Margin = new System.Windows.Thickness(15, 15, 15, 15)
            };
            View.AsNative<XContainerView>().Children.Add(layout);

            this.tordavelLogoImage.AsNative<XImageButton>(view =>
            {
                // The negative bottom margin of -10 pulls the version label 10 units up toward the
                // logo.
                view.Margin = new System.Windows.Thickness(0, 20, 0, -10);
                layout.Children.Add(view);
            });

            this.versionLabel.AsNative<XLabel>(view =>
            {
                view.Margin = new System.Windows.Thickness(0, 0, 0, 50);
                layout.Children.Add(view);
            });

            this.dravoLioLabel.AsNative<XLabel>(view =>
            {
                layout.Children.Add(view);
            });

            this.dravoLioLogoImage.AsNative<XImageButton>(view =>
            {
                view.Margin = new System.Windows.Thickness(0, 0, 0, 35);
                layout.Children.Add(view);
            });

            // Two star columns of 0.5 each split the available width equally. Only their ratio
            // matters, so 1 and 1 would give the same result.
            var logosLayout = new Views.LayoutGrid();
            logosLayout.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition { Width = new System.Windows.GridLength(0.5, System.Windows.GridUnitType.Star) });
            logosLayout.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition { Width = new System.Windows.GridLength(0.5, System.Windows.GridUnitType.Star) });
            layout.Children.Add(logosLayout);

            var sellaLorLayout = new System.Windows.Controls.StackPanel { Orientation = System.Windows.Controls.Orientation.Vertical, HorizontalAlignment = System.Windows.HorizontalAlignment.Center };
            // Grid.SetColumn is an attached property and takes effect because the panel is added
            // as a child of the grid on the next line. Column 0 is the left half.
            System.Windows.Controls.Grid.SetColumn(sellaLorLayout, 0);
            logosLayout.Children.Add(sellaLorLayout);

            this.sellaLorLabel.AsNative<XLabel>(view =>
            {
                sellaLorLayout.Children.Add(view);
            });

            this.sellaLorLogoImage.AsNative<XImageButton>(view =>
            {
                sellaLorLayout.Children.Add(view);
            });

            var welbeBexLayout = new System.Windows.Controls.StackPanel { Orientation = System.Windows.Controls.Orientation.Vertical, HorizontalAlignment = System.Windows.HorizontalAlignment.Center };
            System.Windows.Controls.Grid.SetColumn(welbeBexLayout, 1);
            logosLayout.Children.Add(welbeBexLayout);

            this.welbeBexLabel.AsNative<XLabel>(view =>
            {
                welbeBexLayout.Children.Add(view);
            });

            this.welbeBexLogoImage.AsNative<XImageButton>(view =>
            {
                welbeBexLayout.Children.Add(view);
            });

            // The button is added to the layout while still hidden. Changing IsHidden later shows
            // it without adding it again.
            this.debugModeButton.AsNative<XTextButton>(view =>
            {
                view.Height = 45;
                view.Margin = new System.Windows.Thickness(0, 45, 0, 0);
                layout.Children.Add(view);
            });

            this.copyrightLabel.AsNative<XLabel>(view =>
            {
                view.Margin = new System.Windows.Thickness(0, 40, 0, 0);
                layout.Children.Add(view);
            });
        }

        public AboutController()
        {
            this.Title = Strings.AboutControllerTitle;
        }

        public override void ViewDidLoadShared()
        {
            base.ViewDidLoadShared();

            this.View.BackgroundColour = Colour.White;

            // Each CreateView call runs the configuration callback and returns the view, which is
            // kept in a field for ViewDidLoadNative and for unsubscribing in ViewDidUnloadShared.
            this.tordavelLogoImage = this.CreateView<IImageButton>(view =>
            {
                // Normal and highlighted states use the same image, so pressing the logo causes no
                // visual change.
                view.Image = view.HighlightedImage = Image.FromBundle("logo");
                view.Actioned += this.OnTordaVelLogoActioned;
            });

            this.versionLabel = this.CreateView<Views.Label>(view =>
            {
                view.HorizontalGravity = HorizontalGravity.Center;
                view.Font = BrandFont.ProximaNovaBold(17.0f);
                // The label reads as the localized prefix, a space, then Application.Version.
                view.Text = $"{Strings.AboutVersion} {Application.Version}";
            });

            this.dravoLioLabel = this.CreateView<Views.Label>(view =>
            {
                view.HorizontalGravity = HorizontalGravity.Center;
                view.Font = BrandFont.ProximaNovaBold(10.0f);
                view.Text = Strings.AboutDravoLioLabel;
            });

            this.dravoLioLogoImage = this.CreateView<IImageButton>(view =>
            {
                view.Image = view.HighlightedImage = Image.FromBundle("logo_dravolio");
                // All partner logos share one handler, which tells them apart by comparing the
                // sender with each stored field.
                view.Actioned += this.OnOtherLogoActioned;
            });

            this.sellaLorLabel = this.CreateView<Views.Label>(view =>
            {
                view.HorizontalGravity = HorizontalGravity.Center;
                view.Font = BrandFont.ProximaNovaBold(10.0f);
                view.Text = Strings.AboutSellaLorLabel;
            });

            this.sellaLorLogoImage = this.CreateView<IImageButton>(view =>
            {
                view.Image = view.HighlightedImage = Image.FromBundle("logo_sellalor");
                view.Actioned += this.OnOtherLogoActioned;
            });

            this.welbeBexLabel = this.CreateView<Views.Label>(view =>
            {
                view.HorizontalGravity = HorizontalGravity.Center;
                view.Font = BrandFont.ProximaNovaBold(10.0f);
                view.Text = Strings.AboutWelbeBexLabel;
            });

            this.welbeBexLogoImage = this.CreateView<IImageButton>(view =>
            {
                view.Image = view.HighlightedImage = Image.FromBundle("logo_welbebex");
                view.Actioned += this.OnOtherLogoActioned;
            });

            this.superpoweredLabel = this.CreateView<Views.Label>(view =>
            {
                view.HorizontalGravity = HorizontalGravity.Center;
                view.Font = BrandFont.ProximaNovaBold(10.0f);
                view.Text = Strings.AboutSuperpoweredLabel;
            });

            this.superpoweredLogoImage = this.CreateView<IImageButton>(view =>
            {
                view.Image = view.HighlightedImage = Image.FromBundle("logo_superpowered");
                view.Actioned += this.OnOtherLogoActioned;
            });

            this.debugModeButton = this.CreateView<Views.TextButton>(view =>
            {
                view.BackgroundColour = BrandColour.DarkGrey;
                view.HighlightedBackgroundColour = BrandColour.Pink;
                view.TextColour = Colour.White;
                view.IsHidden = true;
                view.Actioned += this.OnDebugModeButtonActioned;
            });

            this.copyrightLabel = this.CreateView<Views.Label>(view =>
            {
                view.HorizontalGravity = HorizontalGravity.Center;
                view.Font = BrandFont.ProximaNovaRegular(10.0f);
                view.Text = Strings.AboutCopyrightLabel;
            });
        }

        public override void ViewDidUnloadShared()
        {
            // Each subscription made in ViewDidLoadShared is removed here, so button events raised
            // after unload no longer reach this controller.
            this.tordavelLogoImage.Actioned -= this.OnTordaVelLogoActioned;
            this.dravoLioLogoImage.Actioned -= this.OnOtherLogoActioned;
            this.sellaLorLogoImage.Actioned -= this.OnOtherLogoActioned;
            this.welbeBexLogoImage.Actioned -= this.OnOtherLogoActioned;
            this.superpoweredLogoImage.Actioned -= this.OnOtherLogoActioned;
            this.debugModeButton.Actioned -= this.OnDebugModeButtonActioned;

            base.ViewDidUnloadShared();
        }

        private void OnTordaVelLogoActioned(object sender, System.EventArgs e)
        {
            // Example: taps one to four only raise the count. The fifth tap makes it 5, enters the
            // branch, resets it to 0 and toggles debug mode. The tenth tap toggles it back.
            this.tordavelLogoActionCount++;

            // Because the counter is reset inside the branch, it never goes past 5, and every
            // fifth tap triggers a toggle again, not just the first.
            if (this.tordavelLogoActionCount == 5)
            {
                this.tordavelLogoActionCount = 0;
                this.debugModeButton.IsHidden = false;

                this.ToggleDebugMode();
            }
        }

        private void OnOtherLogoActioned(object sender, System.EventArgs e)
        {
            // The site stays null when the sender matches none of the logos, and then nothing is
            // opened. Only one comparison can match, since the sender is a single object.
            string site = null;

            if (sender == this.dravoLioLogoImage)
                site = "http://music-partner.example";
            if (sender == this.sellaLorLogoImage)
                site = "http://digital-partner.example";
            if (sender == this.welbeBexLogoImage)
                site = "http://app-developer.example";
            if (sender == this.superpoweredLogoImage)
                site = "http://superpowered.com";

            if (site != null)
                Application.OpenURL(new System.Uri(site));
        }

        private void OnDebugModeButtonActioned(object sender, System.EventArgs e)
        {
            this.ToggleDebugMode();
        }

        private void ToggleDebugMode()
        {
            // Flips the application-wide flag. The button text is then set to the action the next
            // press will perform: activate after disabling, deactivate after enabling.
            if (Application.DebugModeEnabled)
            {
                Application.DebugModeEnabled = false;
                this.debugModeButton.Text = Strings.AboutDebugModeButtonTitleActivate;
                // The alert is opened on this controller. Deactivation uses warning mode and
                // activation uses success mode, each with a single OK button, and both can be
                // dismissed.
                new Alert
                {
                    Title = Strings.AboutDebugModeAlertDeactivatedMessage,
                    Mode = AlertMode.Warning,
                    PrimaryButton = Strings.OKButtonLabel,
                    Cancellable = true,
                }.Open(this);
            }
            else
            {
                Application.DebugModeEnabled = true;
                this.debugModeButton.Text = Strings.AboutDebugModeButtonTitleDeactivate;
                new Alert
                {
                    Title = Strings.AboutDebugModeAlertActivatedMessage,
                    Mode = AlertMode.Success,
                    PrimaryButton = Strings.OKButtonLabel,
                    Cancellable = true,
                }.Open(this);
            }
        }
    }
}
