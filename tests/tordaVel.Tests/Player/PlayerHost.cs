/*
 * Gives tests the player's settings service and API client backed by temporary folders and a
 * loopback HTTP responder that plays the JSON-RPC server. The class itself supplies the app and
 * hardware details those services ask for. Requests to /rpc are parsed, recorded in Calls, and
 * answered from Methods. Every other path goes to the test's fallback, or gets 404. Dispose stops
 * the responder and deletes the temporary root.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json.Linq;
using tordaVel.Player;
using tordaVel.Player.Services;
using WelbeBex.Xplat;

namespace tordaVel.Tests.Player
{
	/// <summary>
	/// The player's services as App joins them, over temporary folders and an API responder on 127.0.0.1 that answers
	/// each JSON-RPC method with what the test gives for it, and every other request with the test's fallback.
	/// </summary>
	public sealed class PlayerHost : IDisposable, IApplication, IHardwareInfo
	{
		/// <summary>
		/// Each host gets its own fresh folder, so parallel tests never share data or cache
		/// directories.
		/// </summary>
		readonly string root = Directory.CreateTempSubdirectory("tordaVel-player").FullName;

		public PlayerHost(Dictionary<string, Func<JObject, JToken>> methods = null, Func<LoopbackResponder.Request, (int status, byte[] body)> other = null)
		{
			Methods = methods ?? new Dictionary<string, Func<JObject, JToken>>();
			Responder = new LoopbackResponder(request =>
			{
				// With no fallback given, a non-RPC request gets 404 with an empty body.
				if (request.URL.AbsolutePath != "/rpc")
					return other?.Invoke(request) ?? (404, new byte[0]);

				var call = JObject.Parse(request.Text);
				var method = (string)call["method"];
				// Every call is recorded, including ones with no handler, before it is answered;
				// the lock is taken on the list itself.
				lock (Calls)
					Calls.Add((method, call["params"] as JObject));
				// An unknown method gets code -32601, the value ErrorCode.MethodNotFound has.
				var answer = Methods.TryGetValue(method, out var handler)
					? handler(call["params"] as JObject)
					: new JObject { ["error"] = new JObject { ["code"] = -32601, ["message"] = $"No method {method}" } };
				// A plain answer is wrapped. A handler returning 5 sends {"result":5}, while one
				// returning Error(...) or any object with a "result" or "error" key is sent as it
				// is.
				if (!(answer is JObject envelope && (envelope.ContainsKey("error") || envelope.ContainsKey("result"))))
					answer = new JObject { ["result"] = answer };
				return (200, System.Text.Encoding.UTF8.GetBytes(answer.ToString()));
			});

			// Settings must exist before the API client, which reads its base URL from them.
			Settings = new SettingsService(new XMLDeviceSettingsProvider(this), new ServiceCollection().BuildServiceProvider());
			Settings.APIBaseURL = Responder.BaseURL;
			API = new APIClient(NullLogger<APIClient>.Instance, this, this, new NETStandardPlatformService(), Settings);
		}

		public Dictionary<string, Func<JObject, JToken>> Methods { get; }
		public List<(string method, JObject parameters)> Calls { get; } = new List<(string, JObject)>();
		public LoopbackResponder Responder { get; }
		public SettingsService Settings { get; }
		public APIClient API { get; }

		public static JObject Error(int code, string message) => new JObject { ["error"] = new JObject { ["code"] = code, ["message"] = message } };

		public void Dispose()
		{
			Responder.Dispose();
			// An IOException, such as a file still held open, is ignored so disposal never fails a
			// test.
			try { Directory.Delete(root, true); } catch (IOException) { }
		}

		#region IApplication, IHardwareInfo

		/// <summary>
		/// Fixed version and device values keep what the client reports the same in every test.
		/// </summary>
		public Version Version => new Version(3, 2, 1, 400);
		public string DataDirectory() => Path.Combine(root, "Data");
		public string CacheDirectory() => Path.Combine(root, "Cache");
		public string ResourceDirectory() => Path.Combine(root, "Resources");

		public HostOS OperatingSystem => HostOS.Windows;
		public string OperatingSystemVersion => "10.0.19045";
		public string DeviceDescription => "Test PC";
		public string DeviceIdentifier => "test-pc";
		public float ScreenDensity => 1;
		public float ScreenWidthPoints => 1920;
		public float ScreenHeightPoints => 1080;
		public int ScreenWidthPixels => 1920;
		public int ScreenHeightPixels => 1080;

		#endregion
	}
}
