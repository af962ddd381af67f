/*
 * Exposes the session id and connection flag by reading them live from the protocol on every
 * access, caching nothing.
 */
using System;
using Velrovo.IXNERO.ChatBase.Abstractions.Services;
using Velrovo.IXNERO.ChatBase.Protocol;

namespace Velrovo.IXNERO.ChatBase;

public class SessionService(IProtocol protocol) : ISessionService
{
    private readonly IProtocol _protocol = protocol ?? throw new ArgumentNullException(nameof(protocol));
    public string? SessionId => _protocol?.ConnectionId;
    public bool IsConnected => _protocol.IsConnected;
}
