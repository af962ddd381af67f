/*
 * Message type derived from SennheiserAckMessage, carrying SFID and CallID values.
 */
namespace Velrovo.TelroNex.Headset.Sennheiser.Messages
{
    public class AckCallHeld : SennheiserAckMessage
    {
        public int SFID { get; set; }
        public int CallID { get; set; }
    }
}
