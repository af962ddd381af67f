using System.Reflection;

namespace Velrovo.UniConnect.Logging
{
    /// <summary>
    /// The user agent the client names itself by, with the running program's version.
    /// </summary>
    public static class UserAgent
    {
        public static readonly string USER_AGENT_STRING = $"UniConnect/{(Assembly.GetEntryAssembly() ?? typeof(UserAgent).Assembly).GetName().Version}";
    }
}
