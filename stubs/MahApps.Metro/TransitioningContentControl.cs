// Stand-in for MahApps.Metro's TransitioningContentControl (MahApps.Metro is not served here): content that fades in,
// or slides in from the side its transition names, each time it changes.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace MahApps.Metro.Controls
{
	public enum TransitionType
	{
		Normal,
		Left,
		Right
	}

	public class TransitioningContentControl : ContentControl
	{
		static readonly Duration TransitionDuration = new Duration(TimeSpan.FromMilliseconds(250));

		public TransitionType Transition { get; set; }

		protected override void OnContentChanged(object oldContent, object newContent)
		{
			base.OnContentChanged(oldContent, newContent);

			if (!(newContent is UIElement element))
				return;

			if (Transition == TransitionType.Normal)
			{
				element.BeginAnimation(OpacityProperty, new DoubleAnimation(0, 1, TransitionDuration));
				return;
			}

			// Left: the new content moves leftwards, in from the right edge; Right: in from the left edge.
			var slide = new TranslateTransform();
			element.RenderTransform = slide;
			var distance = ActualWidth > 0 ? ActualWidth : 300;
			slide.BeginAnimation(TranslateTransform.XProperty, new DoubleAnimation(Transition == TransitionType.Left ? distance : -distance, 0, TransitionDuration) { EasingFunction = new QuadraticEase() });
		}
	}
}
