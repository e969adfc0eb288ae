namespace WelbeBex.Xplat.UI
{
	/// <summary>
	/// With None at -1, Info is 0 and the other modes follow in order.
	/// </summary>
	public enum AlertMode
	{
		None = -1, // Used to dismiss
		Info,
		Progress,
		Success,
		Failure,
		Warning,
		DismissOnAction, // Closes on any of its buttons
		DismissOnPrimaryAction, // Closes on its primary button only
	}
}
