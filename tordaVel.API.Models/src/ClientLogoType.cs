/*
 * Light is zero, so an unset logo type reads as Light.
 */
namespace tordaVel.API.Models
{
	public enum ClientLogoType
	{
		Light,
		Dark
	}
}
