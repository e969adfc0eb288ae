/*
 * Shows the signed-in account's details as a vertical list of header and content label pairs, with
 * an optional edit-account button and an optional log-out button in the navigation bar.
 * ViewDidLoadNative creates the WPF stack panel and the log-out button. PostViewDidLoadShared then
 * fills the panel, so the panel must already exist when it runs. Both optional buttons depend on
 * configuration flags and stay null when disabled, which is why the unload methods check them
 * before detaching handlers. Log-out hands the account to Application.LogOut, and edit opens an
 * external page.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WelbeBex.Xplat.UI;
using WelbeBex.Xplat.UI.WPF;

namespace tordaVel.Player.UI.Controllers
{
    public class AccountController : ViewController
    {
        /// <summary>
        /// Created in ViewDidLoadNative. AddRow and the other Add helpers append to it, so they
        /// fail if called before that method runs.
        /// </summary>
        private StackPanel layout;
        private Views.TextButton logOutButton;
        private Views.TextButton editAccountButton;

        public override void ViewDidLoadNative()
        {
            base.ViewDidLoadNative();

            this.layout = new StackPanel { Orientation = Orientation.Vertical, Margin = new Thickness(15, 15, 15, 15) };
            View.AsNative<XContainerView>().Children.Add(this.layout);

            // When sign-out is disabled, logOutButton stays null, and ViewDidUnloadNative skips
            // its cleanup.
            if (Settings.Configuration.SignOutEnabled)
            { 
                this.logOutButton = this.CreateView<Views.TextButton>(view =>
                {
                    view.BackgroundColour = Colour.Transparent;
                    view.HighlightedBackgroundColour = Colour.Transparent;
                    view.TextColour = BrandColour.MediumText;
                    view.HighlightedTextColour = BrandColour.Pink;
                    view.Text = Strings.AccountLogOutButtonLabel;
                    // A render transform moves the button 10 units to the right only when drawn,
                    // without changing the space the layout gives it.
                    view.RenderTransform = new TranslateTransform { X = 10, Y = 0 };
                    view.Actioned += this.LogOut;

                    // The button lives in the navigation controller's right bar rather than in
                    // this view, so it must be removed explicitly on unload or it would remain on
                    // other screens.
                    this.NavigationController.RightBarItemHolder.Children.Add(view);
                });
            }
        }

        public override void ViewDidUnloadNative()
        {
            if (this.logOutButton != null)
            {
                this.logOutButton.Actioned -= this.LogOut;
                this.NavigationController.RightBarItemHolder.Children.Remove(this.logOutButton);
            }

            base.ViewDidUnloadNative();
        }

        private void LogOut(object sender, System.EventArgs e)
        {
            Application.LogOut(this.Account);
        }

        private void AddRow(Views.Label headerLabel, Views.Label contentLabel)
        {
            // The 8-unit top margin separates each header from the previous row. It is set before
            // the labels are added.
            headerLabel.Margin = new Thickness(0, 8, 0, 0);
            this.layout.Children.Add(headerLabel);
            this.layout.Children.Add(contentLabel);
        }

        private void AddChannelSummaryRow(Views.Label headerLabel, Views.Label messageLabel, Views.Label contentLabel)
        {
            headerLabel.Margin = new Thickness(0, 8, 0, 0);
            // The content label is indented 15 units under its header and message.
            contentLabel.Margin = new Thickness(15, 5, 0, 0);

            this.layout.Children.Add(headerLabel);
            this.layout.Children.Add(messageLabel);
            this.layout.Children.Add(contentLabel);
        }

        private void AddEditAccountButton(Views.TextButton button)
        {
            // Fixed height of 45 with 20 units of space above, matching the debug button style on
            // the About screen.
            button.Height = 45;
            button.Margin = new System.Windows.Thickness(0, 20, 0, 0);
            this.layout.Children.Add(button);
        }

        public AccountController()
        {
            this.Title = Strings.AccountControllerTitle;
        }

        public override void PostViewDidLoadShared()
        {
            // Rows are appended in call order, so the sequence of AddRow calls below is the
            // display order.
            base.PostViewDidLoadShared();

            this.View.BackgroundColour = Colour.White;

            string companyMusicLibraryLicence = "";
            string userNameMusicLibraryLicence = "";
            string subscriptionTypeMusicLibraryLicence = "";

            this.AddRow(this.CreateHeaderLabel(Strings.AccountCompanyHeaderLabel),
                this.CreateContentLabel(this.Account.Client.Name + companyMusicLibraryLicence));
            this.AddRow(this.CreateHeaderLabel(Strings.AccountUserNameHeaderLabel),
                this.CreateContentLabel(this.Account.User.FullName + userNameMusicLibraryLicence));
            this.AddRow(this.CreateHeaderLabel(Strings.AccountUserEmailHeaderLabel),
                this.CreateContentLabel(this.Account.User.EmailAddress));
            this.AddRow(this.CreateHeaderLabel(Strings.AccountUserPhoneHeaderLabel),
                this.CreateContentLabel(this.Account.User.Phone));

            // A non-null Subscription is shown with the monthly label. A null one is shown with
            // the chain label.
            if (this.Account.Subscription != null)
            {
                this.AddRow(this.CreateHeaderLabel(Strings.AccountSubscriptionTypeHeaderLabel),
                this.CreateContentLabel(Strings.AccountSubscriptionTypeMonthlyLabel + subscriptionTypeMusicLibraryLicence));
            }
            else
            {
                this.AddRow(this.CreateHeaderLabel(Strings.AccountSubscriptionTypeHeaderLabel),
                this.CreateContentLabel(Strings.AccountSubscriptionTypeChainLabel));
            }

            if (this.Account.License != null)
            {
                // Example: with an empty or null DisplayName and an ID of 42, the row reads
                // "Device 42". Otherwise the display name is shown as is.
                this.AddRow(this.CreateHeaderLabel(Strings.AccountUserDeviceHeaderLabel),
                            this.CreateContentLabel(!string.IsNullOrEmpty(this.Account.License.DisplayName) ? this.Account.License.DisplayName : $"Device {this.Account.License.ID}"));
            }

            // When editing is disabled, the button is never created and editAccountButton stays
            // null, which ViewDidUnloadShared checks.
            if (Settings.Configuration.EditAccountEnabled)
            {
                this.editAccountButton = this.CreateView<Views.TextButton>(view =>
                {
                    view.BackgroundColour = BrandColour.DarkGrey;
                    view.HighlightedBackgroundColour = BrandColour.Pink;
                    view.TextColour = Colour.White;
                    view.Text = Strings.AccountEditButtonLabel;
                    view.Actioned += this.OnEditAccountActioned;
                });

                this.AddEditAccountButton(this.editAccountButton);
            }
        }

        public override void ViewDidUnloadShared()
        {
            if (this.editAccountButton != null)
                this.editAccountButton.Actioned -= this.OnEditAccountActioned;

            base.ViewDidUnloadShared();
        }

        private Views.Label CreateHeaderLabel(string text)
        {
            return this.CreateView<Views.Label>(view =>
            {
                view.Font = BrandFont.CachetMedium(18.0f);
                view.TextColour = BrandColour.Blue;
                view.Text = text;
            });
        }

        private Views.Label CreateContentLabel(string text)
        {
            return this.CreateView<Views.Label>(view =>
            {
                // Setting MaximumLines to int.MaxValue effectively removes the line limit, so long
                // values wrap instead of being cut off.
                view.MaximumLines = int.MaxValue;
                view.Font = BrandFont.ProximaNovaBold(16.0f);
                view.TextColour = BrandColour.DarkText;
                view.Text = text;
            });
        }

        private Views.Label CreateMessageLabel(string text)
        {
            return this.CreateView<Views.Label>(view =>
            {
                view.MaximumLines = int.MaxValue;
                view.Font = BrandFont.ProximaNovaRegular(14.0f);
                view.TextColour = BrandColour.DarkText;
                view.Text = text;
            });
        }

        private void OnEditAccountActioned(object sender, System.EventArgs e)
        {
            // Opens a fixed external login address through Application.OpenURL and does not depend
            // on the account.
            Application.OpenURL(new System.Uri("https://www.music-vendor.example/login"));
        }
    }
}
