/*
 * Empty AudioMedia subtype; AudioMedia.Converter returns it for ids ending "_ad".
 */
namespace tordaVel.API.Models
{
	public class AdvertisementMedia : AudioMedia
	{
	}
}
