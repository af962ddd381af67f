using Velrovo.IXNERO.ChatBase.Abstractions.Models;

namespace Velrovo.IXNERO.ChatBase.Protocol;

/// <summary>
/// Represents custom protocol.
/// </summary>
/// <remarks>
/// Implementes <see cref="IDisposable"/>.
/// </remarks>
public interface IProtocol : IDisposable
{
    /// <summary>
    /// Calls specific methods related to the presence sphere.
    /// </summary>
    IPresenceManager PresenceManager { get; }
    /// <summary>
    /// Calls methods related to message processing
    /// </summary>
    IMessageManager MessageManager { get; }
    /// <summary>
    /// Calls methods related to external interactions integrations.
    /// </summary>
    IExternalAppCallManager ExternalAppCallManager { get; }
    /// <summary>
    /// Last established connection's uid. If connection has been closed, the property returns null.
    /// </summary>
    string? ConnectionId { get; }

    /// <summary>
    /// Current protocol's chat repository.
    /// </summary>
    Data.IChatRepository ChatRepository { get; }

    /// <summary>
    /// Gets connection state.
    /// </summary>
    bool IsConnected { get; }

    /// <summary>
    /// Connects to the chat server.
    /// </summary>
    /// <param name="connectParameters">The connections settings.</param>
    /// <returns>The established connection information.</returns>
    DefaultEstablishedConnectionResult? Connect(IConnectParameters connectParameters);

    /// <summary>
    /// Disconnects from the chat server.
    /// </summary>
    void Disconnect();

    /// <summary>
    /// Gets user's roster.
    /// </summary>
    /// <returns>User's roster.</returns>
    IRoster GetRoster();

    /// <summary>
    /// Gets initialized resource from the current connection.
    /// </summary>
    /// <returns>Initialized resource or null.</returns>
    string? GetResource();

    /// <summary>
    /// Sets current chat state.
    /// </summary>
    /// <param name="to">The JIDs to whom the chat state has to be amended</param>
    /// <param name="state">The chat state to set.</param>
    void SetChatState(IEnumerable<string> to, ChatState state);
}
