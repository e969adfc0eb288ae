namespace tordaVel.Player.Models
{
	/// <summary>
	/// An item of a subscription playlist whose audio has not been downloaded yet.
	/// </summary>
	public interface IUndownloadedSubscriptionAudioMediaItem : IAudioMedia
	{
	}
}
