/*
 * Supplies the device location on demand, forwarding authorisation to the injected authorisation
 * service. Each request builds a new location manager, configured with the settings' geolocation
 * API key and a logging adapter. The most recent result is cached and returned again when access
 * is denied or the request is cancelled.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Net.NetworkInformation;
using Microsoft.Extensions.DependencyInjection;
using System.Threading.Tasks;
using WelbeBex;
using WelbeBex.Xplat.Location;
using System.Threading;
using WelbeBex.Graphics;
using Location = WelbeBex.Xplat.Location.Location;
using LocationManager = WelbeBex.Xplat.Location.LocationManager;

namespace tordaVel.Player.Services
{
    public class WiFiLocationService : ILocationService
    {
        Microsoft.Extensions.Logging.ILogger Log;

        ISettingsService Settings;

        IAuthorisationService AuthorisationService;

        /// <summary>
        /// Holds the latest result, which may be null. It is returned unchanged on denial or
        /// cancellation.
        /// </summary>
        Location CurrentLocation;
        public WiFiLocationService(ILogger<WiFiLocationService> log, ISettingsService settings, IAuthorisationService authorisationService)
        {
            this.Log = log;
            this.Settings = settings;
            this.AuthorisationService = authorisationService;
        }

        void ILocationService.StartMonitoringLocation()
        {
        }

        void ILocationService.StopMonitoringLocation()
        {
        }

        /// <summary>
        /// Forwards to the authorisation service with the Location kind.
        /// </summary>
        async Task<AuthorisationStatus> ILocationService.RequestAuthorisationAsync(IAuthorisationRequestHandler requestHandler)
        {
            return await AuthorisationService.RequestAuthorisationAsync(AuthorisationKind.Location, requestHandler);
        }

        async Task<Location> ILocationService.RequestLocationAsync(CancellationToken cancellationToken)
        {
            using (var scope = Log.BeginScope("Location request"))
            {
                // Only Denied short-circuits; any other status goes ahead with the lookup.
                if (AuthorisationService.GetStatus(AuthorisationKind.Location) == AuthorisationStatus.Denied)
                {
                    Log.Warning("Access to location services has been denied.");
                    return CurrentLocation;
                }

                Log.Info("Trying to ascertain device location.");

                var locationManager = new LocationManager(new LocationProviderOptions
                {
                    Logger = new LocationLogger(Log),
                    GoogleGeolocationAPIKey = Settings.GoogleGeolocationAPIKey
                });
                var start = DateTimeOffset.Now;


                try
                {
                    // A null result is stored too, replacing any earlier location.
                    CurrentLocation = await locationManager.RequestLocationAsync(cancellationToken);
                    Log.Info("Device location: " + (CurrentLocation?.ToString() ?? "not found") + ".");
                }
                catch (OperationCanceledException)
                {
                    // On cancellation the elapsed seconds are logged and the previous cached
                    // location is returned.
                    Log.Warning($"No location after {(DateTimeOffset.Now - start).TotalSeconds}, giving up.");
                }
                catch (NullReferenceException ex)
                {
                    Log.Warning("No location found.");
                    throw ex;
                }
                catch (Exception e)
                {
                    Log.Error("Error requesting location. Check exception.", e);
                    throw e;
                }
            }
            return CurrentLocation;
        }

        /// <summary>
        /// Read live from the authorisation service on every access.
        /// </summary>
        AuthorisationStatus ILocationService.AuthorisationStatus => AuthorisationService.GetStatus(AuthorisationKind.Location);

        string ILocationService.LocationServicesDisabledMessage => null;

        Location ILocationService.CurrentLocation => CurrentLocation;

        /// <summary>
        /// Adapts the location library's logger interface to the application logger. Verbose maps
        /// to Trace, and each other level maps to the level of the same name.
        /// </summary>
        class LocationLogger : WelbeBex.Xplat.Location.ILogger
        {
            Microsoft.Extensions.Logging.ILogger logger;
            public LocationLogger(Microsoft.Extensions.Logging.ILogger logger)
            {
                this.logger = logger;
            }
            public void Debug(object value, Exception exception = null)
            {
                logger.Debug(value, exception);
            }

            public void Error(object value, Exception exception = null)
            {
                logger.Error(value, exception);
            }

            public void Info(object value, Exception exception = null)
            {
                logger.Info(value, exception);
            }

            public void Verbose(object value, Exception exception = null)
            {
                logger.Trace(value, exception);
            }

            public void Warning(object value, Exception exception = null)
            {
                logger.Warning(value, exception);
            }
        }
    }
}
