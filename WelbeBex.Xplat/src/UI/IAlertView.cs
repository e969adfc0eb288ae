/*
 * Internal interface for an alert view that reports whether it is open.
 */
namespace WelbeBex.Xplat.UI
{
	internal interface IAlertView
	{
		bool IsOpen { get; }
	}
}
