/*
 * Runs an HTTP request, reports its result to a callback, and returns a cancellable operation.
 */
using System;
using System.Net.Http;

namespace WelbeBex.Xplat.HTTP
{
	public interface IHTTPExecutor
	{
		string UserAgent { get; }

		IHTTPOperation Execute(HTTPRequest request, Action<HTTPExecutorResult> resultHandler);
	}
}
