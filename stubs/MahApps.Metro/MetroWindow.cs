// Stand-in for MahApps.Metro's MetroWindow (MahApps.Metro is not served here): a window that draws its own title bar,
// with the window's title (in its TitleTemplate) and buttons, above its content, and shows its flyouts over both.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace MahApps.Metro.Controls
{
	public class MetroWindow : Window
	{
		readonly Grid layout = new Grid();
		readonly Border titleBar = new Border();
		readonly ContentControl contentHost = new ContentControl { Focusable = false };
		readonly ContentPresenter titlePresenter = new ContentPresenter();
		Brush windowTitleBrush = Brushes.DodgerBlue;
		Brush nonActiveWindowTitleBrush;

		public MetroWindow()
		{
			WindowStyle = WindowStyle.None;

			WindowButtonCommands = new WindowButtonCommands(this);
			Flyouts = new FlyoutsControl();

			layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

			var titleLayout = new DockPanel();
			DockPanel.SetDock(WindowButtonCommands, Dock.Right);
			titleLayout.Children.Add(WindowButtonCommands);
			titlePresenter.SetBinding(ContentPresenter.ContentProperty, new System.Windows.Data.Binding(nameof(Title)) { Source = this });
			titleLayout.Children.Add(titlePresenter);
			titleBar.Child = titleLayout;
			titleBar.MouseLeftButtonDown += OnTitleBarMouseLeftButtonDown;
			layout.Children.Add(titleBar);

			Grid.SetRow(contentHost, 1);
			layout.Children.Add(contentHost);

			Grid.SetRowSpan(Flyouts, 2);
			layout.Children.Add(Flyouts);

			TitleBarHeight = 30;
			Activated += (sender, e) => UpdateTitleBarBrush();
			Deactivated += (sender, e) => UpdateTitleBarBrush();
			UpdateTitleBarBrush();

			Content = layout;
		}

		public int TitleBarHeight
		{
			get => (int)titleBar.Height;
			set => titleBar.Height = value;
		}

		public bool ShowMinButton
		{
			get => WindowButtonCommands.MinimiseButton.Visibility == Visibility.Visible;
			set => WindowButtonCommands.MinimiseButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
		}

		public bool ShowMaxRestoreButton
		{
			get => WindowButtonCommands.MaximiseRestoreButton.Visibility == Visibility.Visible;
			set => WindowButtonCommands.MaximiseRestoreButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
		}

		public Brush WindowTitleBrush
		{
			get => windowTitleBrush;
			set { windowTitleBrush = value; UpdateTitleBarBrush(); }
		}

		/// <summary>
		/// The title bar's brush while the window is not active; the <see cref="WindowTitleBrush"/> when none is set.
		/// </summary>
		public Brush NonActiveWindowTitleBrush
		{
			get => nonActiveWindowTitleBrush;
			set { nonActiveWindowTitleBrush = value; UpdateTitleBarBrush(); }
		}

		public WindowButtonCommands WindowButtonCommands { get; }

		/// <summary>
		/// How the title bar shows the window's title.
		/// </summary>
		public DataTemplate TitleTemplate
		{
			get => titlePresenter.ContentTemplate;
			set => titlePresenter.ContentTemplate = value;
		}

		public FlyoutsControl Flyouts { get; }

		protected override void OnContentChanged(object oldContent, object newContent)
		{
			base.OnContentChanged(oldContent, newContent);

			// The window's own layout stays its content; what the window is given goes below the title bar.
			if (newContent != layout)
			{
				Content = layout;
				contentHost.Content = newContent;
			}
		}

		void UpdateTitleBarBrush()
		{
			titleBar.Background = IsActive || nonActiveWindowTitleBrush == null ? windowTitleBrush : nonActiveWindowTitleBrush;
		}

		void OnTitleBarMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			DragMove();
		}
	}

	/// <summary>
	/// The minimise, maximise/restore and close buttons of a <see cref="MetroWindow"/>, drawn in its <see cref="Control.Foreground"/>.
	/// </summary>
	public class WindowButtonCommands : ContentControl
	{
		readonly Window window;

		public WindowButtonCommands(Window window)
		{
			this.window = window;
			HorizontalAlignment = HorizontalAlignment.Right;
			Foreground = Brushes.White;
			Focusable = false;

			MinimiseButton = CreateButton("\u2013", () => window.WindowState = WindowState.Minimized);
			MaximiseRestoreButton = CreateButton("\u25A1", ToggleMaximised);
			var closeButton = CreateButton("\u2715", window.Close);

			var buttons = new StackPanel { Orientation = Orientation.Horizontal };
			buttons.Children.Add(MinimiseButton);
			buttons.Children.Add(MaximiseRestoreButton);
			buttons.Children.Add(closeButton);
			Content = buttons;
		}

		internal Button MinimiseButton { get; }

		internal Button MaximiseRestoreButton { get; }

		void ToggleMaximised()
		{
			window.WindowState = window.WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
		}

		Button CreateButton(string symbol, System.Action action)
		{
			var button = new Button { Content = symbol, Width = 46, Background = Brushes.Transparent, BorderThickness = new Thickness(0), Focusable = false };
			button.SetBinding(ForegroundProperty, new System.Windows.Data.Binding(nameof(Foreground)) { Source = this });
			button.Click += (sender, e) => action();
			return button;
		}
	}

	/// <summary>
	/// The layer of a <see cref="MetroWindow"/> that holds its flyouts, one over another.
	/// </summary>
	public class FlyoutsControl : ItemsControl
	{
		public FlyoutsControl()
		{
			ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(Grid)));
		}
	}
}
