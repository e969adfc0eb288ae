namespace tordaVel.Player.Services
{
    /// <summary>
    /// Where the device keeps the player's settings; strings kept securely are encrypted.
    /// </summary>
    public interface IDeviceSettingsProvider
    {
        /// <summary>
        /// Reads take the default to give back when the key is not set.
        /// </summary>
        bool? GetBool(string key, bool? defaultValue);
        double? GetDouble(string key, double? defaultValue);
        /// <summary>
        /// Read a string with the same securely flag it was written with, as secure strings are
        /// stored encrypted.
        /// </summary>
        string GetString(string key, bool securely, string defaultValue);

        void SetBool(string key, bool? value);
        void SetDouble(string key, double? value);
        void SetString(string key, bool securely, string value);
    }
}
