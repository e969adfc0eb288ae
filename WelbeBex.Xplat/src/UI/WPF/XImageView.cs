/*
 * A Grid that hosts a single WPF Image control and maps the cross-platform image properties onto
 * it. Image goes to the control's Source, and ScaleMode translates to and from the control's
 * Stretch setting. Visibility, size and background map to the grid itself, with the same
 * int-truncating Width and Height and the same collapse-to-hide rule as the other views.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WelbeBex.Xplat.UI.WPF
{
    public class XImageView : System.Windows.Controls.Grid, IImageView, IView
    {
        private System.Windows.Controls.Image imageControl;

        public XImageView()
        {
            this.imageControl = new System.Windows.Controls.Image();
            this.Children.Add(this.imageControl);
            // ExactFit, the default, stretches the image to fill the grid in both directions and
            // ignores its aspect ratio.
            this.ScaleMode = ImageScaleMode.ExactFit;
            this.imageControl.SetValue(RenderOptions.BitmapScalingModeProperty, System.Windows.Media.BitmapScalingMode.HighQuality);
        }

        #region Base Control
        public bool IsHidden
        {
            get => this.Visibility == Visibility.Collapsed;
            set => this.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Hides Grid.Width behind an int; the getter truncates the value GetWidth returns.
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
            // Reading casts the background to SolidColorBrush; a null background gives
            // Transparent.
            get => ((SolidColorBrush)this.Background)?.Color ?? Colour.Transparent;
            set => this.Background = value;
        }

        public virtual void ConfigureDefaults()
        { }
        #endregion
        #region ImageView
        public Image Image
        {
            // Returns whatever Source holds, cast to the cross-platform Image type.
            get => (Image) this.imageControl.Source;
            set => this.imageControl.Source = value;
        } 
        /// <summary>
        /// The mapping is one to one both ways: ExactFit to Fill, AspectFit to Uniform, AspectFill
        /// to UniformToFill. Any other mode is written as Stretch.None, and any other Stretch reads
        /// back as None.
        /// </summary>
        public ImageScaleMode ScaleMode
        {
            get
            {
                switch (this.imageControl.Stretch)
                {
                    case Stretch.Fill:
                        return ImageScaleMode.ExactFit;
                    case Stretch.Uniform:
                        return ImageScaleMode.AspectFit;
                    case Stretch.UniformToFill:
                        return ImageScaleMode.AspectFill;
                    default:
                        return ImageScaleMode.None;
                }
            }
            set
            {
                switch (value)
                {
                    case ImageScaleMode.ExactFit:
                        this.imageControl.Stretch = Stretch.Fill;
                        break;
                    case ImageScaleMode.AspectFit:
                        this.imageControl.Stretch = Stretch.Uniform;
                        break;
                    case ImageScaleMode.AspectFill:
                        this.imageControl.Stretch = Stretch.UniformToFill;
                        break;
                    default:
                        this.imageControl.Stretch = Stretch.None;
                        break;
                }
            }
        }
        public void SetImageFromURL(Uri url, Image placeholder = null, Action<ImageLoadResult> completion = null)
        {
            throw new NotImplementedException("Not yet implemented on Windows.");
        }
        public void SetImageFromURL(Uri url, ImageViewLoadOptions options)
        {
            throw new NotImplementedException("Not yet implemented on Windows.");
        }

        public void CancelCurrentImageLoad()
        {
            throw new NotImplementedException("Not yet implemented on Windows.");
        }
        #endregion
    }
}
