using System;
using System.Collections.Generic;
using System.Linq;
using Velrovo.IXNERO.BusinessLayer.Crown;
using Velrovo.Platform.Logging;
using Velrovo.Platform.Toolbox;
using Velrovo.UniConnect.Crown.ApiObjects;
using Velrovo.UniConnect.Crown.ApiParams;
using Velrovo.UniConnect.Crown.CommandParams;
using Velrovo.UniConnect.Crown.Requests;
using Velrovo.UniConnect.Logging;
using Velrovo.UniConnect.Pjsip.Common;
using Velrovo.UniConnect.Pjsip.Cti;

namespace Velrovo.IXNERO.BusinessLayer;

/// <summary>
/// The call manager of CTI mode: the phone-system server places, answers, forwards, merges and
/// ends the own person's calls (on the CTI device where one is set), and its active-calls list,
/// as the identity's server services follow it, tells the CTI engine the state of each.
/// </summary>
internal sealed class CtiCallManager : ICtiManager, IDisposable
{
    private readonly CrownLists lists;
    private readonly long deviceId;

    public event EventHandler<ItemEventArgs<List<CtiCallData>>> ActiveCallsChanged;

    /// <param name="deviceId">The device the calls are placed and answered on; 0 for the server's choice.</param>
    public CtiCallManager(CrownLists lists, long deviceId)
    {
        this.lists = lists;
        this.deviceId = deviceId;
        lists.ListChanged += Lists_ListChanged;
    }

    public string InitiateCall(string phoneNumber)
    {
        var result = Send(new InitiateCallRequest(new InitiateCallParam
        {
            TargetNumber = phoneNumber,
            SourcePersonId = lists.PersonId,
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
            PersonId = lists.PersonId,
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
        return Mine(lists.ActiveCalls).Where(c => c.CallState != CallState.Terminated).ToList();
    }

    /// <summary>
    /// Sends a command and waits for its result; a refused command throws.
    /// </summary>
    private T Send<T>(ApiRequest<T> request) where T : CommandResult
    {
        var result = lists.Send(request);
        if (result == null || !result.Success || result.Response == null || !result.Response.Success)
        {
            throw new InvalidOperationException($"The phone-system server refused the command: {result?.Exception?.Message ?? result?.Response?.Message ?? result?.State.ToString()}", result?.Exception);
        }
        return result.Response;
    }

    /// <summary>
    /// Each new active-calls list gives the state of the own person's calls.
    /// </summary>
    private void Lists_ListChanged(object sender, ItemEventArgs<TimecodedList> e)
    {
        if (e.Item is not ActiveCallsList list)
        {
            return;
        }
        var mine = Mine(list);
        Log.Debug($"CTI calls changed: count={mine.Count};", tag: Tag.CTI);
        ActiveCallsChanged?.Invoke(this, new ItemEventArgs<List<CtiCallData>>(mine));
    }

    private List<CtiCallData> Mine(ActiveCallsList list) =>
        list?.Calls.Where(c => c.CallerPersons.Contains(lists.PersonId) || c.CalleePersons.Contains(lists.PersonId)).Select(ToCallData).ToList() ?? [];

    private CtiCallData ToCallData(Call call)
    {
        bool outgoing = call.CallerPersons.Contains(lists.PersonId);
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
        lists.ListChanged -= Lists_ListChanged;
    }
}
