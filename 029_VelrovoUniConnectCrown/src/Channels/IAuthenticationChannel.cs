/*
 * Channel for authentication requests that can wait on results synchronously and can be disposed.
 */
namespace Velrovo.UniConnect.Crown.Channels;

public interface IAuthenticationChannel : ISynchronousChannel, IApiChannel, IDisposable
{
    new void Start();
}
