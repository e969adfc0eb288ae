namespace WelbeBex.Xplat.UI
{
	public enum AlertMode
	{
		None = -1, // Used to dismiss
		Info,
		Progress,
		Success,
		Failure,
	}
}
