/*
 * Holds one fixed GUID-formatted string constant shared inside this assembly.
 */
namespace Velrovo.IXNERO.ChatBase.Protocol.Xmpp
{
    internal static class Constants
    {
        public const string CONTROL_MESSAGE = "{D46C32F4-4851-4620-9CE6-4683198BAECF}";
    }
}
