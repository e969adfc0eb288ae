// Stand-in for MahApps.Metro's ToggleSwitch (MahApps.Metro is not served here): a button that is on or off, and
// raises Toggled each time that changes.
using System.Windows;
using System.Windows.Controls.Primitives;

namespace MahApps.Metro.Controls
{
	public class ToggleSwitch : ToggleButton
	{
		public static readonly RoutedEvent ToggledEvent = EventManager.RegisterRoutedEvent(nameof(Toggled), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ToggleSwitch));

		public bool IsOn
		{
			get => IsChecked == true;
			set => IsChecked = value;
		}

		public event RoutedEventHandler Toggled
		{
			add => AddHandler(ToggledEvent, value);
			remove => RemoveHandler(ToggledEvent, value);
		}

		protected override void OnChecked(RoutedEventArgs e)
		{
			base.OnChecked(e);
			Content = "On";
			RaiseEvent(new RoutedEventArgs(ToggledEvent, this));
		}

		protected override void OnUnchecked(RoutedEventArgs e)
		{
			base.OnUnchecked(e);
			Content = "Off";
			RaiseEvent(new RoutedEventArgs(ToggledEvent, this));
		}
	}
}
