/*
 * Lists the audio container formats the player tells apart, each serialized through EnumMember
 * under its own name.
 */
using System.Runtime.Serialization;

namespace tordaVel.Player.Models
{
	public enum AudioContainerFormat
	{
		[EnumMember(Value = "Unknown")]
		Unknown,
		[EnumMember(Value = "M4A")]
		M4A,
		[EnumMember(Value = "MP3")]
		MP3,
		[EnumMember(Value = "WMA")]
		WMA,
		[EnumMember(Value = "WAVE")]
		WAVE
	}
}
