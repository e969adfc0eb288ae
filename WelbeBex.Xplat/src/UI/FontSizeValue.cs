namespace WelbeBex.Xplat.UI
{
	/// <summary>
	/// A font size.
	/// </summary>
	public struct FontSizeValue
	{
		public FontSizeValue(float value)
		{
			Value = value;
		}

		public float Value { get; }

		/// <summary>
		/// Lets a plain float stand wherever a font size is asked for.
		/// </summary>
		public static implicit operator FontSizeValue(float value) => new FontSizeValue(value);
	}
}
