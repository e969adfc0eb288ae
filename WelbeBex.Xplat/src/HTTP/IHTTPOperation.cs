/*
 * Handle to a running HTTP operation that can be cancelled and queried.
 */
namespace WelbeBex.Xplat.HTTP
{
	public interface IHTTPOperation
	{
		void Cancel();
		bool IsCancelled { get; }
	}
}
