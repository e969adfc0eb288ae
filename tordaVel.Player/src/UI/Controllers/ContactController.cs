/*
 * Builds a contact screen with a subtitle, tappable phone and email rows and a support form, then
 * sends the form's contents as an HTML email through the API client. ViewDidLoadShared creates and
 * styles the platform-neutral views and attaches the button handlers. ViewDidLoadNative then
 * places those same views into a vertical WPF stack inside a scroll viewer, so it depends on the
 * fields the shared step assigned. The phone and email rows hand off to the platform through tel:
 * and mailto: URIs, while the send button validates, shows progress alerts and awaits the API
 * call. ViewDidUnloadShared removes the handlers attached during creation.
 */
using System;
using System.Text;
using System.Threading;
using Microsoft.Extensions.DependencyInjection;
using tordaVel.Player.Services;
using tordaVel.Player.UI.Views;
using WelbeBex.Xplat;
using WelbeBex.Xplat.UI;
using WelbeBex.Xplat.UI.WPF;


#nullable enable

#pragma warning disable CS0067

namespace tordaVel.Player.UI.Controllers
{
    public class ContactController : ViewController
    {

        #region Views

        /// <summary>
        /// Assigned in ViewDidLoadShared and read by ViewDidLoadNative, so the shared step has to
        /// have run before the native layout.
        /// </summary>
        private ILabel subtitle;

        /// <summary>
        /// Label and button pairs that ViewDidLoadNative joins into two-column rows through
        /// NewLinkRow.
        /// </summary>
        private ILabel phoneLabel;
        private ITextButton phoneNumber;
        private ILabel emailLabel;
        private ITextButton emailAddress;

        /// <summary>
        /// Form inputs; name, email and company start filled from Account, and OnSendActioned reads
        /// all five when sending.
        /// </summary>
        private ITextField nameField;
        private ITextField emailField;
        private ITextField companyField;
        private ITextField storeField;
        private ITextField messageField;
        private ITextButton sendButton;

        #endregion

        #region UI Creation

        public override void ViewDidLoadNative()
        {
            base.ViewDidLoadNative();

            // The container gets the scroller as its only added child, and every other view goes
            // into a vertical StackPanel inside it, so the form scrolls when it is taller than the
            // window.
            var scroller = new System.Windows.Controls.ScrollViewer();
            View.AsNative<XContainerView>(view =>
            {
                view.Style = FindResource("ScrollViewerContainerStyle") as System.Windows.Style;
                view.Children.Add(scroller);
            });

            var layout = new System.Windows.Controls.StackPanel()
            {
                Orientation = System.Windows.Controls.Orientation.Vertical
            };
            scroller.Content = layout;

            subtitle.AsNative<XLabel>(view =>
            {
                view.Margin = new System.Windows.Thickness(0, 15, 0, 15);
                layout.Children.Add(view);
            });

            // The phone and email rows are added before the form fields, so they appear above them
            // in stack order.
            var phoneRow = NewLinkRow(phoneLabel.AsNative<Label>(), phoneNumber.AsNative<TextButton>());
            layout.Children.Add(phoneRow);

            var emailRow = NewLinkRow(emailLabel.AsNative<Label>(), emailAddress.AsNative<TextButton>());
            layout.Children.Add(emailRow);

            nameField.AsNative<TextField>(view =>
            {
                ConfigureFieldRow(view);
                layout.Children.Add(view);
            });

            emailField.AsNative<TextField>(view =>
            {
                ConfigureFieldRow(view);
                layout.Children.Add(view);
            });

            companyField.AsNative<TextField>(view =>
            {
                ConfigureFieldRow(view);
                layout.Children.Add(view);
            });

            storeField.AsNative<TextField>(view =>
            {
                ConfigureFieldRow(view);
                layout.Children.Add(view);
            });

            // The message field is taller (120 against 40) and aligns its text to the top so
            // multi-line input starts at the first line; the 3 extra units of top padding are
            // added to the field's existing padding rather than replacing it.
            messageField.AsNative<TextField>(view =>
            {
                ConfigureFieldRow(view);
                view.Height = 120;
                view.VerticalGravity = VerticalGravity.Top;
                var padding = view.Padding;
                padding.Top += 3;
                view.Padding = padding;
                layout.Children.Add(view);
            });

            // The bottom margin of 30 leaves space below the button at the end of the scrolled
            // content.
            sendButton.AsNative<XTextButton>(view =>
            {
                view.Height = 50;
                view.Margin = new System.Windows.Thickness(15, 15, 15, 30);
                layout.Children.Add(view);
            });
        }

        /// <summary>
        /// Builds a grid with a fixed 80-wide label column and a star column for the button; in a
        /// 400-wide row the label gets 80 and the button 320. The 1-unit top margin leaves a thin
        /// gap between consecutive rows, and the button text is left-aligned so it starts at the
        /// edge of its column.
        /// </summary>
        private LayoutGrid NewLinkRow(XLabel label, XTextButton button)
        {
            label.Padding = new System.Windows.Thickness(15, 0, 0, 0);
            button.Label.HorizontalGravity = HorizontalGravity.Left;
            button.Padding = new System.Windows.Thickness(0, 6, 15, 11);

            var row = new LayoutGrid()
            {
                Margin = new System.Windows.Thickness(0, 1, 0, 0),
            };
            row.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition() { Width = new System.Windows.GridLength(80) });
            row.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition() { Width = new System.Windows.GridLength(1, System.Windows.GridUnitType.Star) });

            System.Windows.Controls.Grid.SetColumn(label, 0);
            System.Windows.Controls.Grid.SetColumn(button, 1);

            row.Children.Add(label);
            row.Children.Add(button);

            return row;
        }

        /// <summary>
        /// Shared sizing for the form fields: height 40 with 15 on the sides and top and none at
        /// the bottom, so each field's own top margin alone sets the 15 gap between fields.
        /// </summary>
        private void ConfigureFieldRow(XTextField view)
        {
            view.Height = 40;
            view.Margin = new System.Windows.Thickness(15, 15, 15, 0);
        }

        #endregion

        #region Commands

        /// <summary>
        /// Hands a tel: URI to the platform; the handler passes the callable number string here,
        /// not the displayed one, and new Uri throws if the result is not a valid URI.
        /// </summary>
        private void TriggerPhoneCall(string phoneNumber)
        {
            Application.OpenURL(new Uri("tel:" + phoneNumber));
        }

        /// <summary>
        /// Only spaces in the subject are escaped, as %20; a subject of "App help" becomes
        /// mailto:address?subject=App%20help, and other characters go into the URI unchanged.
        /// </summary>
        private void TriggerEmail(string emailAddress, string subject)
        {
            Application.OpenURL(new Uri("mailto:" + emailAddress + "?subject=" + subject.Replace(" ", "%20")));
        }

        #endregion

        #region Initialise

        /// <summary>
        /// Only sets the title; views are created later in ViewDidLoadShared.
        /// </summary>
        public ContactController()
        {
            Title = Strings.ContactControllerTitle;
        }

        public override void ViewDidLoadShared()
        {
            base.ViewDidLoadShared();

            View.BackgroundColour = BrandColour.Blue;

            subtitle = this.CreateView<Label>(view =>
            {
                view.Font = BrandFont.CachetMedium(25);
                view.TextColour = Colour.White;
                view.HorizontalGravity = HorizontalGravity.Center;
                view.Text = Strings.ContactControllerSubtitle;
            });

            phoneLabel = this.CreateView<Label>(view =>
            {
                view.BackgroundColour = BrandColour.Pink;
                view.Font = BrandFont.CachetMedium(15);
                view.TextColour = Colour.White;
                view.Text = Strings.ContactControllerPhoneLabel;
            });

            phoneNumber = this.CreateView<TextButton>(view =>
            {
                view.BackgroundColour = BrandColour.Pink;
                view.CornerRadius = 0;
                view.Font = BrandFont.CachetMedium(15);
                view.TextColour = Colour.White;
                view.Text = Strings.ContactControllerPhoneNumber;
                view.Actioned += OnPhoneNumberActioned;
            });

            emailLabel = this.CreateView<Label>(view =>
            {
                view.BackgroundColour = BrandColour.Pink;
                view.Font = BrandFont.CachetMedium(15);
                view.TextColour = Colour.White;
                view.Text = Strings.ContactControllerEmailLabel;
            });

            emailAddress = this.CreateView<TextButton>(view =>
            {
                view.BackgroundColour = BrandColour.Pink;
                view.CornerRadius = 0;
                view.Font = BrandFont.CachetMedium(15);
                view.TextColour = Colour.White;
                view.Text = Strings.ContactControllerEmailAddress;
                view.Actioned += OnEmailAddressActioned;
            });

            nameField = this.CreateView<TextField>(view =>
            {
                view.PlaceholderText = Strings.ContactControllerFormNameLabel;
                view.Text = Account.User.FullName;
            });

            emailField = this.CreateView<TextField>(view =>
            {
                view.PlaceholderText = Strings.ContactControllerFormEmailLabel;
                view.Text = Account.User.EmailAddress;
            });

            companyField = this.CreateView<TextField>(view =>
            {
                view.PlaceholderText = Strings.ContactControllerFormCompanyLabel;
                view.Text = Account.Client.Name;
            });

            storeField = this.CreateView<TextField>(view =>
            {
                view.PlaceholderText = Strings.ContactControllerFormStoreLabel;
            });

            messageField = this.CreateView<TextField>(view =>
            {
                view.IsMultiLine = true;
                view.PlaceholderText = Strings.ContactControllerFormMessageLabel;
            });

            sendButton = this.CreateView<TextButton>(view =>
            {
                view.BackgroundColour = BrandColour.DarkGrey;
                view.HighlightedBackgroundColour = BrandColour.Pink;
                view.TextColour = Colour.White;
                view.Text = Strings.ContactControllerFormSendButtonLabel;
                view.Actioned += OnSendActioned;
            });
        }

        /// <summary>
        /// Detaches the three Actioned handlers attached in ViewDidLoadShared so the buttons no
        /// longer call into this controller after unload.
        /// </summary>
        public override void ViewDidUnloadShared()
        {
            phoneNumber.Actioned -= OnPhoneNumberActioned;
            emailAddress.Actioned -= OnEmailAddressActioned;
            sendButton.Actioned -= OnSendActioned;

            base.ViewDidUnloadShared();
        }

        private void OnPhoneNumberActioned(object sender, EventArgs e)
        {
            TriggerPhoneCall(Strings.ContactControllerPhoneNumberCallable);
        }

        private void OnEmailAddressActioned(object sender, EventArgs e)
        {
            TriggerEmail(Strings.ContactControllerEmailAddress, Strings.ContactControllerEmailSubject);
        }

        /// <summary>
        /// Trimming makes whitespace-only input count as empty, and the null-conditional turns a
        /// null Text into null, which IsNullOrEmpty also rejects. Name, email and message are
        /// required; company and store are optional.
        /// </summary>
        private async void OnSendActioned(object sender, EventArgs e)
        {
            var name = nameField.Text?.Trim();
            var email = emailField.Text?.Trim();
            var company = companyField.Text?.Trim();
            var store = storeField.Text?.Trim();
            var message = messageField.Text?.Trim();

            if(string.IsNullOrEmpty(name) || string.IsNullOrEmpty(email) || string.IsNullOrEmpty(message))
            {
                // Nothing is sent in this branch; only a dismissible alert is shown.
                new Alert
                {
                    Mode = AlertMode.DismissOnAction,
                    Title = Strings.ContactControllerValidationFailureAlertTitle,
                    Message = Strings.ContactControllerValidationFailureAlertMessage,
                    PrimaryButton = Strings.OKButtonLabel,
                }.Open(this);
            }
            else
            {
                try
                {
                    // Each line ends with <br> for HTML rendering plus the newline AppendLine
                    // adds; a name of " Ann " becomes "Name: Ann<br>". A missing company or store
                    // is written as "not supplied", and the message is wrapped in a paragraph.
                    var builder = new StringBuilder();
                    builder.AppendLine($"Name: {name}<br>");
                    builder.AppendLine($"Email: {email}<br>");
                    builder.AppendLine($"Company: {(string.IsNullOrEmpty(company) ? "not supplied" : company)}<br>");
                    builder.AppendLine($"Store: {(string.IsNullOrEmpty(store) ? "not supplied" : store)}<br>");
                    builder.AppendLine($"<p>{message}</p>");

                    var api = App.ServiceProvider.GetService<IAPIClient>();

                    // Opened before the await with AlertMode.None, so it stays up while the
                    // request runs.
                    new Alert
                    {
                        Mode = AlertMode.None,
                        Title = Strings.ContactControllerSendingsAlertTitle,
                        Message = Strings.ContactControllerSendingsAlertMessage
                    }.Open(this);

                    // The token source cancels after 30 seconds. Any exception from this call
                    // skips the success alert and goes to the catch.
                    await api.SendTordaVelEmailAsync("tordaVeler app support request", builder.ToString(), "info@support.example", "tordaVeler", new CancellationTokenSource(TimeSpan.FromSeconds(30)).Token);

                    new Alert
                    {
                        Mode = AlertMode.DismissOnPrimaryAction,
                        Title = Strings.ContactControllerSuccessAlertTitle,
                        Message = Strings.ContactControllerSuccessAlertMessage,
                        PrimaryButton = Strings.OKButtonLabel,
                    }.Open(this);
                }
                catch(Exception ex)
                {
                    // Because the handler is async void, this catch is what stops exceptions from
                    // the body building, service lookup or send from escaping the handler; the
                    // alert appends the exception text on a new line after the generic error.
                    new Alert
                    {
                        Mode = AlertMode.DismissOnAction,
                        Title = Strings.ContactControllerValidationFailureAlertTitle,
                        Message = Strings.UnknownErrorMessage + "\n" + ex.Message,
                        PrimaryButton = Strings.OKButtonLabel,
                    }.Open(this);
                }
            }
        }

        #endregion

    }

}
