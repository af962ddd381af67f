/*
 * Declares a disposable channel that holds long-polling parameters and raises LongPollingReturned
 * when a poll comes back.
 */
using Velrovo.UniConnect.Crown.ApiParams;

namespace Velrovo.UniConnect.Crown.Channels;

public delegate void LongPollingReturnedEventHandler(object sender, LongPollingReturnedEventArgs e);

public interface ILongPollingChannel : IApiChannel, IDisposable
{
    event LongPollingReturnedEventHandler LongPollingReturned;

    LongPollingChannel AddParam(ApiParam param, bool abortAndRestartImmediately = true);

    void ClearParams(bool abortRunningRequest = false);
}
