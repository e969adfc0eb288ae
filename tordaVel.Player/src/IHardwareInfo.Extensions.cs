/*
 * Decides phone or tablet by comparing screen width in points with the phone breakpoint from the
 * app-wide settings service; any device that isn't a phone counts as a tablet.
 */
using tordaVel.Player.Services;

namespace tordaVel.Player
{
    public static class IHardwareInfo_Extensions
    {
        public static bool IsPhone(this IHardwareInfo hardwareInfo)
        {
            ISettingsService settings = (ISettingsService)App.ServiceProvider.GetService(typeof(ISettingsService));
            return hardwareInfo.ScreenWidthPoints < settings.PhoneFormFactorBreakpoint;
        }

        public static bool IsTablet(this IHardwareInfo hardwareInfo)
        {
            return !hardwareInfo.IsPhone();
        }
    }
}
