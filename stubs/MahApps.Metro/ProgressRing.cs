// Stand-in for MahApps.Metro's ProgressRing (MahApps.Metro is not served here): a ring of dashes, drawn in the
// control's Foreground, that turns while it is shown. LoadTemplate gives the style that draws it.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace MahApps.Metro.Controls
{
	public class ProgressRing : Control
	{
		public static ResourceDictionary LoadTemplate()
		{
			var ring = new FrameworkElementFactory(typeof(Ellipse), "Ring");
			ring.SetValue(Shape.StrokeThicknessProperty, 4.0);
			ring.SetValue(Shape.StrokeDashArrayProperty, new DoubleCollection { 3, 2 });
			ring.SetBinding(Shape.StrokeProperty, new Binding(nameof(Foreground)) { RelativeSource = RelativeSource.TemplatedParent });
			ring.SetValue(RenderTransformOriginProperty, new Point(0.5, 0.5));
			ring.SetValue(RenderTransformProperty, new RotateTransform());

			var turn = new DoubleAnimation(0, 360, new Duration(TimeSpan.FromSeconds(1.5))) { RepeatBehavior = RepeatBehavior.Forever };
			Storyboard.SetTargetName(turn, "Ring");
			Storyboard.SetTargetProperty(turn, new PropertyPath("RenderTransform.Angle"));
			var storyboard = new Storyboard();
			storyboard.Children.Add(turn);

			var template = new ControlTemplate(typeof(ProgressRing)) { VisualTree = ring };
			template.Triggers.Add(new EventTrigger(LoadedEvent) { Actions = { new BeginStoryboard { Storyboard = storyboard } } });

			var style = new Style(typeof(ProgressRing));
			style.Setters.Add(new Setter(TemplateProperty, template));

			return new ResourceDictionary { [typeof(ProgressRing)] = style };
		}
	}
}
