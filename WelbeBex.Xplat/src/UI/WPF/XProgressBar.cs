/*
 * Wraps a WPF ProgressBar with a range of 0 to 1, so Progress is a fraction: 0.25 fills a quarter
 * of the bar. Values outside that range are coerced to the nearest bound by ProgressBar. The IView
 * members map visibility, size and a solid background colour onto the control.
 */
using System.Windows.Controls;
using WelbeBex.Xplat.UI;

namespace WelbeBex.Xplat.UI.WPF
{
	public class XProgressBar : ProgressBar, IProgressBar
	{
		public XProgressBar() 
		{
			Height = 10;
			Minimum = 0.0;
			Maximum = 1.0;
		}

		#region IView Implementation
		public bool IsHidden
		{
			get { return this.Visibility == System.Windows.Visibility.Collapsed; }
			set { this.Visibility = value ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible; }
		}
		
		public int Width
		{
			get { return (int)this.GetWidth(); }
			set { base.Width = value; }
		}
		
		public int Height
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
		
		#region IProgressBar Implementation
		public float Progress 
		{ 
			get { return (float)this.Value; } 
			set { this.Value = value; }
		}

		/// <summary>
		/// Sets Value directly, the same as the Progress setter.
		/// </summary>
		public void SetProgress(float progress, bool animated) {
			this.Value = progress;
		}
		#endregion
	}
}
