/*
 * The HTTP verbs a request can use.
 */
namespace WelbeBex.Xplat.HTTP
{
	public enum HTTPMethod
	{
		GET,
		POST,
		PUT,
		PATCH,
		DELETE,
	}
}
