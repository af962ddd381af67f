/*
 * Declares downloading and deleting a voice mail, each addressed by voice mail id plus device id;
 * download returns a string.
 */
namespace Velrovo.IXNERO.BusinessLayer.Crown
{
    public interface IVoiceMails
    {
        string DownloadVoiceMail(long voiceMailId, long deviceId);
        void DeleteVoiceMail(long voiceMailId, long deviceId);
    }
}
