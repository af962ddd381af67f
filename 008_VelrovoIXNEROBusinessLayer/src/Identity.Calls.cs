using System;
using System.Collections.Generic;
using Velrovo.IXNERO.BusinessLayer.Bindings;
using Velrovo.Platform.Toolbox;

namespace Velrovo.IXNERO.BusinessLayer;

// SKELETON (issue 13): calls, chat, screen sharing and connectors of the identity.
public partial class Identity : IIdentity, ICallService, IChatService, IScreenSharingService, ICrmService, IThirdPartyConnector
{
    /// <summary>
    /// Raised for a call that rings in; the windows open the ringing screen for it.
    /// </summary>
    public event ItemEventHandler<IPhoneCall> IncomingCall;

    public IEnvironmentManager EnvironmentManager { get; private set; }
    public bool IsXmppOnline => XmppAccount?.IsConnected ?? false;
    public bool HasConference => throw new NotImplementedException();
    public bool HasActiveCalls => throw new NotImplementedException();
    public ScreenSharingType ScreenSharingMode => throw new NotImplementedException();

    public void TakeoverCall() => throw new NotImplementedException();
    public void HideTakeoverCall() => throw new NotImplementedException();
    public void StartConference() => throw new NotImplementedException();
    public void StopConference() => throw new NotImplementedException();
    public void MergeCalls() => throw new NotImplementedException();
    public void HangupAllCalls() => throw new NotImplementedException();
    public void DialDtmf(string digit) => throw new NotImplementedException();
    public bool InitiateCall(string phoneNumber, bool isVideo = false) => throw new NotImplementedException();
    public bool AutoCallFowrward(string callId, string phoneNumber) => throw new NotImplementedException();
    public bool HasCallReminder(long personId) => throw new NotImplementedException();
    public void SetCallReminder(long personId) => throw new NotImplementedException();
    public void RemoveCallReminder(long personId) => throw new NotImplementedException();
    public void OpenChat(string jid) => throw new NotImplementedException();
    public void InviteToScreenSharingSession(string jid) => throw new NotImplementedException();
    public void OpenCrm(string crmTag) => throw new NotImplementedException();
    public void OpenZoho(string zohoTag) => throw new NotImplementedException();

    partial void StartCallServices()
    {
    }

    partial void StopCallServices()
    {
    }
}
