/*
 * Tests the account log-in and the settings store against a PlayerHost. The host's Methods table
 * decides what each named API call returns, and its Calls list records what was sent. A refused
 * log-in must leave no token or password behind. Settings written through one SettingsService must
 * be read back by a new one over the same data directory.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json.Linq;
using tordaVel.Player.Models;
using tordaVel.Player.Services;
using Xunit;

namespace tordaVel.Tests.Player
{
	public class AccountAndSettingsTests
	{
		[Fact]
		public async Task CredentialsTheAPIRefusesEndTheLogInAndTheAttemptIsRecorded()
		{
			using var host = new PlayerHost();
			// Saving an attempt echoes it back with id 7, so the later save can be checked for
			// carrying that id.
			host.Methods["saveLoginAttempt"] = p => { var attempt = (JObject)p["loginAttempt"]; attempt["id"] = 7; return attempt; };
			host.Methods["generateClientUserAuthenticationToken"] = p => PlayerHost.Error(-32600, "Invalid credentials");
			host.Methods["getLicenseForDevice"] = p => PlayerHost.Error(-32000, "No licence");
			host.Methods["isSubscriptionCurrent"] = p => false;
			var account = new AccountService(NullLogger<AccountService>.Instance, host, host.API);

			var result = await account.LoadAsync(host.Settings, "shop@example.com", "wrong", CancellationToken.None);

			Assert.Equal(AccountLoadResultType.Failure, result.Type);
			Assert.Null(account.AuthenticationToken);
			Assert.Null(host.Settings.Password);
			// Two saves are made; the second carries the id 7 answered to the first, along with
			// the username, device ID and an unsuccessful outcome.
			var attempts = host.Calls.Where(c => c.method == "saveLoginAttempt").Select(c => (JObject)c.parameters["loginAttempt"]).ToList();
			Assert.Equal(2, attempts.Count);
			Assert.Equal("shop@example.com", (string)attempts[1]["username"]);
			Assert.Equal(host.Settings.DeviceID, (string)attempts[1]["udid"]);
			Assert.Equal(7, (int)attempts[1]["id"]);
			Assert.False((bool)attempts[1]["successful"]);
			// Refused credentials end the log-in before any licence is asked for.
			Assert.DoesNotContain(host.Calls, c => c.method == "getLicenseForDevice");
		}

		[Fact]
		public async Task WithoutTheAPILogInFailsBeforeAnyCredentialsAreTried()
		{
			using var host = new PlayerHost();
			// Disposing the responder makes every API call fail, and the result reports this as a
			// missing internet connection.
			host.Responder.Dispose();
			var account = new AccountService(NullLogger<AccountService>.Instance, host, host.API);

			var result = await account.LoadAsync(host.Settings, "shop@example.com", "secret", CancellationToken.None);

			Assert.Equal(AccountLoadResultType.Failure, result.Type);
			Assert.Contains("internet connection", result.Message);
		}

		[Fact]
		public void SettingsAreKeptAcrossInstancesWithTheCredentialsEncryptedAndTheDeviceIDMadeOnce()
		{
			using var host = new PlayerHost();
			var deviceID = host.Settings.DeviceID;
			host.Settings.Username = "shop@example.com";
			host.Settings.Password = "s3cret-pass";

			// A second service over the same host reads the file the first one wrote.
			var again = new SettingsService(new XMLDeviceSettingsProvider(host), new ServiceCollection().BuildServiceProvider());

			Assert.True(Guid.TryParse(deviceID, out _));
			Assert.Equal(deviceID, again.DeviceID);
			Assert.Equal("shop@example.com", again.Username);
			Assert.Equal("s3cret-pass", again.Password);
			// The stored file holds neither the username nor the password as plain text.
			var stored = File.ReadAllText(Path.Combine(host.DataDirectory(), "Settings.xml"));
			Assert.DoesNotContain("s3cret-pass", stored);
			Assert.DoesNotContain("shop@example.com", stored);
		}
	}
}
