/*
 * Runs a local HTTP server for tests. It binds a free loopback port and serves requests on a
 * background loop. Each request is recorded in Requests and answered with the function the test
 * passed in. The string overload always answers 200; the tuple overload sets the status too.
 * Dispose closes the listener, which ends the loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace tordaVel.Tests
{
	/// <summary>
	/// An HTTP server on 127.0.0.1 and a free port that records each request and answers it with the test's function.
	/// </summary>
	public sealed class LoopbackResponder : IDisposable
	{
		public class Request
		{
			public string Method;
			public Uri URL;
			public WebHeaderCollection Headers;
			public byte[] Body;
			/// <summary>
			/// Decodes the body as UTF-8, switching encoding only if a byte order mark says
			/// otherwise.
			/// </summary>
			public string Text => new StreamReader(new MemoryStream(Body), Encoding.UTF8, true).ReadToEnd();
		}

		readonly HttpListener listener = new HttpListener();
		readonly Func<Request, (int status, byte[] body)> respond;

		public LoopbackResponder(Func<Request, (int status, byte[] body)> respond)
		{
			this.respond = respond;

			// Port 0 lets the OS pick a free port; the listener is stopped at once so HttpListener
			// can take that port.
			var port = new TcpListener(IPAddress.Loopback, 0);
			port.Start();
			BaseURL = new Uri($"http://127.0.0.1:{((IPEndPoint)port.LocalEndpoint).Port}/");
			port.Stop();

			listener.Prefixes.Add(BaseURL.AbsoluteUri);
			listener.Start();
			// Not awaited: the constructor returns while requests are served in the background.
			Task.Run(ServeAsync);
		}

		/// <summary>
		/// A null string from the test's function becomes an empty 200 body.
		/// </summary>
		public LoopbackResponder(Func<Request, string> respond) : this(request => (200, Encoding.UTF8.GetBytes(respond(request) ?? "")))
		{
		}

		public Uri BaseURL { get; }

		public List<Request> Requests { get; } = new List<Request>();

		async Task ServeAsync()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				// Once Dispose closes the listener, the pending wait throws and the loop returns.
				try { context = await listener.GetContextAsync(); }
				catch (Exception) { return; }

				var body = new MemoryStream();
				await context.Request.InputStream.CopyToAsync(body);
				var request = new Request { Method = context.Request.HttpMethod, URL = context.Request.Url, Headers = (WebHeaderCollection)context.Request.Headers, Body = body.ToArray() };
				// Recorded before the answer is built, so a request appears in Requests even when
				// answering it fails.
				lock (Requests)
					Requests.Add(request);

				(int status, byte[] answer) response;
				// An exception from the test's function becomes a 500 answer whose body is the
				// exception text.
				try { response = respond(request); }
				catch (Exception error) { response = (500, Encoding.UTF8.GetBytes(error.ToString())); }

				// ContentLength64 is set before the body is written, since it must be known before
				// the response starts.
				context.Response.StatusCode = response.status;
				context.Response.ContentLength64 = response.answer.Length;
				await context.Response.OutputStream.WriteAsync(response.answer);
				context.Response.Close();
			}
		}

		public void Dispose() => listener.Close();
	}
}
