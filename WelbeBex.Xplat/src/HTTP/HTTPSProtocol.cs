using System.Security.Cryptography.X509Certificates;
using System;

namespace WelbeBex.Xplat.HTTP
{
	/// <summary>
	/// Bit pairs never overlap, so combinations stay decodable, e.g. TLSv1_0 | TLSv1_2 is 0x0cc0.
	/// </summary>
	public enum HTTPSProtocol
	{
		// Use raw numbers which are valid on Android and Apple. They are specified
		// here so that they can be used as bit flags, and so can be serialized.

		[Obsolete]
		SSLv3 = 0x0030, // aka SecProtocol.Ssl30

		TLSv1_0 = 0x00c0, // aka SecProtocol.Tls10
		TLSv1_1 = 0x0300, // aka SecProtocol.Tls11
		TLSv1_2 = 0x0c00, // aka SecProtocol.Tls12
	}
}
