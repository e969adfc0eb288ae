/*
 * Outcome of a permission request; NotDetermined is first, so it is the default.
 */
namespace tordaVel.Player {
    public enum AuthorisationStatus {
        NotDetermined,
        Authorised,
        Denied
    }
}
