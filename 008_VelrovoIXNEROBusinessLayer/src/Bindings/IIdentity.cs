namespace Velrovo.IXNERO.BusinessLayer.Bindings;

/// <summary>
/// The call controls of the main window (CallTab, DialPad) reach the identity through this.
/// </summary>
public interface IIdentity
{
    bool HasConference { get; }
    void TakeoverCall();
    void HideTakeoverCall();
    void StartConference();
    void StopConference();
    void MergeCalls();
    void HangupAllCalls();
    void DialDtmf(string digit);
}
