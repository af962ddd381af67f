using System;
using System.Collections.Generic;
using System.Linq;
using Velrovo.Platform.Logging;
using Velrovo.Platform.Toolbox;
using Velrovo.UniConnect.Crown;
using Velrovo.UniConnect.Crown.ApiObjects;
using Velrovo.UniConnect.Crown.ApiParams;
using Velrovo.UniConnect.Crown.Channels;
using Velrovo.UniConnect.Crown.CommandParams;
using Velrovo.UniConnect.Crown.Requests;
using Velrovo.UniConnect.Logging;
using Velrovo.UniConnect.Pjsip.Common;
using Velrovo.UniConnect.Pjsip.Cti;

namespace Velrovo.IXNERO.BusinessLayer;

/// <summary>
/// The call manager of CTI mode: the phone-system server places, answers, forwards, merges and
/// ends the own person's calls (on the CTI device where one is set), and its active-calls list,
/// as the long polling of the identity's server services brings it, tells the CTI engine the
/// state of each.
/// </summary>
internal sealed class CtiCallManager : ICtiManager, IDisposable
{
    private readonly IApiCore core;
    private readonly long personId;
    private readonly long deviceId;
    private readonly object callsLock = new();
    private List<CtiCallData> openCalls = [];

    public event EventHandler<ItemEventArgs<List<CtiCallData>>> ActiveCallsChanged;

    /// <param name="deviceId">The device the calls are placed and answered on; 0 for the server's choice.</param>
    public CtiCallManager(IApiCore core, long personId, long deviceId)
    {
        this.core = core;
        this.personId = personId;
        this.deviceId = deviceId;
        // The server services already poll the own active calls; a second parameter of the same
        // type would replace theirs.
        core.LongPollingChannel.LongPollingReturned += LongPollingReturned;
    }

    public string InitiateCall(string phoneNumber)
    {
        var result = Send(new InitiateCallRequest(new InitiateCallParam
        {
            TargetNumber = phoneNumber,
            SourcePersonId = personId,
            SourceDevices = deviceId > 0 ? new SourceDevices(deviceId) : null,
        }));
        return result.CallId;
    }

    public void TerminateCall(string callId)
    {
        Send(new TerminateCallRequest(new TerminateCallParam { CallId = callId }));
    }

    public void AnswerCall(string callId)
    {
        Send(new PickupCallRequest(new PickupCallParam
        {
            CallId = callId,
            PersonId = personId,
            DeviceIds = deviceId > 0 ? new DeviceIds(deviceId) : null,
        }));
    }

    public void ForwardCall(string callId, string targetNumber, bool forwardCallee)
    {
        Send(new ForwardCallRequest(new ForwardCallParam { CallId = callId, TargetNumber = targetNumber, ForwardCallee = forwardCallee }));
    }

    public void MergeCalls(string aCallId, string bCallId, bool aForwardCallee, bool bForwardCallee)
    {
        Send(new MergeCallsRequest(new MergeCallsParam { ACallId = aCallId, AForwardCallee = aForwardCallee, BCallId = bCallId, BForwardCallee = bForwardCallee }));
    }

    public IEnumerable<CtiCallData> GetOpenCalls()
    {
        lock (callsLock)
        {
            return openCalls.Select(c => new CtiCallData(c)).ToList();
        }
    }

    /// <summary>
    /// Sends a command and waits for its result; a refused command throws.
    /// </summary>
    private T Send<T>(ApiRequest<T> request) where T : CommandResult
    {
        var result = core.CommandChannel.EnqueueAndWait(request);
        if (!result.Success || result.Response == null || !result.Response.Success)
        {
            throw new InvalidOperationException($"The phone-system server refused the command: {result.Exception?.Message ?? result.Response?.Message ?? result.State.ToString()}", result.Exception);
        }
        return result.Response;
    }

    /// <summary>
    /// Each answer that carries the active-calls list replaces the open calls of the own person.
    /// </summary>
    private void LongPollingReturned(object sender, LongPollingReturnedEventArgs e)
    {
        var list = e.Result.Success ? e.Result.Response?.Objects.OfType<ActiveCallsList>().FirstOrDefault() : null;
        if (list == null)
        {
            return;
        }
        var mine = list.Calls.Where(c => c.CallerPersons.Contains(personId) || c.CalleePersons.Contains(personId)).Select(ToCallData).ToList();
        lock (callsLock)
        {
            openCalls = mine.Where(c => c.CallState != CallState.Terminated).ToList();
        }
        Log.Debug($"CTI calls changed: count={mine.Count};", tag: Tag.CTI);
        ActiveCallsChanged?.Invoke(this, new ItemEventArgs<List<CtiCallData>>(mine));
    }

    private CtiCallData ToCallData(Call call)
    {
        bool outgoing = call.CallerPersons.Contains(personId);
        return new CtiCallData
        {
            Id = call.CallId,
            IsOutgoing = outgoing,
            DialedNumber = outgoing ? call.CalleeNumber : call.CallerNumber,
            DisplayName = outgoing ? call.CalleeDisplay : call.CallerDisplay,
            CallState = call.Status.ToLowerInvariant() switch
            {
                "connected" => CallState.Established,
                "closed" => CallState.Terminated,
                _ => outgoing ? CallState.Dialing : CallState.Ringing,
            },
        };
    }

    public void Dispose()
    {
        core.LongPollingChannel.LongPollingReturned -= LongPollingReturned;
    }
}
