using System;
using Velrovo.Platform.Toolbox;

namespace Velrovo.UniConnect.OAuthClient
{
    /// <summary>
    /// A connector that signs in through a browser window: the host opens AuthenticateUri in a
    /// window titled WindowTitle when LoginRequired is raised and hands the returned code to
    /// SetAccessCode; RefreshTokenChanged carries the new refresh token for the host to keep.
    /// </summary>
    public interface ISsoAuthenticated
    {
        string AuthenticateUri { get; }

        string WindowTitle { get; }

        event EventHandler LoginRequired;

        event ItemEventHandler<string> RefreshTokenChanged;

        void SetAccessCode(string code);
    }
}
