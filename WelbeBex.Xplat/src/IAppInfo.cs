/*
 * Read-only application details: name, display name, version and user agent.
 */
namespace WelbeBex.Xplat
{
	public interface IAppInfo
	{
		string Name { get; }
		string DisplayName { get; }
		System.Version Version { get; }
		string UserAgent { get; }
	}
}
