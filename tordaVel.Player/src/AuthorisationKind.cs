/*
 * Kinds of permission the player can request; Location is the only one.
 */
namespace tordaVel.Player {
    public enum AuthorisationKind {
        Location
    }
}
