using System.Text.Json.Serialization;

namespace Velrovo.UniConnect.Teams
{
    /// <summary>
    /// A user's presence as Microsoft Graph reports it at /me/presence.
    /// </summary>
    public class Presence
    {
        [JsonPropertyName("availability")]
        public string Availability { get; set; }

        [JsonPropertyName("activity")]
        public string Activity { get; set; }

        [JsonPropertyName("statusMessage")]
        public StatusMessage StatusMessage { get; set; }

        /// <summary>
        /// True when availability, activity and status message text are all the same.
        /// </summary>
        public bool IsEqual(Presence other)
        {
            return other != null
                && Availability == other.Availability
                && Activity == other.Activity
                && StatusMessage?.Message?.Content == other.StatusMessage?.Message?.Content;
        }
    }

    /// <summary>
    /// The status message of a presence.
    /// </summary>
    public class StatusMessage
    {
        [JsonPropertyName("message")]
        public ItemBody Message { get; set; }
    }

    /// <summary>
    /// A text body with its content type ("text" or "html").
    /// </summary>
    public class ItemBody
    {
        [JsonPropertyName("content")]
        public string Content { get; set; }

        [JsonPropertyName("contentType")]
        public string ContentType { get; set; }
    }

    /// <summary>
    /// Body of POST /me/presence/setPresence.
    /// </summary>
    public class PresenceChangeRequest
    {
        [JsonPropertyName("sessionId")]
        public string SessionId { get; set; }

        [JsonPropertyName("availability")]
        public string Availability { get; set; }

        [JsonPropertyName("activity")]
        public string Activity { get; set; }

        /// <summary>
        /// Not part of setPresence; the status message has its own request.
        /// </summary>
        [JsonIgnore]
        public StatusMessage Status { get; set; }
    }

    /// <summary>
    /// Body of POST /me/presence/setStatusMessage.
    /// </summary>
    public class StatusChangeRequest
    {
        [JsonPropertyName("statusMessage")]
        public StatusMessage StatusMessage { get; set; }
    }
}
