/*
 * Adapts a MahApps toggle switch to the cross-platform toggle switch and view interfaces. Size,
 * visibility and background map onto the WPF properties. Each Toggled event is raised again as
 * ValueChanged, carrying the new on state.
 */
using System;
using System.Windows;
using WelbeBex.Xplat.UI;
using WelbeBex.Xplat.UI.WPF;

namespace tordaVel.Player.UI.Views
{
	public class ToggleSwitch : MahApps.Metro.Controls.ToggleSwitch, IToggleSwitch, IView
	{
		public ToggleSwitch()
		{
			Configure();

			Width = 48;
			Toggled += OnToggled;

			SnapsToDevicePixels = true;
		}

		public void ConfigureDefaults() => Configure();

		private void Configure()
		{
		}

		public bool IsHidden
		{
			get => Visibility == Visibility.Hidden;
			set => Visibility = value ? Visibility.Hidden : Visibility.Visible;
		}

		public new int Width
		{
			// Rounds up, so a width of 47.2 reads as 48.
			get => (int) Math.Ceiling(base.Width);
			set => base.Width = value;
		}

		public new int Height
		{
			get => (int) Math.Ceiling(base.Height);
			set => base.Height = value;
		}

		public float WidthFloat => (float) base.Width;

		public float HeightFloat => (float) base.Height;

		public Colour BackgroundColour
		{
			// A brush that is not solid, or a missing brush, reads as transparent.
			get => (Colour) ((Background as System.Windows.Media.SolidColorBrush)?.Color ?? (System.Windows.Media.Color) Colour.Transparent);
			set => Background = value;
		}

		public event EventHandler<ToggleSwitchValueChangedEventArgs> ValueChanged;

		public bool On
		{
			get => IsOn;
			set => SetOn(value, false);
		}

		public void SetOn(bool on, bool animated)
		{
			// The animated flag has no effect on how the state is set.
			IsOn = on;
		}

		private void OnToggled(object sender, RoutedEventArgs e)
		{
			var s = (ToggleSwitch) sender;
			// The second argument is always true, whatever caused the change.
			ValueChanged?.Invoke(this, new ToggleSwitchValueChangedEventArgs(s.IsOn, true));
		}
	}
}
