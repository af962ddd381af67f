/*
 * Groups the device type names as string constants, so parameters can refer to them without
 * repeating literals.
 */
namespace Velrovo.UniConnect.Crown.ApiParams;

public static class DeviceType
{
    public const string SIP_PHONE = "SipPhone";
    public const string ANSWERING_MACHINE = "AnsweringMachine";
    public const string CONF_ROOM = "ConferenceRoom";
    public const string SIP_CLIENT = "SipClient";
    public const string FAX = "Fax";
    public const string SCRIPT_DEVICE = "ScriptDevice";
    public const string BRIDGE_DEVICE = "BridgeDevice";
}
