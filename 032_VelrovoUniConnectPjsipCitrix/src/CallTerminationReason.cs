namespace Velrovo.UniConnect.Pjsip.Citrix
{
    /// <summary>
    /// Why the remote stack ended a call, as the SIP status code TerminatedCallNotification.Reason
    /// carries; codes without a name here count as a normal end.
    /// </summary>
    public enum CallTerminationReason
    {
        Normal = 0,
        NotFound = 404,
        BusyHere = 486
    }
}
