/*
 * Runs the API client against an in-memory HTTP handler that records the latest request and its
 * body and answers with a fixed response, optionally after a delay. The tests check that RPC calls
 * are posted with named parameters, the app type and basic credentials. They also check that error
 * answers, non-JSON bodies and timeouts surface as exceptions, that refused credentials give no
 * token, and that binary resources are fetched by GET and returned as streams.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using tordaVel.API.Client;
using tordaVel.API.Models;
using tordaVel.API.Models.JSONRPC;
using Xunit;

namespace tordaVel.Tests.API
{
	public class V2ClientTests
	{
		/// <summary>
		/// Each send overwrites Request and Body, so assertions see only the most recent call.
		/// </summary>
		class Handler : HttpMessageHandler
		{
			readonly Func<HttpRequestMessage, HttpResponseMessage> respond;

			public Handler(Func<HttpRequestMessage, HttpResponseMessage> respond) => this.respond = respond;

			public HttpRequestMessage Request { get; private set; }
			public string Body { get; private set; }
			public TimeSpan Delay { get; set; }

			protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
			{
				// The delay honours the client's cancellation token, so a client timeout cancels
				// the wait and the call ends in TaskCanceledException.
				await Task.Delay(Delay, cancellationToken);
				Request = request;
				// A request with no content, such as a GET, records a null body.
				Body = request.Content == null ? null : await request.Content.ReadAsStringAsync();
				return respond(request);
			}
		}

		static HttpResponseMessage JSON(string json) => new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(json, Encoding.UTF8, "application/json") };

		/// <summary>
		/// The address only forms request URIs; each client here is given a Handler to send
		/// through.
		/// </summary>
		static readonly Uri BaseURL = new Uri("http://127.0.0.1:9/api");

		[Fact]
		public async Task AnRPCCallPostsTheMethodWithNamedParamsAndCredentialsAndReturnsItsTypedResult()
		{
			var handler = new Handler(_ => JSON("{\"jsonrpc\":\"2.0\",\"id\":1,\"result\":{\"id\":5,\"clientID\":9,\"storeID\":null}}"));
			var client = new V2Client(BaseURL, AppType.Player, null, handler);
			// Credentials bound here go out as a Basic Authorization header, and the test decodes
			// them back to the same pair.
			client.BindCredentials("shop:1", "secret");

			var license = await client.GetLicenseForDeviceAsync("device-1", true, true);

			Assert.Equal(5, license.ID);
			Assert.Equal(9, license.ClientID);
			Assert.Null(license.StoreID);
			Assert.Equal(HttpMethod.Post, handler.Request.Method);
			// Each RPC call is a POST to the rpc path under the base address, with its parameters
			// given by name in a params object.
			Assert.Equal("http://127.0.0.1:9/api/rpc", handler.Request.RequestUri.AbsoluteUri);
			var request = JObject.Parse(handler.Body);
			Assert.Equal("getLicenseForDevice", (string)request["method"]);
			Assert.Equal("device-1", (string)request["params"]["deviceUDID"]);
			Assert.True((bool)request["params"]["claimIfNoneFound"]);
			Assert.Equal(AppType.Player, Enum.Parse<AppType>(string.Join("", handler.Request.Headers.GetValues("X-App-Type"))));
			Assert.Equal("Basic", handler.Request.Headers.Authorization.Scheme);
			Assert.Equal(("shop:1", "secret"), AuthenticationHelper.DecodeBasicCredentials(handler.Request.Headers.Authorization.Parameter));

			client.RemoveCredentials();
			await client.GetLicenseForDeviceAsync("device-1");
			Assert.Null(handler.Request.Headers.Authorization);

			await client.SendClientSummaryEmailAsync(true, 3, null);
			Assert.Equal("sendClientSummaryEmail", (string)JObject.Parse(handler.Body)["method"]);
		}

		[Fact]
		public async Task AnErrorAnswerBecomesAnAPIExceptionWithItsCode()
		{
			var client = new V2Client(BaseURL, AppType.Player, null, new Handler(_ => JSON("{\"error\":{\"code\":-32601,\"message\":\"No such method\"}}")));

			var error = await Assert.ThrowsAsync<APIException>(() => client.IsSubscriptionCurrentAsync(1));
			// Code -32601 maps to MethodNotFound, and the server's message becomes the exception
			// message.
			Assert.Equal(ErrorCode.MethodNotFound, error.Code);
			Assert.Equal("No such method", error.Message);

			var notJSON = new V2Client(BaseURL, AppType.Player, null, new Handler(_ => JSON("<html>Bad gateway</html>")));
			// A body that is not JSON is itself used as the message.
			Assert.Equal("<html>Bad gateway</html>", (await Assert.ThrowsAsync<APIException>(() => notJSON.IsSubscriptionCurrentAsync(1))).Message);

			var slow = new V2Client(BaseURL, AppType.Player, null, new Handler(_ => JSON("{\"result\":true}")) { Delay = TimeSpan.FromSeconds(3) });
			// A 200 ms timeout against a 3 s handler delay cancels both an RPC call and a plain
			// GET.
			slow.Timeout = TimeSpan.FromMilliseconds(200);
			await Assert.ThrowsAsync<TaskCanceledException>(() => slow.IsSubscriptionCurrentAsync(1));
			await Assert.ThrowsAsync<TaskCanceledException>(() => slow.GetClientLogoAsync(7, ClientLogoType.Dark));
		}

		[Fact]
		public async Task RefusedCredentialsGiveNoAuthenticationToken()
		{
			var refused = new V2Client(BaseURL, AppType.Player, null, new Handler(_ => JSON("{\"error\":{\"code\":-32600,\"message\":\"Invalid credentials\"}}")));
			// Error -32600 on this call gives null instead of an exception, while -32603 further
			// down still throws.
			Assert.Null(await refused.GenerateClientUserAuthenticationTokenAsync("user", "wrong"));

			var accepted = new V2Client(BaseURL, AppType.Player, null, new Handler(_ => JSON("{\"result\":\"token-1\"}")));
			Assert.Equal("token-1", await accepted.GenerateClientUserAuthenticationTokenAsync("user", "right"));

			var failing = new V2Client(BaseURL, AppType.Player, null, new Handler(_ => JSON("{\"error\":{\"code\":-32603,\"message\":\"Down\"}}")));
			await Assert.ThrowsAsync<APIException>(() => failing.GenerateClientUserAuthenticationTokenAsync("user", "right"));
		}

		[Fact]
		public async Task TheClientLogoComesBackAsTheResponseBody()
		{
			var logo = new byte[] { 0x89, 0x50, 0x4E, 0x47 };
			var handler = new Handler(_ => new HttpResponseMessage(HttpStatusCode.OK) { Content = new ByteArrayContent(logo) });
			var client = new V2Client(BaseURL, AppType.Player, null, handler);

			// Dark selects the logo-dark path, and the width and height go into the query string.
			var stream = await client.GetClientLogoAsync(7, ClientLogoType.Dark, 120, 60);
			var received = new MemoryStream();
			await stream.CopyToAsync(received);

			Assert.Equal(logo, received.ToArray());
			Assert.Equal(HttpMethod.Get, handler.Request.Method);
			Assert.Equal("http://127.0.0.1:9/api/clients/7/logo-dark?width=120&height=60", handler.Request.RequestUri.AbsoluteUri);

			var missing = new V2Client(BaseURL, AppType.Player, null, new Handler(_ => new HttpResponseMessage(HttpStatusCode.NotFound) { Content = new StringContent("Not found") }));
			// A 404 answer to a binary GET throws HttpRequestException instead of returning a
			// stream.
			await Assert.ThrowsAsync<HttpRequestException>(() => missing.GetAudioMediaArtworkAsync("m1", 300));
		}
	}
}
