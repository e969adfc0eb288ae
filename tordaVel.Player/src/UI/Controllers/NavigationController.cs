/*
 * Keeps a stack of view controllers in a WPF grid with a 50-unit navigation bar (back button,
 * title, right-hand item holder) above a content area showing the topmost controller. Push, pop
 * and set change the observable stack, whose change handler links every controller back to this
 * instance, shows the back button only when more than one entry exists, and takes the title from
 * the top entry. Each mutating method then puts the new top into the transitioning content
 * control, choosing the slide direction from its animated flag. Services are fetched through Once
 * from App.ServiceProvider.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using MahApps.Metro.Controls;

using WelbeBex.Xplat.Location;
using WelbeBex.Xplat.UI;
using WelbeBex.Xplat.UI.WPF;
using WelbeBex.Xplat;

using Grid = System.Windows.Controls.Grid;
using Button = System.Windows.Controls.Button;
using Label = System.Windows.Controls.Label;

using tordaVel.Player.Services;

namespace tordaVel.Player.UI.Controllers
{
    /// <summary>
    /// View Controller that keeps a stack of View Controllers and manages pushing,
    /// popping and showing the topmost View Controller's view.
    /// </summary>
    public class NavigationController : ViewController
    {
        /// <summary>
        /// Ordered bottom to top: the last item is the visible controller and supplies the bar
        /// title.
        /// </summary>
        readonly ObservableCollection<ViewController> viewControllers = new ObservableCollection<ViewController>();

        Grid navigationBar;
        XImageButton backButton;
        XLabel navigationTitle;
        XContainerView rightBarItemHolder;

        TransitioningContentControl contentView;

        /// <summary>
        /// Initializes a new instance of the <see cref="NavigationController"/> class.
        /// </summary>
        public NavigationController()
        {
            // Subscribed before anything is added, so the constructor taking a root controller
            // also updates the bar.
            viewControllers.CollectionChanged += ViewControllersCollectionChanged;

            // Row 0 is a fixed 50-unit bar; row 1 gives all remaining height to the content.
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            ClipToBounds = true;
            Background = (SolidColorBrush)WelbeBex.Xplat.UI.Colour.White;

            // Only the bottom edge has thickness, drawing a single keyline under the bar.
            Border border = new Border { BorderBrush = (SolidColorBrush)BrandColour.MediumKeyline, BorderThickness = new Thickness(0, 0, 0, 1) };
            Grid.SetRow(border, 0);
            Children.Add(border);

            navigationBar = new tordaVel.Player.UI.Views.LayoutGrid { Background = (SolidColorBrush)WelbeBex.Xplat.UI.Colour.White, Margin = new Thickness(15, 0, 15, 0) };
            // Auto columns size to the back button and right items, and the star column gives the
            // title the rest.
            navigationBar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) });
            navigationBar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            navigationBar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) });
            border.Child = navigationBar;

            backButton = this.CreateView<XImageButton>(view =>
            {
                view.Width = 40;
                // A render transform moves the drawn chevron 13 units left without changing the
                // space the layout gives it.
                view.RenderTransform = new TranslateTransform(-13, 0);
                view.Image = Icon.Image("chevron-left", 20, BrandColour.MediumGrey);
                view.HighlightedImage = Icon.Image("chevron-left", 20, BrandColour.Pink);
                view.Actioned += BackButtonTapped;
                Grid.SetColumn(view, 0);
                navigationBar.Children.Add(view);
            });

            navigationTitle = this.CreateView<tordaVel.Player.UI.Views.Label>(view =>
            {
                view.VerticalAlignment = VerticalAlignment.Center;
                view.Font = BrandFont.CachetMedium(22);
                view.TextColour = BrandColour.Blue;
                Grid.SetColumn(view, 1);
                navigationBar.Children.Add(view);
            });

            rightBarItemHolder = this.CreateView<XContainerView>(view =>
            {
                Grid.SetColumn(view, 2);
                navigationBar.Children.Add(view);
            });

            contentView = new TransitioningContentControl { Background = (SolidColorBrush)BrandColour.DarkGrey };
            Grid.SetRow(contentView, 1);
            Children.Add(contentView);
        }

        /// <summary>
        /// Goes through the ViewControllers setter, so the root is shown without animation.
        /// </summary>
        public NavigationController(ViewController rootViewController) : this()
        {
            ViewControllers = new List<ViewController> { rootViewController };
        }

        public XContainerView RightBarItemHolder => rightBarItemHolder;

        /// <summary>
        /// Runs on every Add, Remove and Clear. Clear leaves the stack empty, so the guard skips
        /// and the bar keeps its old state until the next Add; setting three controllers fires four
        /// times and ends with the back button visible and the third controller's title.
        /// </summary>
        void ViewControllersCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {       
            // Controllers are re-linked on every change, not just new ones, so the whole stack
            // always points at this instance.
            if (viewControllers.Count > 0)
            {
                foreach (var viewController in viewControllers)
                {
                    viewController.NavigationController = this;
                }

                backButton.Visibility = viewControllers.Count > 1 ? Visibility.Visible : Visibility.Collapsed;
                navigationTitle.Text = viewControllers.Last().Title;
            }
        }
            
        void BackButtonTapped(object sender, EventArgs e)
        {
            PopViewController(true);
        }

        public List<ViewController> ViewControllers
        {
            // Returns a copy, so editing the returned list does not touch the stack; use the
            // setter or SetViewControllers instead.
            get => viewControllers.ToList();
            set => SetViewControllers(value, false);
        }

        public void SetViewControllers(List<ViewController> controllers, bool animated)
        {
            // Null and empty input are rejected before Clear, so a bad call leaves the current
            // stack unchanged.
            if (controllers is null)
            {
                throw new ArgumentNullException(nameof(controllers), "At least one ViewController must be in the collection.");
            }

            if (controllers.Count == 0)
            {
                throw new ArgumentOutOfRangeException(nameof(controllers), "At least one ViewController must be in the collection.");
            }

            viewControllers.Clear();
            foreach (var vc in controllers)
            {
                viewControllers.Add(vc);
            }

            // The content swap here always uses the Normal transition.
            contentView.Transition = TransitionType.Normal;
            // Taken from the argument, which ends with the same controller that now tops the
            // stack.
            contentView.Content = controllers.Last();
        }

        public void PopViewController(bool animated)
        {
            // The root is never popped: with one entry this does nothing and the back button is
            // already hidden.
            if (viewControllers.Count > 1)
            {
                viewControllers.Remove(viewControllers.Last());

                // Pop slides Right, the mirror of the Left slide used by push.
                contentView.Transition = animated ? TransitionType.Right : TransitionType.Normal;
                // Removal already fired the change handler, so the title has moved to this
                // controller before it is shown.
                contentView.Content = viewControllers.Last();
            }
        }

        public void PushViewController(ViewController viewController, bool animated)
        {
            viewControllers.Add(viewController);

            // The change handler has updated the title and back button by the time the new view is
            // displayed.
            contentView.Transition = animated ? TransitionType.Left : TransitionType.Normal;
            contentView.Content = viewController;
        }

        /// <summary>
        /// Resolved from the IApplication registration and cast to IUIApplication, so the
        /// registered object must implement both.
        /// </summary>
        protected IUIApplication Application => Once<IUIApplication>.Get(() => (IUIApplication)App.ServiceProvider.GetService(typeof(IApplication)));

        protected ISettingsService Settings => Once<ISettingsService>.Get(() => (ISettingsService)App.ServiceProvider.GetService(typeof(ISettingsService)));

        protected IHardwareInfo HardwareInfo => Once<IHardwareInfo>.Get(() => (IHardwareInfo)App.ServiceProvider.GetService(typeof(IHardwareInfo)));

        protected IPlatformService Platform => Once<IPlatformService>.Get(() => (IPlatformService)App.ServiceProvider.GetService(typeof(IPlatformService)));

        protected static WelbeBex.Graphics.Icons.XIconService Icon => Once<WelbeBex.Graphics.Icons.XIconService>.Get(() => (WelbeBex.Graphics.Icons.XIconService)App.ServiceProvider.GetService(typeof(WelbeBex.Graphics.Icons.XIconService)));

        /// <summary>
        /// Pushes a new PlaybackController only when the hardware reports a phone; on other devices
        /// nothing happens.
        /// </summary>
        public void PushPlaybackController(bool animated)
        {
            if (HardwareInfo.IsPhone())
            {
                PushViewController(new PlaybackController(), animated);
            }
        }

        public void PresentPlaybackController(bool animated)
        {
        }
    }
}
