/*
 * Reply whose SFID the headset service stores as its softphone id.
 */
namespace Velrovo.TelroNex.Headset.Sennheiser.Messages
{
    public class AckEstablishConnection : SennheiserAckMessage
    {
        public int SFID { get; set; }
    }
}
