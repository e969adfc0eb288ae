/*
 * A subscription advertisement that is not yet downloaded.
 */
namespace tordaVel.Player.Models
{
    public class UndownloadedSubscriptionAdvertisement : BaseSubscriptionAudioMedia, IUndownloadedSubscriptionAudioMediaItem
    {
        public override bool IsAdvertisement => true;
    }
}
