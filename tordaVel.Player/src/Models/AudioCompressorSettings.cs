/*
 * Chooses the audio compressor preset in three steps. It first tries the player configuration
 * preset whose key matches the key in settings. Failing that, it takes the first preset and saves
 * its key. Failing that, it uses a player default that is built once and whose values are filled
 * in from the playback engine's native defaults once the engine reports it is ready.
 */
using tordaVel.Player.Audio;
using tordaVel.Player.Services;
using System.Linq;

namespace tordaVel.Player.Models
{
	public class AudioCompressorSettings : APIBackedModel<AudioCompressorSettings, API.Models.AudioCompressorSettings>
	{
		/// <summary>
		/// The default is built on first read. playerDefaultsLoaded stays false until the engine
		/// values have been copied in, so each later read tries again until the engine is ready.
		/// </summary>
		static AudioCompressorSettings playerDefaults;
		static bool playerDefaultsLoaded;

		public AudioCompressorSettings(API.Models.AudioCompressorSettings apiModel) : base(apiModel)
		{
		}
	
		// Default constructor required for deserialisation
		private AudioCompressorSettings() : base(null)
		{
		}

		public static AudioCompressorSettings GetCurrent(ISettingsService settings, PlayerConfiguration playerConfiguration)
		{
			// Try from app key in settings
			AudioCompressorSettings current = null;
			// A null configuration gives null presets, and the method falls straight through to
			// PlayerDefault.
			AudioCompressorSettings[] presets = playerConfiguration?.AudioCompressorSettings;
			if (presets != null)
			{
				foreach (AudioCompressorSettings presetSettings in presets)
				{
					// Keys are compared with ordinal string equality, and the first match wins.
					if (presetSettings.Key == settings.AudioCompressorSettingsKey)
					{
						current = presetSettings;
						break;
					}
				}
			}

			// If not, fallback to the first preset if any
			if (current == null)
			{
				current = presets?.FirstOrDefault();
				if (current != null)
                {
					// Save this as the new current
					settings.AudioCompressorSettingsKey = current.Key;
                }
			}

			// If not, fallback to a player default value that does nothing
			if(current == null)
            {
				current = PlayerDefault;
            }

			return current;
		}

		/// <summary>
		/// Always returns the same instance. Reads before the engine is ready get Threshold, Ratio
		/// and the other values as left by the API model's constructor.
		/// </summary>
		public static AudioCompressorSettings PlayerDefault
        {
			get
            {
				if (playerDefaults == null)
				{
					playerDefaults = new AudioCompressorSettings(new API.Models.AudioCompressorSettings()
					{
						Key = "PlayerDefaults",
						AppSettingsLabel = "Player",
						AppSettingsDescription = "Defaults of the current player."
					});
				}

				// The native engine objects need to be initted before these values can be mapped/converted.
				if(!playerDefaultsLoaded)
                {
					if (PlaybackEngine.Instance.IsReady)
					{
						PlaybackEngine.CompressorManager compressor = PlaybackEngine.Instance.Compressor;
						// Each setting converts the engine's native default into app units, using
						// that setting's own native value range.
						playerDefaults.APIModel.Threshold = CompressorSettingConverter.NativeToApp(compressor.GetNativeDefaultValue(CompressorSetting.Threshold), compressor.GetNativeValueRange(CompressorSetting.Threshold));
						playerDefaults.APIModel.Ratio = CompressorSettingConverter.NativeToApp(compressor.GetNativeDefaultValue(CompressorSetting.Ratio), compressor.GetNativeValueRange(CompressorSetting.Ratio));
						playerDefaults.APIModel.Attack = CompressorSettingConverter.NativeToApp(compressor.GetNativeDefaultValue(CompressorSetting.Attack), compressor.GetNativeValueRange(CompressorSetting.Attack));
						playerDefaults.APIModel.Release = CompressorSettingConverter.NativeToApp(compressor.GetNativeDefaultValue(CompressorSetting.Release), compressor.GetNativeValueRange(CompressorSetting.Release));
						playerDefaults.APIModel.OutputGain = CompressorSettingConverter.NativeToApp(compressor.GetNativeDefaultValue(CompressorSetting.OutputGain), compressor.GetNativeValueRange(CompressorSetting.OutputGain));
						playerDefaultsLoaded = true;
					}
				}

				return playerDefaults;
			}
        }

		/// <summary>
		/// Key is the value stored in settings to select this preset on later calls.
		/// </summary>
		public string Key => APIModel.Key;
		public string AppSettingsLabel => APIModel.AppSettingsLabel;
		public string AppSettingsDescription => APIModel.AppSettingsDescription;

		public float Threshold => APIModel.Threshold;
		public float Ratio => APIModel.Ratio;
		public float Attack => APIModel.Attack;
		public float Release => APIModel.Release;
		public float OutputGain => APIModel.OutputGain;
	}
}
