/*
 * Visual option enums; ImageCacheSource is a bit-flag set whose members combine, while the others
 * pick a single value.
 */
using System;

namespace WelbeBex.Xplat.UI
{
    /// <summary>
    /// Each member is its own bit, so LocalStorage | Memory is 3, and None (0) means no source is
    /// set.
    /// </summary>
    [Flags]
    public enum ImageCacheSource
    {
        None = 0,
        LocalStorage = 1 << 0,
        Memory = 1 << 1,
        Uncached = 1 << 2
    }

    public enum IconTextButtonAlignment
    {
        CentredIconAndText,
        LeftIconCentredText,
        RightIconCentredText
    }

    public enum ImageScaleMode
    {
        None,
        AspectFit,
        AspectFill,
        ExactFit,

        // The same modes under their Android names
        Default = None,
        Fill = ExactFit,
        CenterInside = AspectFit,
        CenterCrop = AspectFill,
    }

    public enum LineTruncation
    {
        Clip,
        Ellipsis
    }

    public enum VerticalGravity
    {
        Top,
        Middle,
        Bottom
    }
}
