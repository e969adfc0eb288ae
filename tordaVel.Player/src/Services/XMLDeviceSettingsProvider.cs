/*
 * Persists device settings as child elements of one root element in an XML file under the
 * application data directory. The document loads lazily on first access, and every change rewrites
 * the whole file. All reads and writes of the in-memory document go through one lock. Typed
 * getters parse the stored text and fall back to the caller's default. Strings marked secure are
 * stored as Base64 of a random 16-byte IV followed by Rijndael ciphertext, and reads fall back to
 * per-user DPAPI when that decryption fails.
 */
using System;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Xml.Linq;

namespace tordaVel.Player.Services
{
	public class XMLDeviceSettingsProvider : IDeviceSettingsProvider
	{
		public XMLDeviceSettingsProvider(IApplication application)
		{
			StorePath = Path.Combine(application.DataDirectory(), "Settings.xml");
		}

		public string StorePath { get; }
		private XDocument XML;
		private readonly object storeLock = new object();
		private byte[] CryptoKey { get; } = System.Text.Encoding.ASCII.GetBytes("YOUR_32_CHARACTER_ENCRYPTION_KEY");
		private RijndaelManaged Crypto = new RijndaelManaged();

		/// <summary>
		/// The null check sits inside the lock so concurrent first callers load or create the file
		/// only once; a missing file is created immediately holding an empty settings element.
		/// </summary>
		private void EnsureStore()
		{
			lock (storeLock)
			{
				if (XML != null)
				{
					return;
				}

				if (File.Exists(StorePath))
				{
					XML = XDocument.Load(new Uri(StorePath).ToString());
				}
				else
				{
					XML = new XDocument();
					XML.Add(new XElement("settings"));
					SaveToStore();
				}
			}
		}

		private string Get(string key)
		{
			// Runs before the null check, so even a call with a null key loads or creates the
			// store.
			EnsureStore();
			if (key == null)
			{
				throw new ArgumentNullException(nameof(key));
			}
			lock (storeLock)
			{
				return XML.Root.Element(key)?.Value;
			}
		}

		private void Set(string key, string value)
		{
			EnsureStore();
			if (key == null)
			{
				throw new ArgumentNullException(nameof(key));
			}
			lock (storeLock)
			{
				var element = XML.Root.Element(key);
				// A null value deletes the element instead of storing empty text; either way the
				// file is rewritten, even when nothing changed.
				if (value != null)
				{
					if (element == null)
					{
						element = new XElement(key);
						XML.Root.Add(element);
					}

					element.Value = value;
				}
				else if (element != null)
				{
					element.Remove();
				}

				SaveToStore();
			}
		}

		private void SaveToStore()
		{
			string directoryPath = Path.GetDirectoryName(StorePath);
			if (!Directory.Exists(directoryPath))
			{
				Directory.CreateDirectory(directoryPath);
			}
			XML.Save(StorePath);
		}

		private byte[] DoCryptoTransform(byte[] buffer, ICryptoTransform transform)
		{
			var output = new MemoryStream();
			// Disposing the CryptoStream flushes the final padded block into output before
			// ToArray, which still works on a closed MemoryStream.
			using (var cryptoStream = new CryptoStream(output, transform, CryptoStreamMode.Write))
			{
				cryptoStream.Write(buffer, 0, buffer.Length);
			}

			return output.ToArray();
		}

		bool? IDeviceSettingsProvider.GetBool(string key, bool? defaultValue)
		{
			// A missing key becomes an empty string, which fails parsing and returns defaultValue;
			// SetBool writes "True" or "False", which TryParse accepts.
			if (bool.TryParse(Get(key) ?? "", out bool result))
			{
				return result;
			}
			return defaultValue;
		}

		double? IDeviceSettingsProvider.GetDouble(string key, double? defaultValue)
		{
			// Parsing uses the current culture, as does ToString in SetDouble, so a value
			// round-trips only while the culture's decimal separator stays the same.
			if (double.TryParse(Get(key) ?? "", out double result))
			{
				return result;
			}
			return defaultValue;
		}

		string IDeviceSettingsProvider.GetString(string key, bool securely, string defaultValue)
		{
			string value = Get(key);
			// Empty or missing secure values skip decryption; an empty string is returned as is
			// rather than replaced by defaultValue.
			if (securely && value != null && value.Length > 0)
			{
				// Invalid Base64 throws here, outside the fallback.
				var buffer = Convert.FromBase64String(value);
				// Take in the IV & decrypt it, or in a worst case scenario — decrypt with the Legacy Protected API.
				byte[] decryptedBuffer = null;
				try
				{
					// Take the IV
					byte[] IV = buffer.Take(16).ToArray();
					// The first 16 bytes are the IV written by SetString; the rest is ciphertext.
					byte[] cipher = buffer.Skip(16).ToArray();
					// Decrypt
					var transform = Crypto.CreateDecryptor(CryptoKey, IV);
					// A wrong key or IV usually fails on padding, which sends the buffer to the
					// DPAPI fallback; an exception from that fallback propagates.
					decryptedBuffer = DoCryptoTransform(cipher, transform);
				}
				catch
				{
					// This might be a legacy DPAPI-based store.
					decryptedBuffer = ProtectedData.Unprotect(buffer, null, DataProtectionScope.CurrentUser);
				}

				if (decryptedBuffer == null)
				{
					throw new SecurityException("Couldn't decrypt string.");
				}

				value = System.Text.Encoding.UTF8.GetString(decryptedBuffer);
			}
			return value ?? defaultValue;
		}

		void IDeviceSettingsProvider.SetBool(string key, bool? value)
		{
			Set(key, (value != null) ? value.ToString() : null);
		}

		void IDeviceSettingsProvider.SetDouble(string key, double? value)
		{
			Set(key, (value != null) ? value.ToString() : null);
		}

		void IDeviceSettingsProvider.SetString(string key, bool securely, string value)
		{
			if (securely && value != null)
			{
				var buffer = System.Text.Encoding.UTF8.GetBytes(value);
				// Explicitly set IV this time.
				var IV = new byte[16];
				RandomNumberGenerator.Fill(IV);
				var transform = Crypto.CreateEncryptor(CryptoKey, IV);
				// For example "hello" is 5 bytes, padded to one 16-byte block, so IV plus
				// ciphertext is 32 bytes and 44 Base64 characters.
				value = Convert.ToBase64String(IV.Concat(DoCryptoTransform(buffer, transform)).ToArray());
			}
			// A null value removes the key even when securely is true.
			Set(key, value);
		}
	}
}
