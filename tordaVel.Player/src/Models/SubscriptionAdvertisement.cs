/*
 * A downloaded subscription advertisement; it is playable only while its file exists at its URL's
 * local path.
 */
using System.IO;

namespace tordaVel.Player.Models
{
    public class SubscriptionAdvertisement : BaseSubscriptionAudioMedia
    {
        public override bool IsAdvertisement => true;
        public override bool IsPlayable => File.Exists(URL.LocalPath);
    }
}
