/*
 * Message type derived from SennheiserAckMessage, holding settable SFID, HSSTATUS and HeadsetPath
 * values.
 */
namespace Velrovo.TelroNex.Headset.Sennheiser.Messages
{
    public class AckActiveDeviceChanged : SennheiserAckMessage
    {
        public int SFID { get; set; }
        public int HSSTATUS { get; set; }
        public string HeadsetPath { get; set; }
    }
}
