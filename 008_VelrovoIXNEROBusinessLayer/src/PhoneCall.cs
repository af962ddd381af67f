using System;
using Velrovo.IXNERO.BusinessLayer.Bindings;
using Velrovo.UniConnect.Pjsip.Common;

namespace Velrovo.IXNERO.BusinessLayer;

/// <summary>
/// A call of the SIP account (local, Citrix remote or CTI engine) as the windows see it: the
/// engine's call, the contact its number resolved to, and when it rang, was answered and ended.
/// </summary>
public class PhoneCall : IPhoneCall
{
    private readonly Identity identity;
    private readonly string dialedNumber;

    public event EventHandler Established;
    public event EventHandler Terminated;

    internal PhoneCall(Identity identity, ISipCall call, string dialedNumber)
    {
        this.identity = identity;
        this.dialedNumber = dialedNumber;
        Sip = call;
        IsIncoming = call.IsIncoming;
        StartTime = DateTime.Now;
        call.Established += Call_Established;
        call.Terminated += Call_Terminated;
    }

    /// <summary>
    /// The engine's call.
    /// </summary>
    internal ISipCall Sip { get; }

    public DateTime StartTime { get; }

    /// <summary>
    /// When the call was answered; null while it was not.
    /// </summary>
    public DateTime? EstablishedTime { get; private set; }

    /// <summary>
    /// When the call ended; null while it goes on.
    /// </summary>
    public DateTime? EndTime { get; private set; }

    /// <summary>
    /// An incoming call that ended without being answered.
    /// </summary>
    public bool IsMissed => IsIncoming && EndTime != null && EstablishedTime == null;

    public int Id => Sip.Id;

    public bool IsIncoming { get; }

    public bool IsRinging => Sip.IsRinging;

    public bool IsEstablished => Sip.IsEstablished;

    public bool IsOnHold => Sip.IsHold;

    public bool HasVideo => Sip.IsVideoActive;

    public string RemoteNumber => string.IsNullOrEmpty(Sip.DisplayNumber) ? dialedNumber ?? "" : Sip.DisplayNumber;

    /// <summary>
    /// The resolved contact's name, else the name the call carries.
    /// </summary>
    public string RemoteName => string.IsNullOrWhiteSpace(RemotePerson?.DisplayName) ? Sip.DisplayName ?? "" : RemotePerson.DisplayName;

    public string CrownCallId => Sip.CrownCallId ?? "";

    public IPerson RemotePerson { get; internal set; }

    public IAccount Account => identity.SipAccount;

    public void Answer(bool withVideo = false)
    {
        if (withVideo)
        {
            Sip.AnswerVideo();
        }
        else
        {
            Sip.AnswerAudio();
        }
    }

    public void Hangup() => Sip.Hangup();

    public void Forward(string phoneNumber) => Sip.Forward(phoneNumber);

    public void SetHold(bool hold) => Sip.SetHold(hold);

    private void Call_Established(object sender, CallStateEventArgs e)
    {
        EstablishedTime ??= DateTime.Now;
        Established?.Invoke(this, EventArgs.Empty);
    }

    private void Call_Terminated(object sender, CallStateEventArgs e)
    {
        if (EndTime != null)
        {
            return;
        }
        EndTime = DateTime.Now;
        Sip.Established -= Call_Established;
        Sip.Terminated -= Call_Terminated;
        Terminated?.Invoke(this, EventArgs.Empty);
    }
}
