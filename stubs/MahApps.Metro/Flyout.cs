// Stand-in for MahApps.Metro's Flyout (MahApps.Metro is not served here): a panel along one edge of the window's
// flyout layer, with a header and a close button, shown while it is open.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace MahApps.Metro.Controls
{
	/// <summary>
	/// Shows or hides a panel pinned to one edge of its container. Setting IsOpen shows or
	/// collapses the panel, and changing Position reruns Dock to set its alignments. Its template,
	/// built in code, puts a title bar holding the header and a close button above the content, and
	/// the close button clears IsOpen.
	/// </summary>
	public enum Position
	{
		Left,
		Right,
		Top,
		Bottom
	}

	public class Flyout : HeaderedContentControl
	{
		/// <summary>
		/// In this stub, opening only switches Visibility at once, whereas MahApps.Metro animates
		/// the flyout in.
		/// </summary>
		public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(nameof(IsOpen), typeof(bool), typeof(Flyout), new PropertyMetadata(false, (d, e) => ((Flyout)d).Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed));
		public static readonly DependencyProperty PositionProperty = DependencyProperty.Register(nameof(Position), typeof(Position), typeof(Flyout), new PropertyMetadata(Position.Left, (d, e) => ((Flyout)d).Dock()));
		public static readonly DependencyProperty TitleVisibilityProperty = DependencyProperty.Register(nameof(TitleVisibility), typeof(Visibility), typeof(Flyout), new PropertyMetadata(Visibility.Visible));
		public static readonly DependencyProperty CloseButtonVisibilityProperty = DependencyProperty.Register(nameof(CloseButtonVisibility), typeof(Visibility), typeof(Flyout), new PropertyMetadata(Visibility.Visible));

		public Flyout()
		{
			Visibility = Visibility.Collapsed;
			Background = new SolidColorBrush(Color.FromRgb(0x25, 0x25, 0x25));
			Foreground = Brushes.White;
			Template = CreateTemplate();
			Dock();
		}

		public bool IsOpen
		{
			get => (bool)GetValue(IsOpenProperty);
			set => SetValue(IsOpenProperty, value);
		}

		public Position Position
		{
			get => (Position)GetValue(PositionProperty);
			set => SetValue(PositionProperty, value);
		}

		public Visibility TitleVisibility
		{
			get => (Visibility)GetValue(TitleVisibilityProperty);
			set => SetValue(TitleVisibilityProperty, value);
		}

		public Visibility CloseButtonVisibility
		{
			get => (Visibility)GetValue(CloseButtonVisibilityProperty);
			set => SetValue(CloseButtonVisibilityProperty, value);
		}

		void Dock()
		{
			HorizontalAlignment = Position == Position.Left ? HorizontalAlignment.Left : Position == Position.Right ? HorizontalAlignment.Right : HorizontalAlignment.Stretch;
			VerticalAlignment = Position == Position.Top ? VerticalAlignment.Top : Position == Position.Bottom ? VerticalAlignment.Bottom : VerticalAlignment.Stretch;
		}

		ControlTemplate CreateTemplate()
		{
			var closeButton = new FrameworkElementFactory(typeof(Button));
			closeButton.SetValue(ContentProperty, "\u2715");
			closeButton.SetValue(DockPanel.DockProperty, System.Windows.Controls.Dock.Right);
			closeButton.SetBinding(VisibilityProperty, new Binding(nameof(CloseButtonVisibility)) { RelativeSource = RelativeSource.TemplatedParent });
			closeButton.AddHandler(Button.ClickEvent, new RoutedEventHandler((sender, e) => IsOpen = false));

			var header = new FrameworkElementFactory(typeof(ContentPresenter));
			header.SetValue(ContentPresenter.ContentSourceProperty, nameof(Header));

			var titleBar = new FrameworkElementFactory(typeof(DockPanel));
			titleBar.SetValue(DockPanel.DockProperty, System.Windows.Controls.Dock.Top);
			titleBar.SetBinding(VisibilityProperty, new Binding(nameof(TitleVisibility)) { RelativeSource = RelativeSource.TemplatedParent });
			titleBar.AppendChild(closeButton);
			titleBar.AppendChild(header);

			var layout = new FrameworkElementFactory(typeof(DockPanel));
			layout.SetBinding(Panel.BackgroundProperty, new Binding(nameof(Background)) { RelativeSource = RelativeSource.TemplatedParent });
			layout.AppendChild(titleBar);
			layout.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));

			return new ControlTemplate(typeof(Flyout)) { VisualTree = layout };
		}
	}
}
