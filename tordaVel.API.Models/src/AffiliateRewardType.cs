/*
 * Declares no named values, so a variable of it is zero unless an integer is cast.
 */
namespace tordaVel.API.Models
{
	public enum AffiliateRewardType
	{
	}
}
