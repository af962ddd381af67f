using Velrovo.IXNERO.ChatBase.Protocol;

namespace Velrovo.IXNERO.ChatBase;

/// <summary>
/// This extends IDisposable, so the owner of an instance must dispose it. Connect and Disconnect
/// cover the connection lifetime in between.
/// </summary>
public interface IChatManageService : IDisposable {
    /// <summary>
    /// Gets the current Id that as been used for the login
    /// </summary>
    string CurrentId { get; }

    /// <summary>
    /// Gets a value indicating whether the protocol is connected
    /// </summary>
    bool IsConnected { get; }

    /// <summary>
    /// Establishes a connection for the client
    /// </summary>
    /// <param name="connectParameters">The parameters required to connect the client</param>
    void Connect(IConnectParameters connectParameters);

    /// <summary>
    /// Disconnects from the chat service
    /// </summary>
    void Disconnect();
}
