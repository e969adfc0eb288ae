namespace WelbeBex.Xplat.UI
{
	/// <summary>
	/// How font size should be interpreted when specifying a value for <see cref="Font"/>.
	/// </summary>
	public enum FontSizeUnit
	{
		/// <summary>
		/// Device independent pixels. Points for iOS, Density Independent Pixels for Android.
		/// </summary>
		DeviceIndependentPixels,

		/// <summary>
		/// Scale independent pixels. Points for iOS, Scale Independent Pixels for Android. Will respect the device's font size preferences.
		/// </summary>
		ScaleIndependentPixels,

		/// <summary>
		/// Actual physical pixels.
		/// </summary>
		ActualPixels,

		// Will be converted to iOS and Android platform-specific defaults
		/// <summary>
		/// Use the default size for the type of text being displayed. Will respect the device's font size preferences.
		/// </summary>
		PlatformDefault = DeviceIndependentPixels,
	}
}
