/*
 * Internal enum naming ISO 8601 date and time parts, each with a fixed integer value.
 */
namespace WelbeBex.Xplat
{
	internal enum ISO8601DateValueCaptureGroup
	{
		Year = 1,
		Month = 5,
		Day = 7,
		WeekOfYear = 8,
		DayOfYear = 10,
		Hour = 15,
		Minute = 16,
		TimeSeparator = 17,
		Second = 19,
		Offset = 21,
		OffsetSign = 22,
		OffsetHours = 23,
		OffsetMinutes = 24,
	}
}
