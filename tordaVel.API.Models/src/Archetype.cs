/*
 * Declares no named values; its only default value is zero.
 */
namespace tordaVel.API.Models
{
	public enum Archetype
	{
	}
}
