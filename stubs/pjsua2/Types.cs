// Replacement for the pjsua2 C# binding (enums, configs and callback parameters), written from the calls
// part 035 makes. Plain managed classes; no native library behind them.
using System.Collections.Generic;

namespace pjsua2
{
    public enum pjsip_status_code
    {
        PJSIP_SC_NULL = 0,
        PJSIP_SC_TRYING = 100, PJSIP_SC_RINGING = 180, PJSIP_SC_CALL_BEING_FORWARDED = 181, PJSIP_SC_QUEUED = 182, PJSIP_SC_PROGRESS = 183,
        PJSIP_SC_OK = 200, PJSIP_SC_ACCEPTED = 202,
        PJSIP_SC_MOVED_TEMPORARILY = 302,
        PJSIP_SC_BAD_REQUEST = 400, PJSIP_SC_UNAUTHORIZED = 401, PJSIP_SC_FORBIDDEN = 403, PJSIP_SC_NOT_FOUND = 404,
        PJSIP_SC_METHOD_NOT_ALLOWED = 405, PJSIP_SC_NOT_ACCEPTABLE = 406, PJSIP_SC_PROXY_AUTHENTICATION_REQUIRED = 407,
        PJSIP_SC_REQUEST_TIMEOUT = 408, PJSIP_SC_GONE = 410, PJSIP_SC_TEMPORARILY_UNAVAILABLE = 480,
        PJSIP_SC_CALL_TSX_DOES_NOT_EXIST = 481, PJSIP_SC_BUSY_HERE = 486, PJSIP_SC_REQUEST_TERMINATED = 487,
        PJSIP_SC_NOT_ACCEPTABLE_HERE = 488, PJSIP_SC_INTERNAL_SERVER_ERROR = 500, PJSIP_SC_NOT_IMPLEMENTED = 501,
        PJSIP_SC_SERVICE_UNAVAILABLE = 503, PJSIP_SC_BUSY_EVERYWHERE = 600, PJSIP_SC_DECLINE = 603,
    }

    public enum pjsip_inv_state
    {
        PJSIP_INV_STATE_NULL, PJSIP_INV_STATE_CALLING, PJSIP_INV_STATE_INCOMING, PJSIP_INV_STATE_EARLY,
        PJSIP_INV_STATE_CONNECTING, PJSIP_INV_STATE_CONFIRMED, PJSIP_INV_STATE_DISCONNECTED
    }

    public enum pjsua_call_media_status
    {
        PJSUA_CALL_MEDIA_NONE, PJSUA_CALL_MEDIA_ACTIVE, PJSUA_CALL_MEDIA_LOCAL_HOLD, PJSUA_CALL_MEDIA_REMOTE_HOLD, PJSUA_CALL_MEDIA_ERROR
    }

    public enum pjmedia_type { PJMEDIA_TYPE_NONE, PJMEDIA_TYPE_AUDIO, PJMEDIA_TYPE_VIDEO, PJMEDIA_TYPE_APPLICATION, PJMEDIA_TYPE_UNKNOWN }

    public enum pjmedia_srtp_use { PJMEDIA_SRTP_DISABLED, PJMEDIA_SRTP_OPTIONAL, PJMEDIA_SRTP_MANDATORY }

    public enum pjsip_transport_type_e { PJSIP_TRANSPORT_UNSPECIFIED, PJSIP_TRANSPORT_UDP, PJSIP_TRANSPORT_TCP, PJSIP_TRANSPORT_TLS }

    public enum pjmedia_event_type { PJMEDIA_EVENT_NONE, PJMEDIA_EVENT_FMT_CHANGED = 1397114950 }

    public enum pjmedia_vid_dev_fullscreen_flag { PJMEDIA_VID_DEV_WINDOWED = 0, PJMEDIA_VID_DEV_FULLSCREEN = 1, PJMEDIA_VID_DEV_FULLSCREEN_DESKTOP = 2 }

    public enum pjsua_call_flag { PJSUA_CALL_UNHOLD = 1 }

    public class SipHeader
    {
        public string hName { get; set; } = "";
        public string hValue { get; set; } = "";
    }

    public class SipHeaderVector : List<SipHeader> { }
    public class StringVector : List<string> { }
    public class AuthCredInfoVector : List<AuthCredInfo> { }
    public class CallMediaInfoVector : List<CallMediaInfo> { }

    public class AuthCredInfo
    {
        public AuthCredInfo() { }
        public AuthCredInfo(string scheme, string realm, string user_name, int data_type, string data)
        {
            this.scheme = scheme; this.realm = realm; username = user_name; dataType = data_type; this.data = data;
        }
        public string scheme { get; set; } = "digest";
        public string realm { get; set; } = "";
        public string username { get; set; } = "";
        public int dataType { get; set; }
        public string data { get; set; } = "";
    }

    public class AccountSipConfig
    {
        public AuthCredInfoVector authCreds { get; set; } = new();
        public StringVector proxies { get; set; } = new();
    }

    public class AccountRegConfig
    {
        public string registrarUri { get; set; } = "";
        public bool registerOnAdd { get; set; } = true;
        public SipHeaderVector headers { get; set; } = new();
        public uint timeoutSec { get; set; } = 300;
        public uint retryIntervalSec { get; set; } = 300;
        public uint firstRetryIntervalSec { get; set; }
    }

    public class TransportConfig
    {
        public uint port { get; set; }
        public uint portRange { get; set; }
    }

    public class AccountMediaConfig
    {
        public TransportConfig transportConfig { get; set; } = new();
        public bool lockCodecEnabled { get; set; } = true;
        public pjmedia_srtp_use srtpUse { get; set; }
    }

    public class AccountVideoConfig
    {
        public bool autoShowIncoming { get; set; }
        public bool autoTransmitOutgoing { get; set; }
        public uint windowFlags { get; set; }
        public int defaultCaptureDevice { get; set; } = -1;
        public int defaultRenderDevice { get; set; } = -2;
    }

    public class AccountNatConfig
    {
        public int contactRewriteUse { get; set; } = 1;
    }

    public class AccountConfig
    {
        public string idUri { get; set; } = "";
        public AccountSipConfig sipConfig { get; set; } = new();
        public AccountRegConfig regConfig { get; set; } = new();
        public AccountMediaConfig mediaConfig { get; set; } = new();
        public AccountVideoConfig videoConfig { get; set; } = new();
        public AccountNatConfig natConfig { get; set; } = new();
    }

    public class UaConfig
    {
        public string userAgent { get; set; } = "";
    }

    public class LogConfig
    {
        public uint level { get; set; } = 5;
        public uint consoleLevel { get; set; } = 4;
        public bool msgLogging { get; set; } = true;
    }

    public class MediaConfig
    {
        public bool noVad { get; set; }
        public uint ecOptions { get; set; }
    }

    public class EpConfig
    {
        public UaConfig uaConfig { get; set; } = new();
        public LogConfig logConfig { get; set; } = new();
        public MediaConfig medConfig { get; set; } = new();
    }

    public class SipRxData
    {
        public string info { get; set; } = "";
        public string wholeMsg { get; set; } = "";
        public string srcAddress { get; set; } = "";
    }

    public class SipTxData
    {
        public string info { get; set; } = "";
        public string wholeMsg { get; set; } = "";
        public string dstAddress { get; set; } = "";
    }

    public class SipTransaction
    {
        public string method { get; set; } = "";
        public int statusCode { get; set; }
        public string statusText { get; set; } = "";
    }

    public class TsxStateEventSrc
    {
        public SipRxData rdata { get; set; } = new();
        public SipTxData tdata { get; set; } = new();
    }

    public class TsxStateEvent
    {
        public SipTransaction tsx { get; set; } = new();
        public TsxStateEventSrc src { get; set; } = new();
    }

    public class TxMsgEvent { public SipTxData tdata { get; set; } = new(); }
    public class RxMsgEvent { public SipRxData rdata { get; set; } = new(); }

    public class SipEventBody
    {
        public TsxStateEvent tsxState { get; set; } = new();
        public TxMsgEvent txMsg { get; set; } = new();
        public RxMsgEvent rxMsg { get; set; } = new();
    }

    public class SipEvent { public SipEventBody body { get; set; } = new(); }

    public class OnRegStateParam
    {
        public int status { get; set; }
        public pjsip_status_code code { get; set; }
        public string reason { get; set; } = "";
        public SipRxData rdata { get; set; } = new();
        public int expiration { get; set; }
    }

    public class OnIncomingCallParam
    {
        public int callId { get; set; }
        public SipRxData rdata { get; set; } = new();
    }

    public class OnCallStateParam { public SipEvent e { get; set; } = new(); }
    public class OnCallTsxStateParam { public SipEvent e { get; set; } = new(); }
    public class OnCallMediaStateParam { }
    public class OnStreamCreatedParam { public uint streamIdx { get; set; } }
    public class OnStreamDestroyedParam { public uint streamIdx { get; set; } }

    public class MediaFmtChangedEvent { public uint newWidth { get; set; } public uint newHeight { get; set; } }
    public class MediaEventData { public MediaFmtChangedEvent fmtChanged { get; set; } = new(); }
    public class MediaEvent { public pjmedia_event_type type { get; set; } public MediaEventData data { get; set; } = new(); }
    public class OnCallMediaEventParam { public uint medIdx { get; set; } public MediaEvent ev { get; set; } = new(); }

    public class CallSetting
    {
        public CallSetting(bool useDefaultValues = false) { }
        public uint flag { get; set; }
        public uint videoCount { get; set; } = 1;
    }

    public class SipTxOption
    {
        public string targetUri { get; set; } = "";
        public SipHeaderVector headers { get; set; } = new();
        public string contentType { get; set; } = "";
    }

    public class CallOpParam
    {
        public CallOpParam(bool useDefaultCallSetting = false) { opt = new CallSetting(useDefaultCallSetting); }
        public CallSetting opt { get; set; }
        public pjsip_status_code statusCode { get; set; }
        public string reason { get; set; } = "";
        public uint options { get; set; }
        public SipTxOption txOption { get; set; } = new();
    }

    public class CallMediaInfo
    {
        public uint index { get; set; }
        public pjmedia_type type { get; set; }
        public pjsua_call_media_status status { get; set; }
        public int videoIncomingWindowId { get; set; } = -1;
        public VideoWindow videoWindow => new VideoWindow(videoIncomingWindowId);
    }

    public class CallInfo
    {
        public int id { get; set; } = -1;
        public string localUri { get; set; } = "";
        public string remoteUri { get; set; } = "";
        public string remoteContact { get; set; } = "";
        public string callIdString { get; set; } = "";
        public pjsip_inv_state state { get; set; }
        public string stateText { get; set; } = "";
        public pjsip_status_code lastStatusCode { get; set; }
        public string lastReason { get; set; } = "";
        public CallMediaInfoVector media { get; set; } = new();
    }

    public class TimeVal { public int sec { get; set; } public int msec { get; set; } }

    public class MathStat { public int n { get; set; } public int max { get; set; } public int min { get; set; } public int last { get; set; } public int mean { get; set; } }

    public class RtcpStreamStat
    {
        public TimeVal update { get; set; } = new();
        public uint updateCount { get; set; }
        public uint pkt { get; set; }
        public uint bytes { get; set; }
        public uint discard { get; set; }
        public uint loss { get; set; }
        public MathStat jitterUsec { get; set; } = new();
    }

    public class RtcpStat
    {
        public TimeVal start { get; set; } = new();
        public RtcpStreamStat txStat { get; set; } = new();
        public RtcpStreamStat rxStat { get; set; } = new();
        public MathStat rttUsec { get; set; } = new();
    }

    public class StreamStat { public RtcpStat rtcp { get; set; } = new(); }

    public class StreamInfo
    {
        public string codecName { get; set; } = "";
        public uint codecClockRate { get; set; }
    }

    public class AudioDevInfo
    {
        public string name { get; set; } = "";
        public uint inputCount { get; set; }
        public uint outputCount { get; set; }
        public string driver { get; set; } = "";
    }

    public class VideoPreviewOpParam { }
}
