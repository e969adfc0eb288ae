/*
 * Hosts a MahApps ProgressRing as content and exposes it as an ISpinner. The spinner starts
 * hidden, 40 by 40 and black. Width and Height are applied to both the wrapper and the ring so
 * they stay the same size. Colour reads and writes the ring's foreground brush.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using MahApps.Metro.Controls;

namespace WelbeBex.Xplat.UI.WPF
{
	public class XSpinner : ContentControl, ISpinner
	{
		private ProgressRing nativeSpinner;
	
		public XSpinner() 
		{
			ResourceDictionary dict = ProgressRing.LoadTemplate();
			
			// Down and dirty way of finding the default ControlTemplate, that doesn't use AlternativeKey because Microsoft in their infinite wisdom didin't include
			// a reference to the resource Uri, without which its impossible to get the original key unless you hard code it.
			nativeSpinner = new ProgressRing();
			// Uses the first Style the dictionary's key enumeration yields. The ring keeps its
			// default style if the dictionary holds none.
			foreach(object key in dict.Keys)
			{
				object value = dict[key];
				
				if (value is System.Windows.Style) {
					nativeSpinner.Style = (System.Windows.Style)value;
					break;
				}
			}
			
			this.Content = nativeSpinner;
			
			// The spinner is not shown until Start is called or IsHidden is cleared.
			this.IsHidden = true;
			this.Width = 40;
			this.Height = 40;
			this.Colour = WelbeBex.Xplat.UI.Colour.Black;
		}
	
		#region IView Implementation
		public bool IsHidden
		{
			get { return this.Visibility == Visibility.Collapsed; }
			set { this.Visibility = value ? Visibility.Collapsed : Visibility.Visible; }
		}
		
		public int Width
		{
			get { return (int)this.GetWidth(); }
			set { base.Width = value; nativeSpinner.Width = value; }
		}
		
		public int Height
		{
			get { return (int)this.GetHeight(); }
			set { base.Height = value; nativeSpinner.Height = value; }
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
		
		#region ISpinner Implementation
		public Colour Colour 
		{ 
			get { return ((nativeSpinner.Foreground as System.Windows.Media.SolidColorBrush)?.Color) ?? Colour.Transparent; } 
			set { nativeSpinner.Foreground = (System.Windows.Media.SolidColorBrush)value; }
		}
		
		public void Start() {
			this.Visibility = Visibility.Visible;
		}
		
		public void Stop() {
			// Hidden keeps the spinner's layout space, whereas setting IsHidden collapses it.
			this.Visibility = Visibility.Hidden;
		}
		#endregion
	}
}
