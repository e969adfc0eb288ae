/*
 * An empty interface: implementing it adds no members to satisfy.
 */
namespace tordaVel.API.Models
{
	public interface IAPIUser
	{
	}
}
