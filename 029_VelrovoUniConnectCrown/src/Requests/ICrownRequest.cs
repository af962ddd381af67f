using System.Net.Http.Json;
using System.Text.Json;

namespace Velrovo.UniConnect.Crown.Requests;

/// <summary>
/// Asynchronous pattern: BeginGetResponse then EndGetResponse; response stream and status code are
/// read only after that, and CloseResponse releases it.
/// </summary>
public interface ICrownRequest
{
    /// <summary>
    /// End request immediately and release resources
    /// </summary>
    void Abort();

    /// <summary>
    /// Start processing of request with arguments
    /// </summary>
    IAsyncResult BeginGetResponse(AsyncCallback callback, object? requestState);

    /// <summary>
    /// End request with result
    /// </summary>
    /// <param name="asyncResult"></param>
    void EndGetResponse(IAsyncResult asyncResult);

    Stream GetRequestStream();

    Stream GetResponseStream();

    /// <summary>
    /// Prepare request after creation and before actually stating the processing of the request
    /// </summary>
    void Initialize(string requestUrl);
    /// <summary>
    /// Status code of the completed response, read after EndGetResponse.
    /// </summary>
    int GetResponseStatusCode();
    void CloseResponse();
}
