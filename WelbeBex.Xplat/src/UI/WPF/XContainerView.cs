using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WelbeBex.Xplat.UI.WPF
{
    /// <summary>
    /// A container view allows you to add subviews right up to the edge of the view area, it has a top alignment by default
    /// </summary>
    public class XContainerView : Grid, IContainerView
    {
        /// <summary>
        /// Create the Xplat defaults for a grid
        /// </summary>
        public XContainerView() : base()
        {
            // Snapping to device pixels keeps edges of subviews placed right at the view's border
            // crisp.
            SnapsToDevicePixels = true;
        }

        /// <summary>
        /// A hidden view does not take up any space, the default is false.
        /// </summary>
        public Boolean IsHidden
        {
            get
            {
                // Only Collapsed counts as hidden; an element set to Visibility.Hidden reads as
                // not hidden here.
                return Visibility == Visibility.Collapsed;
            }
            set
            {
                // Collapsed rather than Hidden, so a hidden view gives up its layout space.
                Visibility = value ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        /// <summary>
        /// If a width is not set, the IParentView Handler will set the width to fit the view, you can prevent resizing by setting the width manually.
        /// No module should ever specify a width that does not fit within their own container
        /// </summary>
        public Int32 Width { get { return (Int32)this.GetWidth(); } set { base.Width = value; } }

        /// <summary>
        /// If a height is not set, the IParentView Handler will set the height to fit the view, you can prevent resizing by setting the height manually.
        /// No module should ever specify a height that does not fit within their own container. Try/catch should wrap checking the ActualHeight of a newly created
        /// view, as it may throw an exception stating the view is not in the view hierarchy if Height is checked prior to the view being added.
        /// </summary>
        public Int32 Height { get { return (Int32)this.GetHeight(); } set { base.Height = value; } }

        /// <summary>
        /// Get the scaled width of the view
        /// </summary>
        public float WidthFloat
        {
            get
            {
                // Unlike Width, this keeps the fraction: 120.6 reads as 120.6 here and as 120 from
                // Width.
                return this.GetWidth();
            }
        }

        /// <summary>
        /// Get the scaled height of the view
        /// </summary>
        public float HeightFloat
        {
            get
            {
                return this.GetHeight();
            }
        }

        /// <summary>
        /// The background colour of the view. In the case of UILabel, the label must also have Background as the background colour has to be set on the actual display elements.
        /// If background is not set or Black with Alpha 000, the element is transparent. Alpha of 000/255
        /// </summary>
        public Colour BackgroundColour
        {
            get
            {
                // A null or non-solid background reads as Transparent. This relies on Colour
                // converting to and from the WPF Color.
                return (Background as SolidColorBrush)?.Color ?? Colour.Transparent;
            }
            set
            {
                Background = new SolidColorBrush(value);
            }
        }

        /// <summary>
        /// Configure Xplat default appearance on this view
        /// </summary>
        public virtual void ConfigureDefaults()
        {
        }
    }
}
