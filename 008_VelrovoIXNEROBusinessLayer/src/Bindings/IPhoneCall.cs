using System;

namespace Velrovo.IXNERO.BusinessLayer.Bindings;

/// <summary>
/// A call of the business layer's SIP account, as the ringing screen and the call views show it.
/// </summary>
public interface IPhoneCall
{
    event EventHandler Established;
    event EventHandler Terminated;
    int Id { get; }
    bool IsIncoming { get; }
    bool IsRinging { get; }
    bool IsEstablished { get; }
    bool IsOnHold { get; }
    bool HasVideo { get; }
    string RemoteNumber { get; }
    string RemoteName { get; }
    /// <summary>
    /// The phone-system server's id of the call, where the server sent one.
    /// </summary>
    string CrownCallId { get; }
    /// <summary>
    /// The contact the number resolved to, or null.
    /// </summary>
    IPerson RemotePerson { get; }
    IAccount Account { get; }
    void Answer(bool withVideo = false);
    void Hangup();
    void Forward(string phoneNumber);
    void SetHold(bool hold);
}
