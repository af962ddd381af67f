using Velrovo.UniConnect.Crown.Channels;
using Velrovo.UniConnect.Logging;

namespace Velrovo.UniConnect.Crown;

/// <summary>
/// Channels receive the core they belong to; the authentication channel takes no name, unlike the
/// immediate and long-polling channels.
/// </summary>
public interface IChannelFactory
{
    /// <summary>
    /// Creates an instance of <see cref="ISynchronousChannel"/> that processes requests immediately. This channel does not wait for the response of one request before starting the next one.
    /// </summary>
    ISynchronousChannel CreateImmediateChannel(IApiCore apiCore, string name);

    /// <summary>
    /// Creates an instance of <see cref="ILongPollingChannel"/> that is filled with long polling requests.
    /// </summary>
    ILongPollingChannel CreateLongPollingChannel(IApiCore apiCore, string name);

    /// <summary>
    /// Creates an instance of <see cref="IAuthenticationChannel"/> that processes authentication requests.
    /// </summary>
    IAuthenticationChannel CreateAuthenticationChannel(IApiCore apiCore);
}
