/*
 * Wraps an API subscription record and exposes only its ID.
 */
namespace tordaVel.Player.Models
{
    public class Subscription : APIBackedModel<Subscription, tordaVel.API.Models.Subscription>
    {
        public int ID => APIModel.ID;

        public Subscription(tordaVel.API.Models.Subscription apiModel) : base(apiModel)
        {
        }
    }
}
