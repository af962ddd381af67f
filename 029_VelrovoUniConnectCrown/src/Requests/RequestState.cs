/*
 * Defines the typed completion callback and the outcome codes a request can end in.
 */
using Velrovo.UniConnect.Crown.ApiObjects;

namespace Velrovo.UniConnect.Crown.Requests;

public delegate void FinishedCallback<T>(ApiRequest<T> request, RequestResult<T> result) where T : ApiObject;

public enum RequestState
{
    Unknown,
    /// <summary>
    /// None is an alias with the same value as Unknown, so the two compare equal.
    /// </summary>
    None = Unknown,
    Success,
    FailedHttp,
    Failed,
    Aborted,
    Timeout,
    ParameterError,
    RetriesExceeded,
    TransferError,
    TransferMismatch
}
