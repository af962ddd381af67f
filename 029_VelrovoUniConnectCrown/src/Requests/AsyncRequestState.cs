namespace Velrovo.UniConnect.Crown.Requests;

using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

// State object for reading client data asynchronously
internal class AsyncRequestState
{
	public const int BufferSize = 1024;

	/// <summary>
	/// Received response bytes are collected here, in spite of the name.
	/// </summary>
	public List<byte> RequestData;

	/// <summary>
	/// Scratch buffer reused for each read; only the first count of bytes returned by a read are
	/// valid.
	/// </summary>
	public byte[] BufferRead;

	public HttpWebResponse Response;

	public Stream StreamResponse;

	public string FullResponse => Encoding.UTF8.GetString(RequestData.ToArray());

	public AsyncRequestState()
	{
		BufferRead = new byte[BufferSize];
		RequestData = new List<byte>();
		StreamResponse = null;
	}
}
