namespace Velrovo.IXNERO.BusinessLayer.Bindings;

public interface ICallService
{
    bool HasActiveCalls { get; }
    /// <summary>
    /// Returns whether the call was started.
    /// </summary>
    bool InitiateCall(string phoneNumber, bool isVideo = false);
    /// <summary>
    /// Forwards the ringing call with the given call id; returns whether it was handed on.
    /// </summary>
    bool AutoCallForward(string callId, string phoneNumber);
    void DialDtmf(string digit);
    bool HasCallReminder(long personId);
    void SetCallReminder(long personId);
    void RemoveCallReminder(long personId);
}

public interface IChatService
{
    void OpenChat(string jid);
}

public enum ScreenSharingType
{
    Easternlink_none,
    Zoom,
}

public interface IScreenSharingService
{
    ScreenSharingType ScreenSharingMode { get; }
    void InviteToScreenSharingSession(string jid);
}

public interface ICrmService
{
    void OpenCrm(string crmTag);
}

/// <summary>
/// Opens the records behind a contact's &lt;crm&gt; and &lt;Zoho&gt; sources.
/// </summary>
public interface IThirdPartyConnector
{
    void OpenCrm(string crmTag);
    void OpenZoho(string zohoTag);
}

public interface ICallRecordingDetection
{
    bool HasNumberRecording(string phoneNumber);
}

/// <summary>
/// The logged-in person.
/// </summary>
public interface IMyselfPerson
{
    long? CrownId { get; }
}
