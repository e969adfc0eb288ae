/*
 * An image view that acts as a button: it raises Actioned on left-button release, shows
 * HighlightedImage while the mouse moves over it, and restores its own stored image when the mouse
 * leaves.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace WelbeBex.Xplat.UI.WPF
{
    public class XImageButton : XImageView, IImageButton, IButtonView, IView
    {
        /// <summary>
        /// The image shown when not hovered; the public Image getter returns this even while the
        /// highlighted image is on screen.
        /// </summary>
        private WelbeBex.Xplat.UI.Image defaultImage;
        public XImageButton()
        {
            this.BackgroundColour = Colour.Transparent;
            // Runs after the XImageView constructor and replaces its ExactFit default with no
            // scaling.
            this.ScaleMode = ImageScaleMode.None;
        }

        protected override void OnMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            this.Actioned?.Invoke(this, null);
        }

        protected override void OnMouseMove(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (this.HighlightedImage != null && base.Image != this.HighlightedImage)
            {
                base.Image = this.HighlightedImage;
            }
        }

        protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            if (base.Image != this.defaultImage)
            {
                base.Image = this.defaultImage;
            }
        }


        #region ImageButton
        public new Image Image
        {
            get => this.defaultImage;
            set
            {
                this.defaultImage = value;
                base.Image = value;
            }
        }
        public Image HighlightedImage { get; set; }
        public event EventHandler Actioned;
        #endregion
    }
}
