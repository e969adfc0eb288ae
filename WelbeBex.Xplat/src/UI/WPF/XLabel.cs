/*
 * A WPF Label whose content is a single TextBlock, exposing the cross-platform label properties.
 * Text, font and truncation go to the TextBlock. Colours, content alignment and padding stay on
 * the Label, and its Foreground flows down to the block through WPF property inheritance. Gravity
 * and truncation settings are translated to WPF enums, with some WPF values folding into the
 * nearest cross-platform value when read. The constructor sets defaults: no padding, a transparent
 * background, black text, 14-point Arial, ellipsis truncation, vertical centring and one line.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WelbeBex.Graphics;

namespace WelbeBex.Xplat.UI.WPF
{
    public class XLabel : System.Windows.Controls.Label, ILabel, IView
    {
        /// <summary>
        /// The block that actually renders the text, installed as the Label's Content in the
        /// constructor.
        /// </summary>
        private TextBlock textBlock;
        private Font font;
        public XLabel()
        {
            this.textBlock = new TextBlock();
            this.Content = this.textBlock;
            this.Padding = new Thickness(0);
            // The Font and LineTruncationMode setters below write into textBlock, which is why it
            // is created and installed first.
            this.BackgroundColour = Colour.Transparent;
            this.TextColour = Colour.Black;
            this.Font = new Font(new Typeface("Arial"), 14);
            this.LineTruncationMode = LineTruncation.Ellipsis;
            this.VerticalGravity = VerticalGravity.Middle;
            this.MaximumLines = 1;
        }

        protected override System.Windows.Size ArrangeOverride(System.Windows.Size arrangeBounds)
        {
            var maxHeight = this.MaximumLines * (this.font.Size.Value * this.font.Typeface.FontFamily.LineSpacing);
            
            var sizeUsed = base.ArrangeOverride(arrangeBounds);
            return sizeUsed;
        }

        #region Base Control
        public bool IsHidden
        {
            get => this.Visibility == Visibility.Collapsed;
            set => this.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Hides Label.Width behind an int; the getter truncates the value GetWidth returns.
        /// </summary>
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
            get => ((SolidColorBrush)this.Background)?.Color ?? Colour.Transparent;
            set => this.Background = value;
        }

        public virtual void ConfigureDefaults()
        { }
        #endregion
        #region Label
        public Font Font
        {
            get => this.font;
            set
            {
                // Null is rejected up front because the lines below, and ArrangeOverride,
                // dereference font.Typeface and font.Size.
                if (value == null) throw new System.ArgumentNullException(nameof(value));
                this.font = value;
                // Family, size, style and weight are copied onto the TextBlock at assignment, so
                // the block shows the font that was assigned.
                this.textBlock.FontFamily = this.font.Typeface.FontFamily;
                this.textBlock.FontSize = this.font.Size.Value;
                this.textBlock.FontStyle = this.font.Typeface.Style;
                this.textBlock.FontWeight = this.font.Typeface.Weight;
            }
        }
        public Colour TextColour
        {
            get => ((SolidColorBrush)this.Foreground)?.Color ?? Colour.Transparent;
            // Foreground is set on the Label, and the TextBlock inherits it.
            set => this.Foreground = value;
        }
        public string Text
        {
            get => this.textBlock.Text;
            set => this.textBlock.Text = value;
        }
        public int MaximumLines { get; set; }
        public LineTruncation LineTruncationMode
        {
            get
            {
                // Both ellipsis kinds read as Ellipsis, but the setter always writes WordEllipsis,
                // so a CharacterEllipsis set directly on the block turns into WordEllipsis after
                // being read and written back.
                switch (this.textBlock.TextTrimming)
                {
                    case TextTrimming.CharacterEllipsis:
                    case TextTrimming.WordEllipsis:
                        return LineTruncation.Ellipsis;
                    case TextTrimming.None:
                    default:
                        return LineTruncation.Clip;
                }
            }
            set
            {
                switch (value)
                {
                    case LineTruncation.Ellipsis:
                        this.textBlock.TextTrimming = TextTrimming.WordEllipsis;
                        break;
                    case LineTruncation.Clip:
                    default:
                        this.textBlock.TextTrimming = TextTrimming.None;
                        break;
                }

            }
        }
        public HorizontalGravity HorizontalGravity
        {
            get
            {
                // Stretch reads as Left, so reading a Stretch alignment and writing it back leaves
                // Left.
                switch (this.HorizontalContentAlignment)
                {
                    case System.Windows.HorizontalAlignment.Center:
                        return Xplat.UI.HorizontalGravity.Centre;
                    case System.Windows.HorizontalAlignment.Right:
                        return Xplat.UI.HorizontalGravity.Right;
                    case System.Windows.HorizontalAlignment.Stretch:
                    case System.Windows.HorizontalAlignment.Left:
                    default:
                        return Xplat.UI.HorizontalGravity.Left;
                }
            }
            set
            {
                switch (value)
                {
                    case Xplat.UI.HorizontalGravity.Centre:
                        this.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
                        break;
                    case Xplat.UI.HorizontalGravity.Right:
                        this.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
                        break;
                    case Xplat.UI.HorizontalGravity.Left:
                    default:
                        this.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
                        break;
                }
            }
        }
        public VerticalGravity VerticalGravity
        {
            get
            {
                // Stretch and Center both read as Middle, and Middle is always written as Center.
                switch (this.VerticalContentAlignment)
                {
                    case System.Windows.VerticalAlignment.Top:
                        return Xplat.UI.VerticalGravity.Top;
                    case System.Windows.VerticalAlignment.Bottom:
                        return Xplat.UI.VerticalGravity.Bottom;
                    case System.Windows.VerticalAlignment.Stretch:
                    case System.Windows.VerticalAlignment.Center:
                    default:
                        return Xplat.UI.VerticalGravity.Middle;
                }
            }
            set
            {
                switch (value)
                {
                    case Xplat.UI.VerticalGravity.Top:
                        this.VerticalContentAlignment = System.Windows.VerticalAlignment.Top;
                        break;
                    case Xplat.UI.VerticalGravity.Bottom:
                        this.VerticalContentAlignment = System.Windows.VerticalAlignment.Bottom;
                        break;
                    case Xplat.UI.VerticalGravity.Middle:
                    default:
                        this.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
                        break;
                }
            }
        }

        public new EdgeInsets Padding
        {
            // The getter truncates each side to int. The setter passes the sides to Thickness in
            // its left, top, right, bottom order.
            get => new EdgeInsets((int)base.Padding.Top, (int)base.Padding.Left, (int)base.Padding.Bottom, (int)base.Padding.Right);
            set => base.Padding = new Thickness(value.Left, value.Top, value.Right, value.Bottom);
        }
    }

    #endregion
}
