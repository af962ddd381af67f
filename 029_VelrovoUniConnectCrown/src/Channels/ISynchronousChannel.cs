/*
 * Adds a blocking call that enqueues a typed request and returns its typed result.
 */
using Velrovo.UniConnect.Crown.ApiObjects;
using Velrovo.UniConnect.Crown.Requests;

namespace Velrovo.UniConnect.Crown.Channels;

public interface ISynchronousChannel : IApiChannel, IDisposable
{
    RequestResult<T> EnqueueAndWait<T>(ApiRequest<T> request) where T : ApiObject;
}
