/*
 * Wraps the WPF slider as a cross-platform slider fixed to the range 0 to 1, with whole-number
 * sizes and a float value. Writes from code go through SetValue, which raises a flag around the
 * base assignment. WPF calls OnValueChanged during that assignment, so the re-raised event reports
 * those changes as not coming from the user.
 */
using System;
using System.Windows.Controls;

namespace WelbeBex.Xplat.UI.WPF
{
	/// <summary>
	/// A slider whose value runs from 0 to 1. Its ValueChanged tells the user's drags from values set in code.
	/// </summary>
	public class XSlider : Slider, ISlider
	{
		bool isSettingValue;

		public XSlider()
		{
			Minimum = 0.0;
			Maximum = 1.0;
			IsMoveToPointEnabled = true;
		}

		#region IView Implementation
		public bool IsHidden
		{
			get { return this.Visibility == System.Windows.Visibility.Collapsed; }
			set { this.Visibility = value ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible; }
		}

		public new int Width
		{
			// The cast truncates, so a width of 120.7 reads as 120.
			get { return (int)this.GetWidth(); }
			set { base.Width = value; }
		}

		public new int Height
		{
			get { return (int)this.GetHeight(); }
			set { base.Height = value; }
		}

		public float WidthFloat
		{
			get { return this.GetWidth(); }
		}

		public float HeightFloat
		{
			get { return this.GetHeight(); }
		}

		public Colour BackgroundColour
		{
			get { return ((Background as System.Windows.Media.SolidColorBrush)?.Color) ?? Colour.Transparent; }
			set { this.Background = (System.Windows.Media.SolidColorBrush)value; }
		}
		#endregion

		public virtual void ConfigureDefaults() { }

		#region ISlider Implementation
		public new float Value
		{
			get { return (float)base.Value; }
			set { SetValue(value, false); }
		}

		public void SetValue(float value, bool animated)
		{
			isSettingValue = true;
			try
			{
				base.Value = value;
			}
			finally
			{
				// The flag is cleared in finally so that a throwing handler cannot leave later
				// drags marked as set from code.
				isSettingValue = false;
			}
		}

		public new event EventHandler<SliderValueChangedEventArgs> ValueChanged;

		protected override void OnValueChanged(double oldValue, double newValue)
		{
			base.OnValueChanged(oldValue, newValue);
			ValueChanged?.Invoke(this, new SliderValueChangedEventArgs((float)newValue, !isSettingValue));
		}
		#endregion
	}
}
