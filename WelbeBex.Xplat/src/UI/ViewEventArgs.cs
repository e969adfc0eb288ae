using System;

namespace WelbeBex.Xplat.UI
{
	public class TextChangedEventArgs : EventArgs
	{
		public TextChangedEventArgs(string text)
		{
			Text = text;
		}

		public string Text { get; }
	}

	public class SliderValueChangedEventArgs : EventArgs
	{
		/// <summary>
		/// isFromUserInteraction tells a change the user made apart from a value set in code.
		/// </summary>
		public SliderValueChangedEventArgs(float value, bool isFromUserInteraction)
		{
			Value = value;
			IsFromUserInteraction = isFromUserInteraction;
		}

		public float Value { get; }

		public bool IsFromUserInteraction { get; }
	}

	public class ToggleSwitchValueChangedEventArgs : EventArgs
	{
		public ToggleSwitchValueChangedEventArgs(bool on, bool isFromUserInteraction)
		{
			On = on;
			IsFromUserInteraction = isFromUserInteraction;
		}

		public bool On { get; }

		public bool IsFromUserInteraction { get; }
	}

	/// <summary>
	/// Carries no data; raising the event is the whole signal.
	/// </summary>
	public class TabBarItemActionedEventArgs : EventArgs
	{
	}

	public class NavigationBarConfiguration
	{
	}

	public class TabBarConfiguration
	{
	}

	public class ImageViewLoadOptions
	{
	}

	public class ImageLoadOptions
	{
	}

	public class ImageLoadResult
	{
	}
}
