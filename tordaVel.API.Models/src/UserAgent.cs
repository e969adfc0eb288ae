/*
 * Turns a client's User-Agent string, plus optional build headers, into platform, operating
 * system, versions, device, runtime and time zone, and picks an audio compressor from those
 * fields. Parse first builds a fallback app version from the X-BuildVersionString and
 * X-BuildNumber headers, then tries the main app pattern. If that fails, it tries a Sonos pattern,
 * then a Chrome case that applies only when the fallback exists, then a Chrome OS pattern. The
 * fallback fills AppVersion only when none of these set it. AudioCompressorType reads Platform,
 * AppVersion, OperatingSystem and Device, so it depends on Parse having filled them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace tordaVel.API.Models
{
    public class UserAgent
    {
        /// <summary>
        /// Left null when Parse gets a null or blank string.
        /// </summary>
        public string RawValue { get; set; }
        /// <summary>
        /// Stays at the enum's default value when no step of Parse recognises the platform.
        /// </summary>
        public UserAgentPlatform Platform { get; set; }
        /// <summary>
        /// Built from the os group with any leading Microsoft removed, plus a space and the osExtra
        /// text when present; the Sonos and Chrome branches set fixed names instead.
        /// </summary>
        public string OperatingSystem { get; set; }
        public Version OperatingSystemVersion { get; set; }
        /// <summary>
        /// When the string holds a bare build number, Parse puts that number in the fourth
        /// (Revision) component, and AudioCompressorType compares against that component.
        /// </summary>
        public Version AppVersion { get; set; }
        public string Device { get; set; }
        public string Runtime { get; set; }
        public string TimeZone { get; set; }

        /// <summary>
        /// Chosen by platform, and for iOS and headless clients also by the build in
        /// AppVersion.Revision. Version.Revision is -1 when only two or three parts were parsed, so
        /// such versions never reach any threshold.
        /// </summary>
        public AudioCompressorType AudioCompressorType
        {
            get
            {
                switch (this.Platform)
                {
                    case UserAgentPlatform.iOS:

                        // Use native AVPlayer for newer builds that support it
                        if (this.AppVersion != null)
                        {
                            // Example: revision 11800 gives AVPlayer, 10500 gives Superpowered,
                            // and 9000 or a missing AppVersion falls through to
                            // MTAudioProcessingTap.
                            if (this.AppVersion.Revision >= 11735)
                            {
                                return AudioCompressorType.AVPlayer;
                            }
                            else if (this.AppVersion.Revision >= 10477)
                            {
                                return AudioCompressorType.Superpowered;
                            }
                        }

                        return AudioCompressorType.MTAudioProcessingTap;

                    case UserAgentPlatform.Android:
                        
                        return AudioCompressorType.Superpowered;
                    
                    case UserAgentPlatform.Windows:
                        
                        return AudioCompressorType.CSCore;

                    case UserAgentPlatform.ChromeOS:

                        return AudioCompressorType.ChromeOS;

                    case UserAgentPlatform.Headless:

                        // Null fields become empty strings so the prefix and substring tests below
                        // need no null checks.
                        var operatingSystem = OperatingSystem?.Trim().ToUpper() ?? "";
                        var device = Device?.Trim().ToUpper() ?? "";


                        // Windows systems get CSCore unless the device name contains RASPBERRY; in
                        // that case they get None, because the revision test sits in the else
                        // branch. Any other system gets VLC from revision 12086 up, with a missing
                        // AppVersion counted as 0.
                        if (operatingSystem.StartsWith("WINDOWS"))
                        {
                            if (!device.Contains("RASPBERRY"))
                            {
                                return AudioCompressorType.CSCore;
                            }
                        }
                        else if ((AppVersion?.Revision ?? 0) >= 12086)
                        {
                            return AudioCompressorType.VLC;
                        }
                        return AudioCompressorType.None;

                    // Sonos and any other platform not listed above get no compressor.
                    default:
                        return AudioCompressorType.None;
                }
            }
        }


        /// <summary>
        /// Never returns null: a null or blank string yields a model whose only possible value is
        /// AppVersion from the headers. Header names are matched case-insensitively, and the
        /// headers only ever supply AppVersion, never overriding one found in the string.
        /// </summary>
        public static UserAgent Parse(string userAgentString, IDictionary<string, string> headers = null)
        {
            var model = new UserAgent();

            // To get builds from source, they show up properly
            Version backupAppVersion = null;

            if (headers != null)
            {
                // FirstOrDefault on a missing header returns a default pair whose Value is null,
                // so a missing header shows up as null here.
                var xBuildVersionString = headers.Where(i => i.Key.Equals("X-BuildVersionString", StringComparison.OrdinalIgnoreCase)).FirstOrDefault().Value;
                var xBuildNumber = headers.Where(i => i.Key.Equals("X-BuildNumber", StringComparison.OrdinalIgnoreCase)).FirstOrDefault().Value;

                // Both headers must be present; e.g. 2.1 and 345 combine to 2.1.345, while a
                // combination with more than four parts fails TryParse and leaves the fallback
                // null.
                if (xBuildVersionString != null && xBuildNumber != null)
                {
                    Version.TryParse(xBuildVersionString + "." + xBuildNumber, out backupAppVersion);
                }
            }

            if (!string.IsNullOrWhiteSpace(userAgentString))
            {

                model.RawValue = userAgentString;

                // Case-insensitive pattern for the app's own agents: tordavel or fitplay, an
                // optional .headless marker, a slash and a dotted version, and a device in
                // parentheses. Then come an OS from a fixed list with optional extra text and a
                // version of up to four numeric parts, optional Runtime and Screen size parts, a
                // required density or Scale value, and an optional TimeZone in square brackets.
                var match = Regex.Match(userAgentString, @"^(?>tordavel|fitplay)(?>\.(?<platform>headless))?\/(?<appVersion>[\d.]+)[\s\,]\((?<device>[\-a-z\d\s.,()_\/]+)[; ]+(?<os>iOS|Android|Windows|Microsoft Windows|macOS|Linux)+(?<osExtra>[a-z\d\s\.\/\(\)]*) (?<osVersion>(?>\d+\.?){0,4}); (?>Runtime (?<runtime>[a-z\s\d\.\,\=\/ ]+))*(?>; )*(?>Screen size (?<screenSize>[\dx]+))*(?>[;, ])*(?>(?>density |Scale[ \/])(?<screenDensity>[\d.]+))(?>[;) ])*(?>TimeZone \[(?<timeZone>[\w. \/\(\)]+)\])*", RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    var appVersion = match.Groups["appVersion"]?.Value?.Trim() ?? "";

                    Version parsedVersion;

                    // Version.TryParse needs two to four dotted parts, so a bare build number such
                    // as 4700 fails here and goes to the build-number mapping.
                    if (Version.TryParse(appVersion, out parsedVersion))
                    {
                        model.AppVersion = parsedVersion;
                    }
                    else
                    {
                        // legacy
                        int buildOnlyValue;
                        // A bare integer is treated as a build number, and half-open ranges map it
                        // to a version: e.g. 4700 lies in [4699, 4801) and becomes 1.2.2.4700,
                        // while numbers below 4650 or from 10550 up become 1.0.0 plus the build. A
                        // string that is neither a Version nor an int leaves AppVersion null.
                        if (int.TryParse(appVersion, out buildOnlyValue))
                        {

                            if (buildOnlyValue >= 4650 && buildOnlyValue < 4699)
                            {
                                appVersion = "1.2.1";
                            }
                            else if (buildOnlyValue >= 4699 && buildOnlyValue < 4801)
                            {
                                appVersion = "1.2.2";
                            }
                            else if (buildOnlyValue >= 4801 && buildOnlyValue < 4816)
                            {
                                appVersion = "1.2.3";
                            }
                            else if (buildOnlyValue >= 4816 && buildOnlyValue < 4845)
                            {
                                appVersion = "1.2.4";
                            }
                            else if (buildOnlyValue >= 4845 && buildOnlyValue < 10277)
                            {
                                appVersion = "1.2.5";
                            }
                            else if (buildOnlyValue >= 10277 && buildOnlyValue < 10289)
                            {
                                appVersion = "1.3.0";
                            }
                            else if (buildOnlyValue >= 10289 && buildOnlyValue < 10296)
                            {
                                appVersion = "1.4.0";
                            }
                            else if (buildOnlyValue >= 10296 && buildOnlyValue < 10321)
                            {
                                appVersion = "1.4.1";
                            }
                            else if (buildOnlyValue >= 10321 && buildOnlyValue < 10323)
                            {
                                appVersion = "1.5.0";
                            }
                            else if (buildOnlyValue >= 10323 && buildOnlyValue < 10362)
                            {
                                appVersion = "1.5.1";
                            }
                            else if (buildOnlyValue >= 10362 && buildOnlyValue < 10367)
                            {
                                appVersion = "1.6.0";
                            }
                            else if (buildOnlyValue >= 10367 && buildOnlyValue < 10374)
                            {
                                appVersion = "1.6.1";
                            }
                            else if (buildOnlyValue >= 10374 && buildOnlyValue < 10377)
                            {
                                appVersion = "1.6.2";
                            }
                            else if (buildOnlyValue >= 10377 && buildOnlyValue < 10406)
                            {
                                appVersion = "1.6.3";
                            }
                            else if (buildOnlyValue >= 10406 && buildOnlyValue < 10426)
                            {
                                appVersion = "1.7.0";
                            }
                            else if (buildOnlyValue >= 10426 && buildOnlyValue < 10435)
                            {
                                appVersion = "1.7.1";
                            }
                            else if (buildOnlyValue >= 10435 && buildOnlyValue < 10443)
                            {
                                appVersion = "1.7.2";
                            }
                            else if (buildOnlyValue >= 10443 && buildOnlyValue < 10445)
                            {
                                appVersion = "1.7.3";
                            }
                            else if (buildOnlyValue >= 10445 && buildOnlyValue < 10455)
                            {
                                appVersion = "1.7.4";
                            }
                            else if (buildOnlyValue >= 10455 && buildOnlyValue < 10472)
                            {
                                appVersion = "1.7.5";
                            }
                            else if (buildOnlyValue >= 10472 && buildOnlyValue < 10486)
                            {
                                appVersion = "1.8.0";
                            }
                            else if (buildOnlyValue >= 10486 && buildOnlyValue < 10494)
                            {
                                appVersion = "1.8.1";
                            }
                            else if (buildOnlyValue >= 10494 && buildOnlyValue < 10507)
                            {
                                appVersion = "1.8.2";
                            }
                            else if (buildOnlyValue >= 10507 && buildOnlyValue < 10536)
                            {
                                appVersion = "1.8.3";
                            }
                            else if (buildOnlyValue >= 10536 && buildOnlyValue < 10550)
                            {
                                appVersion = "1.9.0";
                            }
                            else
                            {
                                appVersion = "1.0.0";
                            }

                            model.AppVersion = Version.Parse(appVersion + "." + buildOnlyValue.ToString());
                        }
                    }

                    // The fixed OS list allows Microsoft Windows, which becomes Windows here so it
                    // can match the platform enum below.
                    var os = match.Groups["os"]?.Value?.Trim() ?? "";

                    if (os.StartsWith("Microsoft ", StringComparison.OrdinalIgnoreCase))
                    {
                        os = os.Remove(0, "Microsoft ".Length);
                    }

                    if (!string.IsNullOrWhiteSpace(os))
                    {
                        model.OperatingSystem = os;
                    }

                    var osExtra = match.Groups["osExtra"]?.Value?.Trim() ?? "";
                    if (!string.IsNullOrWhiteSpace(osExtra))
                    {
                        // Appended after a space, so the platform lookup below still sees the os
                        // name as the first word.
                        model.OperatingSystem += " " + osExtra;
                    }

                    var platform = match.Groups["platform"]?.Value?.Trim() ?? "";


                    UserAgentPlatform outputPlatform;
                    // The platform group can only be headless or empty, and an empty string fails
                    // Enum.TryParse. In that case the first word of OperatingSystem is tried
                    // instead, case-insensitively, and only names that exist in UserAgentPlatform
                    // are taken.
                    if (Enum.TryParse(platform, true, out outputPlatform))
                    {
                        model.Platform = outputPlatform;
                    } else
                    {
                        UserAgentPlatform operatingSystemPlatform;
                        if (model.OperatingSystem != null && Enum.TryParse(model.OperatingSystem.Split(' ')[0].Trim(), true, out operatingSystemPlatform))
                        {
                            model.Platform = operatingSystemPlatform;
                        }
                    }

                    var osVersion = match.Groups["osVersion"]?.Value?.Trim() ?? "";
                    // A single-part version such as 14 becomes 14.0 because Version needs at least
                    // two parts; an empty group becomes .0, fails to parse and leaves the version
                    // null.
                    if (!osVersion.Contains("."))
                    {
                        osVersion += ".0";
                    }

                    Version parsedOsVersion;
                    if (Version.TryParse(osVersion, out parsedOsVersion))
                    {
                        model.OperatingSystemVersion = parsedOsVersion;
                    }

                    model.Device = match.Groups["device"]?.Value?.NonEmptyOrNull();

                    // Stop some weird SM 0/HP/x86_64 situations
                    if (model.Device != null)
                    {
                        // Example: HP HP EliteBook becomes HP EliteBook; Replace acts on every
                        // occurrence of the doubled prefix.
                        if (model.Device.StartsWith("HP HP", StringComparison.Ordinal))
                        {
                            model.Device = model.Device.Replace("HP HP", "HP");
                        }
                    }

                    // An iOS agent whose device starts with x86, in any letter case, is reported
                    // as Simulator.
                    if (model.Platform == UserAgentPlatform.iOS && model.Device.StartsWith("x86", StringComparison.OrdinalIgnoreCase))
                    {
                        model.Device = "Simulator";
                    }

                    model.Runtime = match.Groups["runtime"]?.Value?.NonEmptyOrNull();

                    // Platform detection if launched from .NET Core
                    // We need to override it as slightly more specific
                    if ((model.Runtime ?? "").StartsWith(".NETCore", StringComparison.OrdinalIgnoreCase))
                    {

                        if (model.Runtime.EndsWith(",WPF"))
                        {
                            model.Platform = UserAgentPlatform.Windows;
                            model.Runtime = model.Runtime.Replace(",WPF", "");
                        }
                        else
                        {
                            model.Platform = UserAgentPlatform.Headless;
                        }
                    }

                    model.TimeZone = match.Groups["timeZone"]?.Value?.NonEmptyOrNull();

                    // Set to Melbourne as it's HQ, and basically everything else will be set appropriately
                    if (model.TimeZone == null && model.Platform == UserAgentPlatform.Headless)
                    {
                        model.TimeZone = "Australia/Melbourne";
                    }


                }
                else
                {
                    // Parse other more one-off stuff here

                    if (model.RawValue.StartsWith("Linux UPnP/1.0 Sonos", StringComparison.OrdinalIgnoreCase))
                    {
                        // The platform is set to Sonos as soon as the prefix matches, even if the
                        // detailed pattern below fails.
                        model.Platform = UserAgentPlatform.Sonos;

                        // Captures a version shaped like 12.1-3456, the device in parentheses and
                        // any trailing text.
                        match = Regex.Match(model.RawValue, @"^(?>Linux UPnP\/1.0 Sonos\/)(?<osVersion>[\d]+\.[\d]+-[\d]+) \((?<device>[\w\d _:.,]+)\)[; ]*(?<extra>.+)?$", RegexOptions.IgnoreCase);

                        if (match.Success)
                        {

                            var device = match.Groups["device"]?.Value?.Trim();
                            if (!string.IsNullOrEmpty(device))
                            {
                                // Zone players keep the whole device string and turn the version
                                // dash into a dot, e.g. 12.1-3456 becomes 12.1.3456.
                                if (device.StartsWith("ZP"))
                                {
                                    // Zone players
                                    model.Runtime = "ZonePlayer";
                                    model.Device = device;
                                    model.OperatingSystem = "Sonos/Linux";
                                    Version parsedOsVersion = null;
                                    if (Version.TryParse(match.Groups["osVersion"]?.Value?.Trim()?.Replace("-", ".") ?? "", out parsedOsVersion))
                                    {
                                        model.OperatingSystemVersion = parsedOsVersion;
                                    }
                                }
                                else if (device.Length > 5)
                                {
                                    // Controllers
                                    // Need to weed out WDCR (S1) Controller from plain Windows SMapp devices
                                    model.Runtime = "Controller";
                                    // Controllers drop the first five characters of the device
                                    // string and take their operating system from its prefix. An
                                    // unlisted prefix leaves OperatingSystem null, and a device of
                                    // five characters or fewer that is not ZP sets only the
                                    // platform.
                                    model.Device = device.Substring(5);

                                    if (device.StartsWith("ICRU"))
                                    {
                                        model.OperatingSystem = "iOS";
                                    }
                                    else if (device.StartsWith("ACR"))
                                    {
                                        model.OperatingSystem = "Android";
                                    }
                                    else if (device.StartsWith("MDCR"))
                                    {
                                        model.OperatingSystem = "macOS";
                                    }
                                    else if (device.StartsWith("WDCR"))
                                    {
                                        model.OperatingSystem = "Windows";
                                    }
                                }
                            }
                        }
                    }
                    // Chrome tab/PWA
                    else if (model.RawValue.Contains("Chrome") && backupAppVersion != null)
                    {
                        // Hack until more detection can be added, to stop Headers-only detection from being overridden
                        model.Platform = UserAgentPlatform.ChromeOS;
                        // Applies only when the headers gave a fallback version, so such Chrome
                        // tabs get ChromeOS with fixed device and OS names, and their AppVersion
                        // later comes from those headers.
                        model.Device = "Unknown device";
                        model.OperatingSystem = "Chrome Desktop Browser";

                        // The Chrome version becomes OperatingSystemVersion, e.g.
                        // Chrome/120.0.6099.109 parses to four parts; a version with more than
                        // four parts leaves it null.
                        match = Regex.Match(model.RawValue, @".+Chrome\/(?<osVersion>[\d.]+)",
                            RegexOptions.IgnoreCase);

                        if (match.Success)
                        {
                            if (match.Groups["osVersion"].Success)
                            {
                                Version parsedOsVersion;
                                if (Version.TryParse(match.Groups["osVersion"]?.Value?.Trim() ?? "", out parsedOsVersion))
                                {
                                    model.OperatingSystemVersion = parsedOsVersion;
                                }
                            }
                        }
                    }
                    else
                    {
                        match = Regex.Match(userAgentString, @"^.+\(.+(?<os>CrOS) (?<device>[\w]+).+\).+Chrome\/(?<osVersion>[\d.]+).+",
                            RegexOptions.IgnoreCase);

                        if (match.Success)
                        {
                            var os = match.Groups["os"]?.Value?.Trim() ?? "";

                            if (os.Equals("CrOS", StringComparison.OrdinalIgnoreCase))
                            {
                                model.Platform = UserAgentPlatform.ChromeOS;
                                model.OperatingSystem = "Chrome OS";
                            }

                            model.Device = match.Groups["device"]?.Value?.Trim();

                            if (match.Groups["osVersion"].Success)
                            {
                                Version parsedOsVersion;
                                if (Version.TryParse(match.Groups["osVersion"]?.Value?.Trim() ?? "", out parsedOsVersion))
                                {
                                    model.OperatingSystemVersion = parsedOsVersion;
                                }
                            }
                        }
                    }
                }
            }
            
            
            // Runs for every input, including blank strings and failed matches, so the header
            // version applies whenever the string gave none.
            if (model.AppVersion == null) {
                model.AppVersion = backupAppVersion;
            }


            return model;
        }

        public override string ToString()
        {
            // Omits Runtime and TimeZone; null values print as empty text.
            return $"{RawValue}, Platform={Platform}, OperatingSystem={OperatingSystem}, OperatingSystemVersion={OperatingSystemVersion}, AppVersion={AppVersion}, Device={Device}";
        }
    }
}
