/*
 * A response body type that fills itself from raw response bytes.
 */
namespace WelbeBex.Xplat.HTTP
{
	public interface IHTTPResponseBodyType
	{
		void Deserialize(byte[] bytes);
	}
}
