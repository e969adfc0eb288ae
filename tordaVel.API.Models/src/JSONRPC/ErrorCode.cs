namespace tordaVel.API.Models.JSONRPC
{
	/// <summary>
	/// The error codes that JSON-RPC 2.0 defines.
	/// </summary>
	public enum ErrorCode
	{
		/// <summary>
		/// These numbers are fixed by JSON-RPC 2.0 and must not change.
		/// </summary>
		ParseError = -32700,
		InvalidRequest = -32600,
		MethodNotFound = -32601,
		InvalidParams = -32602,
		InternalError = -32603
	}
}
