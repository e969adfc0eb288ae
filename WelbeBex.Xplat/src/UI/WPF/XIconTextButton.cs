/*
 * A bordered WPF control that shows an icon beside a text label and raises Actioned when the left
 * mouse button is released over it. A Grid child holds either a horizontal StackPanel, for the
 * centred icon-and-text layout, or a Canvas, for the layouts with the label spanning the button
 * and the icon set near one edge. BindLayout rebuilds that tree when the grid resizes, the icon
 * changes or the alignment changes. Mouse movement swaps in the highlighted background, text
 * colour and icon, and leaving restores them from the stored fields.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WelbeBex.Xplat.UI.WPF
{
    public class XIconTextButton : System.Windows.Controls.Border, IIconTextButton, IButtonView, IView, ITextButton
    {
        private System.Windows.Controls.Grid layout;
        private IconTextButtonAlignment alignment;
        /// <summary>
        /// Kept apart from Background because hovering overwrites Background, and OnMouseLeave
        /// restores from this field.
        /// </summary>
        private WelbeBex.Xplat.UI.Colour backgroundColour;
        private WelbeBex.Xplat.UI.Colour textColour;
        /// <summary>
        /// Null means no highlight text colour was set, so hovering leaves the label colour alone;
        /// the public getter hides the null by falling back to textColour.
        /// </summary>
        private WelbeBex.Xplat.UI.Colour? highlightedTextColour;
        private WelbeBex.Xplat.UI.Image icon;
        private System.Windows.Controls.Canvas canvasLayout;
        private System.Windows.Controls.StackPanel stackLayout;

        public XIconTextButton()
        {
            this.layout = new Grid() { Name = "Layout" };
            // Positions are computed from ActualWidth and ActualHeight, which stay zero until WPF
            // has measured the views, so the layout is rebuilt each time the grid's size changes.
            this.layout.SizeChanged += (a, b) => { this.BindLayout(); };
            this.Child = this.layout;

            this.canvasLayout = new Canvas();
            this.stackLayout = new StackPanel() { Orientation = System.Windows.Controls.Orientation.Horizontal };

            this.IconView = new XImageView();
            this.IconView.Margin = new Thickness(0);
            this.IconView.ScaleMode = ImageScaleMode.None;
            this.IconView.BackgroundColour = Colour.Transparent;
            this.IconView.SetValue(RenderOptions.BitmapScalingModeProperty, BitmapScalingMode.HighQuality);

            this.LabelView = new XLabel();
            this.LabelView.Margin = new Thickness(0);
            this.LabelView.Padding = new Thickness(0, 3, 0, 0);
            this.LabelView.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;

            // Set only once IconView and LabelView exist, because the Alignment setter calls
            // BindLayout, which adds and sizes both views.
            this.Alignment = IconTextButtonAlignment.CentredIconAndText;
            this.BorderWidth = 1;
            this.BorderColour = Colour.Black;
            this.CornerRadius = 0;
            this.BackgroundColour = Colour.White;
            this.HighlightedBackgroundColour = Colour.FromRGB(220, 220, 220);
            this.TextColour = Colour.Black;
        }

        public XImageView IconView { get; }
        public XLabel LabelView { get; }

        protected override void OnMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            this.Actioned?.Invoke(this, null);
        }

        /// <summary>
        /// The hover state is applied on every mouse move, not once on entry; the icon is
        /// reassigned only when it differs from the one shown.
        /// </summary>
        protected override void OnMouseMove(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseMove(e);
            this.Background = this.HighlightedBackgroundColour;
            if (this.highlightedTextColour != null)
            {
                this.LabelView.TextColour = this.highlightedTextColour.Value;
            }
            if (this.HighlightedIcon != null && this.IconView.Image != this.HighlightedIcon)
            {
                this.IconView.Image = this.HighlightedIcon;
            }
        }

        /// <summary>
        /// Restores backgroundColour, TextColour and icon, undoing whatever OnMouseMove applied.
        /// </summary>
        protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            this.Background = this.backgroundColour;
            this.LabelView.TextColour = this.TextColour;
            this.IconView.Image = this.icon;
        }

        /// <summary>
        /// Both containers are detached from the grid, and both views from both containers, before
        /// anything is reattached, because a WPF element can have only one parent and the alignment
        /// may have moved between the stack and the canvas.
        /// </summary>
        private void BindLayout()
        {
            this.layout.Children.Remove(this.canvasLayout);
            this.layout.Children.Remove(this.stackLayout);
            this.stackLayout.Children.Remove(this.IconView);
            this.stackLayout.Children.Remove(this.LabelView);
            this.canvasLayout.Children.Remove(this.IconView);
            this.canvasLayout.Children.Remove(this.LabelView);
            switch (this.Alignment)
            {
                case IconTextButtonAlignment.CentredIconAndText:
                    this.layout.Children.Add(this.stackLayout);
                    this.stackLayout.Children.Add(this.IconView);
                    this.stackLayout.Children.Add(this.LabelView);
                    // The stack width is the sum of the measured widths: a 24-pixel icon and a
                    // 60-pixel label give 84. The translate transforms then shift each view by its
                    // adjustment without changing the layout size.
                    this.stackLayout.Width = this.IconView.ActualWidth + this.LabelView.ActualWidth;
                    this.IconView.RenderTransform = new TranslateTransform(this.IconHorizontalPositionAdjustment, 0);
                    this.LabelView.RenderTransform = new TranslateTransform(this.TextHorizontalPositionAdjustment, 0);
                    break;
                case IconTextButtonAlignment.RightIconCentredText:
                case IconTextButtonAlignment.LeftIconCentredText:
                    this.layout.Children.Add(this.canvasLayout);
                    this.canvasLayout.Children.Add(this.IconView);
                    this.canvasLayout.Children.Add(this.LabelView);
                    // The label fills the whole grid, with fractions truncated, so its centred
                    // content alignment centres the text across the button, while the icon shares
                    // the same canvas area.
                    this.LabelView.Width = (int)this.layout.ActualWidth;
                    this.LabelView.Height = (int)this.layout.ActualHeight;
                    this.IconView.Height = (int)this.layout.ActualHeight;
                    if (this.Alignment == IconTextButtonAlignment.RightIconCentredText)
                    {
                        this.IconView.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                        // This margin puts the icon's right edge 10 + adjustment pixels from the
                        // grid's right side: a grid of 200, an icon of 24 and an adjustment of 0
                        // give a margin of 166.
                        this.IconView.Margin = new Thickness(this.layout.ActualWidth - this.IconView.ActualWidth - (10 + this.IconHorizontalPositionAdjustment), 0.0, 0.0, 0.0);
                    }
                    else
                    {
                        this.IconView.Margin = new Thickness(10 + this.IconHorizontalPositionAdjustment, 0.0, 0.0, 0.0);
                    }
                    break;
                // Any other alignment leaves the grid empty, since both containers were removed
                // above.
                default:
                    return;
            }
        }

        #region Base Control
        public bool IsHidden
        {
            get => this.Visibility == Visibility.Collapsed;
            set => this.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
        }

        public new int Width
        {
            get => (int)this.GetWidth();
            set => base.Width = value;
        }

        public new int Height
        {
            get => (int)this.GetHeight();
            set => base.Height = value;
        }

        public float WidthFloat => this.GetWidth();

        public float HeightFloat => this.GetHeight();

        public Colour BackgroundColour
        {
            get => this.backgroundColour;
            set
            {
                this.backgroundColour = value;
                this.Background = value;
            }
        }

        public virtual void ConfigureDefaults()
        { }
        #endregion
        #region IconTextButtonControl
        public Image Icon
        {
            get => this.icon;
            set
            {
                this.icon = value;
                this.IconView.Image = value;
                this.BindLayout();
            }
        }
        public Image HighlightedIcon { get; set; }
        public Colour BorderColour
        {
            // The value is read back by casting the border brush to SolidColorBrush; a null brush
            // gives Transparent.
            get => ((SolidColorBrush)this.BorderBrush)?.Color ?? Colour.Transparent;
            set => this.BorderBrush = value;
        }
        public float BorderWidth
        {
            // Only the left thickness is read, while the setter writes one width to all four
            // sides, so the two agree only while BorderThickness is set through this property.
            get => (float)this.BorderThickness.Left;
            set => this.BorderThickness = new Thickness(value, value, value, value);
        }
        public new float CornerRadius
        {
            get => (float)base.CornerRadius.TopLeft;
            set => base.CornerRadius = new System.Windows.CornerRadius(value);
        }
        public Colour HighlightedBackgroundColour { get; set; }

        public Font Font
        {
            get => this.LabelView.Font;
            set => this.LabelView.Font = value;
        }
        public Colour TextColour
        {
            get => this.textColour;
            set
            {
                this.textColour = value;
                this.LabelView.Foreground = value;
            }
        }
        public Colour HighlightedTextColour
        {
            // Assigning any value stores it, which turns on hover text colouring from then on.
            get => this.highlightedTextColour ?? this.textColour;
            set => this.highlightedTextColour = value;
        }
        public string Text
        {
            get => this.LabelView.Text;
            set => this.LabelView.Text = value;
        }

        public IconTextButtonAlignment Alignment
        {
            get => this.alignment;
            set
            {
                this.alignment = value;
                this.BindLayout();
            }
        }
        /// <summary>
        /// In the centred layout both adjustments shift the views through render transforms; in the
        /// edge layouts only the icon adjustment is used, added to the 10-pixel inset.
        /// </summary>
        public int IconHorizontalPositionAdjustment { get; set; }
        public int TextHorizontalPositionAdjustment { get; set; }

        public event EventHandler Actioned;
        #endregion
    }
}
