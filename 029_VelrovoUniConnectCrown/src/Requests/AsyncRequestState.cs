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
	/// Received response bytes are collected here.
	/// </summary>
	public List<byte> ResponseData;

	/// <summary>
	/// Scratch buffer reused for each read; only the first count of bytes returned by a read are
	/// valid.
	/// </summary>
	public byte[] BufferRead;

	public HttpWebResponse Response;

	public Stream StreamResponse;

	public string FullResponse => Encoding.UTF8.GetString(ResponseData.ToArray());

	public AsyncRequestState()
	{
		BufferRead = new byte[BufferSize];
		ResponseData = new List<byte>();
		StreamResponse = null;
	}
}
