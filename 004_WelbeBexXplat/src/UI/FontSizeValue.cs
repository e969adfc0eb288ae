namespace WelbeBex.Xplat.UI
{
	/// <summary>
	/// A font size, and the unit it is in.
	/// </summary>
	public struct FontSizeValue
	{
		public FontSizeValue(float value, FontSizeUnit unit = FontSizeUnit.PlatformDefault)
		{
			Value = value;
			Unit = unit;
		}

		public float Value { get; }

		public FontSizeUnit Unit { get; }

		public static implicit operator FontSizeValue(float value) => new FontSizeValue(value);
	}
}
