using Velrovo.IXNERO.ChatBase.Abstractions.Models;

namespace Velrovo.IXNERO.ChatBase.Abstractions.Events.Args
{
    public class ConnectionChangedEventArgs(bool isConnected)
    {
        public bool IsConnected { get; } = isConnected;
    }

    public class ChatStateChangedEventArgs
    {
        public string ExternalId { get; set; }

        public ChatState State { get; set; }
    }

    public class ExternalPresenceEventArgs(string id, ExternalPresenceStates state)
    {
        public string Id { get; } = id;

        public ExternalPresenceStates State { get; } = state;
    }

    /// <summary>
    /// Carries only the id when the listener has to query the presence itself.
    /// </summary>
    public class ContactPresenceEventArgs(string id, Available? available = null, bool onthePhone = false)
    {
        public string Id { get; } = id;

        public Available? Available { get; } = available;

        public bool OnThePhone { get; } = onthePhone;
    }

    public class MessageReceivedEventArgs
    {
    }

    public class StatusMessageEventArgs(string id, string message)
    {
        public string Id { get; } = id;

        public string Message { get; } = message;
    }
}
