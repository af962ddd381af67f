namespace Velrovo.IXNERO.ChatBase.Protocol;

/// <summary>
/// Represents interface for working with external interactions integrations (AldeBex, Zoom).
/// </summary>
public interface IExternalAppCallManager
{
    /// <summary>
    /// Accepts or declines invitation to the AldeBex session.
    /// </summary>
    /// <param name="id">The ID of the user whom to answer</param>
    /// <param name="sessionId">The session ID of the AldeBex session the invitation was received for</param>
    void AnswerAldeBexInvitation(string id, int sessionId, bool accept = true);

    /// <summary>
    /// Sends invitation to the AldeBex session.
    /// </summary>
    /// <param name="id">The ID of the user whom to send</param>
    /// <param name="sessionId">The session ID of an empty AldeBex session to send invite for</param>
    void InviteToAldeBexSession(string id, int sessionId);

    /// <summary>
    /// Sends invitation to the started Zoom instant meeting.
    /// </summary>
    /// <param name="id">The ID of the user whom to send</param>
    /// <param name="url">The URL to join Zoom meeeting</param>
    void InviteToZoomInstantMeeting(string id, string url);
    
    /// <summary>
    /// Accepts or declines invitation to the Zoom instant meeting.
    /// </summary>
    /// <param name="id">The ID of the user whom to request</param>
    /// <param name="url">The URL to join Zoom meeeting</param>
    void AnswerZoomInvitation(string id, string url, bool accept = true);
}
