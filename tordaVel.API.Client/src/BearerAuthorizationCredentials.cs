/*
 * Holds a single token, fixed at construction and stored as given, without checks.
 */
namespace tordaVel.API.Client
{
    public class BearerAuthorizationCredentials
    {
        public BearerAuthorizationCredentials(string token)
        {
            this.Token = token;
        }

        public string Token { get; }
    }
}
