/*
 * Holds a user name and password, fixed at construction and stored as given, without any checks.
 */
namespace tordaVel.API.Client
{
    public class BasicAuthorizationCredentials
    {
        public BasicAuthorizationCredentials(string username, string password)
        {
            this.Username = username;
            this.Password = password;
        }

        public string Username { get; }

        public string Password { get; }
    }
}
