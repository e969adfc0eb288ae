/*
 * OfferImage is zero and thus the default blob type.
 */
namespace tordaVel.API.Models
{
	public enum MediaBlobType
	{
		OfferImage,
		ARExperiencePosterImage
	}
}
