/*
 * Collects the program's fixed values in nested static classes under Const: setting key strings,
 * default setting values, default hotkeys, sound and data file paths, timing values (mostly in
 * milliseconds), a phone number pattern, HTML mail templates, theme resource paths and numeric
 * action codes. No logic runs here except static field initializers. FilesAndFolders builds its
 * folder paths from the user's roaming application data folder and from Brandings values when that
 * nested class is first initialized. Every member is static readonly, so callers read the value at
 * run time, except the three Dnd members, which are compile-time constants.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace Velrovo.IXNERO.Resources
{
    public static class Const
    {

        /// <summary>
        /// The string value of each field is the key text; the field name is only a C# identifier.
        /// Renaming a field changes no key, but editing a string makes every lookup through that
        /// field use a different key.
        /// </summary>
        public static class SettingNames
        {
            public static readonly String USE_NOVAD = "UseNoVad";
            public static readonly String OPEN_WHEN_NEW_CHAT = "OpenWhenNewChat";
            public static readonly String OPEN_EVERY_CHAT = "OpenEveryChat";
            public static readonly String SELECTED_RINGTONE = "SelectedRingtone";
            public static readonly String CUSTOM_RINGTONE = "CustomRingrone";
            public static readonly String DEFAULT_RINGTONE = "DefaultRingtone";
            public static readonly String USE_HOTKEYS = "UseHotkeys";
            public static readonly String USE_ANSWERAUDIO = "UseAnswerAudio";
            public static readonly String USE_ANSWERVIDEO = "UseAnswerVideo";
            public static readonly String USE_HANGUP = "UseHangup";
            public static readonly String USE_DIALCLIPBOARD = "UseDialClipboard";
            public static readonly String BRINGTOFRONTONHOTKEY = "BringToFrontonHotkey";
            public static readonly String USE_HOLD = "UseHold";
            public static readonly String ACTIVATE_RINGTONE = "ActivateRingtone";
            public static readonly String ACTIVATE_CUSTOM_RINGTONE = "ActivateCustomRingtone";
            /// <summary>
            /// These four are composite format strings whose {0} slot takes a caller-supplied
            /// prefix. For the prefix "Main" they give the keys "Main.X", "Main.Y", "Main.W" and
            /// "Main.H", so each prefix gets its own set of position and size keys.
            /// </summary>
            public static readonly String SAVED_WINDOWPOSITION_X = "{0}.X";
            public static readonly String SAVED_WINDOWPOSITION_Y = "{0}.Y";
            public static readonly String SAVED_WINDOWWIDTH = "{0}.W";
            public static readonly String SAVED_WINDOWHEIGHT = "{0}.H";
            /// <summary>
            /// Holds the same key text as USE_NOVAD, so reading or writing through either field
            /// addresses one and the same setting.
            /// </summary>
            public static readonly String IS_NOISESUPPRESSION_DISABLED = "UseNoVad";
            public static readonly String IS_MICROPHONEBOOST_ENABLED = "IsMicrophoneBoostEnabled";
            public static readonly String IS_SPEAKERBOOST_ENABLED = "IsSpeakerBoostEnabled";
            public static readonly String MICROPHONE_BOOSTLEVEL = "MicrophoneBoostLevel";
            public static readonly String SPEAKER_BOOSTLEVEL = "SpeakerBoostLevel";
            public static readonly String DEFAULT_RING_DEVICE_NAME = "DefaultRingDeviceName";
            public static readonly String DEFAULT_MICROPHONE_DEVICE_NAME = "DefaultMicrophoneDeviceName";
            public static readonly String DEFAULT_SPEAKER_DEVICE_NAME = "DefaultSpeakerDeviceName";
            public static readonly String DEFAULT_EXTRA_SPEAKER_DEVICE_NAME = "DefaultExtraSpeakerDeviceName";
            public static readonly String DEFAULT_CULTURE_INFO = "DefaultCultureInfo";

            public static readonly String OUTLOOK_ONLY_LOCAL = "OutlookOnlyLocal";

            public static readonly String CALLHISTORY_RESOLVED_TO_ID = "CallHistoryResolvedToId";

            /// <summary>
            /// By name, these keys match the *_DEFAULT strings in HotKeys one to one, except
            /// HOTKEY_MEDIA_PLAY_PAUSE, which has no default there.
            /// </summary>
            public static readonly string HOTKEY_ANSWER_HANGUP_AUDIO = "HotkeyAnswerHangupAudio";
            public static readonly string HOTKEY_ANSWER_HANGUP_VIDEO = "HotkeyAnswerVideo";
            public static readonly string HOTKEY_HANGUP_CALL = "HotkeyHangupCall";
            public static readonly string HOTKEY_DIAL_FROM_CLIPBOARD = "HotkeyDial";
            public static readonly string HOTKEY_HOLD = "HotkeyHold";
            public static readonly string HOTKEY_MEDIA_PLAY_PAUSE = "MediaPlayPause";
            public static readonly string HOTKEY_RESET_WINDOW_POSITIONS = "HotkeyResetWindowPositions";
            public static readonly string SEARCH_SELECTED_ENGINE = "SelectedSearchEngine";
            public static readonly string TEST_AUDIO_FILE_NAME = "testAudioFileName";
            public static readonly string RECORD_DIRECTORY_NAME = "recordDirectoryName";

            public static readonly String SEND_AWAY_ON_SCREENSAVER = "SendAwayOnScreensaver";
            public static readonly String SET_DND_ON_SCREENSAVER = "SetDndOnScreensaver";
            public static readonly String DND_MESSAGE_ON_SCREENSAVER = "DndMessageOnScreensaver";
            public static readonly String SKYPE4BUSINESS_INTEGRATION = "Skype4BusinessIntegration";
            public static readonly String INTERACT_WITH_TASKBAR = "InteractWithTaskbar";
            public static readonly String MUTE_ON_SCREENSAVER = "MuteOnScreenSaver";

            public static readonly String LAST_SHUTDOWN_OK = "LastShutdownOk";
            public static readonly String LAST_STARTUP_TIME = "LastStartupTime";
            public static readonly String RESTART_WITHOUT_CITRIX = "RestartWithoutCitrix";
            public static readonly String CALLTO_REGISTRATION = "CallToRegistration";
            public static readonly String RESTARTAPP = "RestartApp";

            public static readonly String LOCKCODEC = "LockCodec";
            public static readonly String ISSELFUPDATING = "IsSelfupdating";

            public static readonly String EC_TAIL_LENGTH = "EcTailLength";
            public static readonly String EC_OPTIONS = "EcOptions";
            public static readonly string SOFTDND = "SoftDnd";
            public static readonly string FAVORITES_EXPANDED = "FavoritesExpanded";
            public static readonly string SIP_DETAIL_LOGGING = "SipDetailLogging";

            public static readonly string SIP_CITRIX_TIMEOUT = "SipCitrixTimeout";
            public static readonly string ENABLE_CALENDARSERVICE = "EnableCalendarService";
            public static readonly string IS_OPERATOR_MODE = "IsOperatorMode";

            public static readonly string IS_VISIBLE_MODE = "IsVisibleMode";
            public static readonly string ENABLE_CALLHISTORY = "EnableCallHistory";
            public static readonly string CALLHISTORY_GROUPFILTER = "CallHistoryGroupFilter";
            public static readonly string ENABLE_LOGGING = "EnableLogging";

            public static readonly string MONITOR_GROUPS = "MonitorGroups";
            public static readonly string MONITOR_FAVOURITES = "MonitorFavourites";
            public static readonly string MONITOR_INTERNAL = "MonitorInternal";
            public static readonly string MONITOR_EXTERNAL = "MonitorExternal";
            public static readonly string MAX_MONITOR_POPUPS = "MaxMonitorPopups";
            public static readonly string MONITOR_POPUP_ON_CALL = "MonitorPopupOnCall";

            public static readonly string ALLOW_REDIRECT = "AllowRedirect";
            public static readonly string FORWARDING_OFF_CODE = "forwardingOffCode";

            public static readonly string SIGNAL_CALL_END = "SignalCallEnd";

            public static readonly string ENABLE_CHAT = "EnableChat";
            public static readonly string BACKEND_TOKEN = "BackendToken";
            public static readonly string BACKEND_URL = "BackendUrl";
            public static readonly string BACKEND_ID = "BackendId";
            public static readonly string MSTEAMSID = "MsTeamsId";

            public static readonly String CHECK_CITRIX = "CheckCitrix";
            public static readonly String ERROR_MAIL_TO = "ErrorMailTo";
            public static readonly String USE_SW_RENDERING = "UseSWRendering";
            public static readonly String SHOWREWORKINGTIME = "ShowReworkingTime";
            public static readonly String COMMAND_ON_INCOMING = "CommandOnIncoming";
            public static readonly String COMMAND_ON_OUTGOING = "CommandOnOutgoing";
            public static readonly String CHECK_WINDOW_POSITIONS = "CheckWindowPositions";

            public static readonly String MOBIMED_URL = "MobimedUrl";
            public static readonly String MOBIMED_TOKEN = "MobimedToken";


            /// <summary>
            /// Nesting only scopes the C# names; the key text of each field must stand apart by
            /// itself, because nothing in the nesting is added to the string.
            /// </summary>
            public static class CrownAPI
            {
                public static readonly string PRIVATE_KEY = "PrivateKey";
                public static readonly string PUBLIC_KEY = "PublicKey";
                public static readonly string API_LOGINNAME = "ApiLoginName";
                public static readonly string KEY_FORMAT = "KeyFormat";
                public static readonly string SEQUENCE_NUMBER = "SequenceNumber";
                public static readonly string SERVER_KEY = "ServerKey";
                public static readonly string CROWN_API_LOG_ENABLED = "CrownApiLogEnabled";
                public static readonly string CROWNAPI_CONFIG = "CrownAPIConfig";
                public static readonly string CROWNAPI_CONFIG64 = "CrownAPIConfig64";
                public static readonly string ENABLE_API_LOGGING = "EnableAPILogging";
            }

            public static class Cti
            {
                public static readonly string CTI_ALLOWED = "CTIAllowed";
                public static readonly string CTI_MODE = "CTIMode";
                public static readonly string CTI_DEVICEID = "CTIDeviceId";
            }

            public static class SearchEngine
            {
                public static readonly string SEARCH_USE_OUTLOOK = "SearchUseOutlook";
                public static readonly string SEARCH_USE_AD = "SearchUseAD";
                public static readonly string SEARCH_AD_ROOTPATH = "SearchAdRootPath";
                public static readonly string SEARCH_USE_LDAP = "SearchUseLDAP";
                public static readonly string SEARCH_ON_THE_FLY = "SearchOnTheFly";
                public static readonly string SEARCH_USE_BACKEND = "SearchUseBackend";

                public static class Zoho
                {
                    public static readonly string ZOHO_UNIQUE = "ZohoUnique";
                    public static readonly string ZOHO_AMBIGOUS = "ZohoAmbigous";
                    public static readonly string ZOHO_UNKNOWN = "ZohoUnknown";
                }

                public static class LDAP
                {
                    public static readonly string LDAP_EXTRAINFO_PATTERN = "LdapExtraInfoPattern";
                }
            }

            /// <summary>
            /// Field names such as CLIENTID, TENANTID and REFRESHTOKEN repeat across Crm, Zoom,
            /// Cockpit and Salesforce, but each key text carries its own prefix. For example,
            /// Crm.CLIENTID is "CrmClientId" while Zoom.CLIENTID is "ZoomClientId", so callers must
            /// qualify the class to reach the intended key.
            /// </summary>
            public static class Crm
            {
                public static readonly string TENANTID       = "CrmTenantId";
                public static readonly string CLIENTID       = "CrmClientId";
                public static readonly string ENVIRONMENT    = "CrmEnvironment";
                public static readonly string COMPANY        = "CrmCompany";
                public static readonly string REFRESHTOKEN   = "CrmRefreshToken";
                public static readonly string DYNAMICSURL    = "CrmDynamicsUrl";
            }

            public static class Zoom
            {
                public static readonly string CLIENTID       = "ZoomClientId";
                public static readonly string CLIENTSECRET   = "ZoomClientSecret";
                public static readonly string REFRESHTOKEN   = "ZoomRefreshToken";
                public static readonly string USEZOOM        = "UseZoom";
            }

            /// <summary>
            /// The keys in this class use the text prefix "NV", not the class name, so searches for
            /// the stored key text must look for "NV…" strings.
            /// </summary>
            public static class Cockpit
            {
                public static readonly string URL            = "NVRequestUrl";
                public static readonly string CLIENTID       = "NVClientId";
                public static readonly string TENANTID       = "NVTenantId";
                public static readonly string REFRESHTOKEN   = "NVRefreshToken";
                public static readonly string SCOPE          = "NVScope";
            }

            public static class Salesforce
            {
                public static readonly string CLIENTID = "SalesforceClientId";
                public static readonly string CLIENTSECRET = "SalesforceClientSecret";
                public static readonly string REFRESHTOKEN = "SalesforceRefreshToken";
            }
        }

        /// <summary>
        /// Each field is named after a SettingNames key plus _DEFAULT, and its type (bool, float or
        /// int) is the one a caller must use when it falls back to it. The float fields need the f
        /// suffix, because a bare 2.5 is a double literal and would not compile into a float field.
        /// </summary>
        public static class DefaultSettingValues
        {
            public static readonly bool IS_MICROPHONEBOOST_ENABLED_DEFAULT = true;
            public static readonly bool IS_SPEAKERBOOST_ENABLED_DEFAULT = true;
            public static readonly float MICROPHONE_BOOSTLEVEL_DEFAULT = 2.5f;
            public static readonly float SPEAKER_BOOSTLEVEL_DEFAULT = 1.0f;              // 1.0
            public static readonly int EC_TAIL_LENGTH_DEFAULT = 200;
            public static readonly int EC_OPTIONS_DEFAULT             = 4;
        }

        /// <summary>
        /// Defaults are plain key descriptions: a single function key such as "F8", or a modifier
        /// joined to a key with a hyphen, as in "Ctrl-Home". Any parser of these strings must
        /// accept both forms.
        /// </summary>
        public static class HotKeys
        {
            public static readonly string HOTKEY_ANSWER_HANGUP_AUDIO_DEFAULT = "F8";
            public static readonly string HOTKEY_ANSWER_HANGUP_VIDEO_DEFAULT = "F7";
            public static readonly string HOTKEY_HANGUP_CALL_DEFAULT = "F9";
            public static readonly string HOTKEY_DIAL_FROM_CLIPBOARD_DEFAULT = "F11";
            public static readonly string HOTKEY_HOLD_DEFAULT = "F6";
            public static readonly string HOTKEY_RESET_WINDOW_POSITIONS_DEFAULT = "Ctrl-Home";

        }


        /// <summary>
        /// These are static readonly rather than const, so callers read them at run time. Changing
        /// one takes effect in dependent assemblies without recompiling them, and code that
        /// branches on them keeps both branches.
        /// </summary>
        public static class CompileFlags
        {
            public static readonly Boolean CODEC_G729_INCLUDED = false;
            public static readonly bool OUTLOOK_DETAILLED_LOGGING = false;
            public static readonly bool SIP_MESSAGE_TRACE_ENABLED = false;
            public static readonly Boolean SIP_LOG_ENABLED = true;
        }

        public static class Sounds
        {
            /// <summary>
            /// The paths are relative, so they resolve against the process's current working
            /// directory when they are opened, not necessarily against the executable's folder.
            /// </summary>
            public static readonly String DEFAULTRINGTONE = @".\Resources\Ringtone.wav";
            public static readonly String FREELINETONE = @".\Resources\free.wav";
            public static readonly String BUSYHERETONE = @".\Resources\busy.wav";
            public static readonly String KNOCKINGTONE = @".\Resources\Knocking.wav";
            public static readonly String TERMINATEDTONE = @".\Resources\doublebeep.wav";
            /// <summary>
            /// The {0} slot takes the key symbol; for example, the value "5" yields
            /// ".\Resources\dtmf-5.wav". One file per symbol must exist under that name.
            /// </summary>
            public static readonly String DTMFSOUND = @".\Resources\dtmf-{0}.wav";
        }


        public static class FilesAndFolders
        {
            /// <summary>
            /// Static initializers in this class run in textual order, so the two fields taken from
            /// Brandings must be set before the path fields below combine them.
            /// </summary>
            public static readonly string ROAMING_COMPANY_FOLDER_NAME = Brandings.CompanyName;
            public static readonly string ROAMING_APP_SUBFOLDER_NAME = Brandings.RoamingFolderName;
            public static readonly string ROAMING_APP_IMAGECACHE_SUBFOLDER_NAME = "ImageCache";
            public static readonly string ROAMING_APP_FILETRANSFER_SUBFOLDER_NAME = "ChatFiles";
            public static readonly string ROAMING_APP_VOICEMAILS_SUBFOLDER_NAME = "VoiceMails";

            /// <summary>
            /// Joins the per-user roaming ApplicationData folder with the company folder name and
            /// the app subfolder name. Moving this field above the name fields it uses would hand
            /// Path.Combine a null, which throws and makes the type initializer fail on first use
            /// of FilesAndFolders.
            /// </summary>
            public static readonly string ROAMING_APP_ROOT_FOLDER_NAME =
                Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), ROAMING_COMPANY_FOLDER_NAME, ROAMING_APP_SUBFOLDER_NAME);
            /// <summary>
            /// Each of these three paths depends on ROAMING_APP_ROOT_FOLDER_NAME already being set
            /// above, and so sits below it; each is the root folder plus one fixed subfolder name.
            /// </summary>
            public static readonly string IMAGECACHE_PATH =
                Path.Combine(ROAMING_APP_ROOT_FOLDER_NAME, ROAMING_APP_IMAGECACHE_SUBFOLDER_NAME);
            public static readonly string FILETRANSFER_PATH =
                Path.Combine(ROAMING_APP_ROOT_FOLDER_NAME, ROAMING_APP_FILETRANSFER_SUBFOLDER_NAME);
            public static readonly string VOICEMAILS_PATH =
                Path.Combine(ROAMING_APP_ROOT_FOLDER_NAME, ROAMING_APP_VOICEMAILS_SUBFOLDER_NAME);

            public static readonly string THEME_PATH = @"themePath";

            public static readonly string LOGDB_OLD_FILENAME = "log.db";
            public static readonly string LOGDB_FILENAME = "log.logdb";
            public static readonly string APPDB_FILENAME = "app.db";
            /// <summary>
            /// The {0} slot takes the per-chat database name; for example, "alice" would give
            /// "alice.db". The result is a file name only, to be combined with a folder by the
            /// caller.
            /// </summary>
            public static readonly string CHATDB_FILENAME = @"{0}.db";
            public static readonly string IGELLOG_FILENAME = @"mfme.zip";
            /// <summary>
            /// Concatenated when the class is initialized; if the product name is "X", the result
            /// is "X.msalcache.bin3".
            /// </summary>
            public static readonly string TOKENCACHE_FILENAME = Brandings.ProductName + ".msalcache.bin3";

        }

        /// <summary>
        /// Values are in milliseconds unless the name says days, repeats or fails; readonly ints,
        /// so an edit here takes effect for all callers at run time.
        /// </summary>
        public static class Timings
        {
            public static readonly int CALL_DURATION_TIMER_INTERVAL_MILLIS = 1000;       // delay to update call duration timer
            /// <summary>
            /// Held as a negative day count, so adding it to a date moves 29 days back rather than
            /// forward.
            /// </summary>
            public static readonly int CALL_HISTORY_MAXIMUM_DAYS = -29;                  // maximum age of displayed entries
            public static readonly int CALL_HISTORY_DELAYED_REFRESH_MILLIS = 3000;       // delay between querying the backend
            public static readonly int CALL_HISTORY_DELAYED_REFRESH_REPEATS = 3;         // maximum number of retries for query
            /// <summary>
            /// 10000 ms is a 10-second minimum between two such requests.
            /// </summary>
            public static readonly int CSV_REQUEST_SPAM_PROTECTION_MINIMUM_WAIT_MILLIS = 10000; // minimum time between csv request
            /// <summary>
            /// 1800000 ms is 30 minutes.
            /// </summary>
            public static readonly int AUTO_REFRESH_DELAY_TIMER = 1800000;               // delay until restart if no backend reply has happened
            /// <summary>
            /// 300000 ms is 5 minutes, twice as often as PROVISONING_RETRY_TIMER on the next line,
            /// which is 600000 ms or 10 minutes.
            /// </summary>
            public static readonly int PROVISIONING_REFRESH_RETRY_TIMER = 300000;        // retry timer for provisioning
            public static readonly int PROVISONING_RETRY_TIMER = 600000;
            public static readonly int SEARCH_DELAY_MILLIS = 400;                        // delay between search as you type
            public static readonly int REQUESTERROR_SLEEP_MILLIS = 10000;                // delay untill retry in case of error
            /// <summary>
            /// 600000 ms is 10 minutes, and CONFIGREQUEST_SLEEP_MILLIS below is 300000 ms or 5
            /// minutes.
            /// </summary>
            public static readonly int SLOWREQUEST_SLEEP_MILLIS = 600000;                // delay untill retry in case of error while login
            public static readonly int CONFIGREQUEST_SLEEP_MILLIS = 300000;              // delay untill retry in case of error while getting backendInfo
            public static readonly int DNDREQUEST_SLEEP_MILLIS = 1000;                     // delay untill retry in case of error while querying DND status
            public static readonly int CALLHISTORYREQUEST_SLEEP_MILLIS = 10000;          // delay untill retry in case of error while querying callhistory
            public static readonly int CALLMANAGER_CONNECT_SLEEP_MILLIS = 1000;          // delay in retry loop for connecting the call manager
            public static readonly int CHAT_RECONNECT_MAX_FAILS = 3;                     // maximum number of retries in case of network error until forcing config reload
            public static readonly int CHAT_RECONNECT_RETRY_WAIT_MILLIS = 10000;         // delay in retrying chat service startup in case of error while starting chat service
            public static readonly int NETWORK_RECONNECT_GRACE_PERIOD_MILLIS = 1000;     // wait just in case NetworkChange event is sent before Network is available
            public static readonly int CROWN_RECONNECT_DELAY_MILLIS = 10000;             // delay until retry in case of provisioning error for crown
            public static readonly int LOAD_AUDIO_DEVICES_DELAY = 1500;                  // short delay so MF tells us the correct state of all devices
            public static readonly int LOAD_ROSTER_DELAY = 200;                          // collect roster
            /// <summary>
            /// Unlike its neighbours, this counts days, not milliseconds.
            /// </summary>
            public static readonly int MAM_MAX_DAYS = 90;                                // maximum age for query
            public static readonly int DNDHANDLING_MERGE_DELAY = 1500;                   // delivery delay for presence updates
            public static readonly int CROWN_CHANNELSTATE_CHANGE_DELAY  = 250;           // delay after crown gui changed line state in a user's favorite
            /// <summary>
            /// 3950 ms keeps the banner on screen for just under four seconds.
            /// </summary>
            public static readonly int MESSAGEBANNER_DISPLAY_DURATION_MS = 3950;         // duration of display for error/warn message banner
            public static readonly int ENVIRONMENT_CHANGED_EVENT_DELAY = 250;            // delay after environment change to give the app time to make the transition
        }

        public static class RegularExpressions
        {
            /// <summary>
            /// The first character must be '+', '#', '*', '(' or a digit. After it come one or more
            /// characters from whitespace, parentheses, '-', '/', '*', '#', the en dash '–', digits
            /// and '+'. So "+49 (30) 123-45" matches, while a single "5" fails because at least two
            /// characters are required, and any letter makes the whole string fail. In .NET, \d and
            /// \s also accept non-ASCII digits and spaces.
            /// </summary>
            public static readonly Regex PhoneNumberRegex = new Regex(@"^[\+#\*\(\d][\s\(\)\-/\*#–\d\+]+$");
        }

        public static class Strings
        {

            public static class Sip
            {
                public static readonly String ANONYMOUS_CALLER = "Anonymous";
            }

            public static class Web
            {
                /// <summary>
                /// The value begins with a dot, so it is a domain suffix and not a complete host
                /// name.
                /// </summary>
                public static readonly string DEFAULT_1UNICONNECT_DOMAIN_NAME = ".voiceplatform.example";

                /// <summary>
                /// Begins with '&amp;', so it can only extend a URL that already has a query
                /// string; appended to a URL without '?', it would not form query parameters.
                /// </summary>
                public static readonly string AVATAR_MAXIMUM_SIZE_URL_PARAMS = "&maxHeight=512&maxWidth=512";
            }

            public static class Themes
            {
                /// <summary>
                /// These are WPF pack resource paths into the Velrovo.IXNERO.Resources assembly.
                /// Renaming the assembly or a ColorDef file breaks the matching entry.
                /// </summary>
                public static readonly String THEME_VELROVO = "/Velrovo.IXNERO.Resources;component/ColorDef.xaml";
                public static readonly String THEME_DRAVALIX = "/Velrovo.IXNERO.Resources;component/ColorDef_DRAVALIX.xaml";
                public static readonly String THEME_SYBETEC = "/Velrovo.IXNERO.Resources;component/ColorDef_Sybetec.xaml";
                public static readonly String THEME_CYTANEX = "/Velrovo.IXNERO.Resources;component/ColorDef_Cytanex.xaml";
                public static readonly String THEME_QUAMENIX = "/Velrovo.IXNERO.Resources;component/ColorDef_Quamenix.xaml";
                public static readonly String THEME_PELLAVO = "/Velrovo.IXNERO.Resources;component/ColorDef_Pellavo.xaml";
                public static readonly String THEME_HFO = "/Velrovo.IXNERO.Resources;component/ColorDef_HFO.xaml";
                public static readonly String THEME_WINWIN = "/Velrovo.IXNERO.Resources;component/ColorDef_WinWin.xaml";
                public static readonly String THEME_OSTERDAG = "/Velrovo.IXNERO.Resources;component/ColorDef_Osterdag.xaml";
            }

            public static class AppParams
            {
                /// <summary>
                /// URL_PREFIX is a URI scheme with its "://" separator, and URL_TOKEN and
                /// URL_DEVICETYPE end in '=' so a value can be appended directly after each one.
                /// CALLTO_PREFIX and TEL_PREFIX end in ':' for the same reason.
                /// </summary>
                public static readonly String URL_PREFIX = "uniconnects://";
                public static readonly String URL_TOKEN = "Token=";
                public static readonly String URL_DEVICETYPE = "DeviceType=";
                public static readonly String URL_DEVICETYPE_IXNERO = "Velrovo MF-WIN";
                public static readonly string CALLTO_PREFIX = "callto:";
                public static readonly string TEL_PREFIX = "tel:";
            }

            public static class HTML
            {
                /// <summary>
                /// The template takes the numbered slots {0}, {1} and {2}. {0} follows a literal
                /// '#' inside the .header rule, so it expects a hex colour without the '#'; {1} and
                /// {2} are placed in the body after the style block, where the CALL_MAIL_PERSON
                /// tables can go.
                /// </summary>
                public static readonly String CALL_MAIL_BODY = @"<html>
<body>
<style>
table {
  font-family: Verdana;
  border:none;border-collapse: collapse;
}
table, th, td {
}
.tdleft {
	width:80pt;
	border-left:solid #B1B1B1 1.0pt;
	font-size:11pt;font-weight: bold;
	padding-left:10pt;
	color: #404040;
}
.tdright {
	font-size:12pt;
	border-right:solid #B1B1B1 1.0pt;
	color: #404040;
}
.tdbottom {
	border-bottom:solid #B1B1B1 1.0pt;
	color: #404040;
}
.tdleftright {
	border-left:solid #B1B1B1 1.0pt;
	border-right:solid #B1B1B1 1.0pt;
	color: #404040;
}
.tdleftrightbottom {
	border-left:solid #B1B1B1 1.0pt;
	border-right:solid #B1B1B1 1.0pt;
	border-bottom:solid #B1B1B1 1.0pt;
	color: #404040;
}.treven
{
	height: 22pt;
}
.trodd
{
	height: 22pt;
}
.header
{
	height:25pt;width:300pt;
	border:solid #B1B1B1 1.0pt; 
	background:#{0};
	padding-left:10pt;
}
</style>
{1}
{2}
</body>
</html>";

                /// <summary>
                /// {1} is the white header text. {2}/{3}, {4}/{5}, {6}/{7} and {8}/{9} are label
                /// and value pairs in alternating odd and even rows. {7} appears twice, once as a
                /// tel: link target and once as the link text. {10} is inserted raw right after an
                /// opening odd row, so its text must supply that row's cells and closing tag.
                /// </summary>
                public static readonly String CALL_MAIL_PERSON = @"<table>
<tr><td colspan='2' class='header'><strong><span style='height:10pt;color:white'>{1}</span></strong></td></tr>
<tr style='height:12pt;'><td colspan='2' class='tdleftright'></td></tr>
<tr class='trodd'>
<td class='tdleft'>{2}</td>
<td class='tdright'>{3}</td></tr>
<tr class='treven'>
<td class='tdleft'>{4}</td>
<td class='tdright'>{5}</td></tr>
<tr class='trodd'>
<td class='tdleft'>{6}</td>
<td class='tdright'><a href=""tel:{7}"">{7}</a></td></tr>
<tr class='treven'>
<td class='tdleft'>{8}</td>
<td class='tdright'>{9}</td></tr>
<tr class='trodd'>
{10}
<tr style='height:1pt;'>
<td colspan='2' class='tdleftrightbottom'></td></tr>
</table>
<br/>
<br/>
";
            }

            public static class Crm
            {
                public static readonly string CRM_TAG = "<crm>";
            }

            public static class NV
            {
                public static readonly string NV_TAG = "<NV>";
            }

            public static class Zoho
            {
                public static readonly string ZOHO_TAG = "<Zoho>";
            }

            public static class Mobimed
            {
                public static readonly string MOBIMED_TAG = "<Mobimed>";
                public static readonly string MOBIMED_ID = "<MobimedId>";
            }

            public static class Dnd
            {
                /// <summary>
                /// These three are const rather than readonly, so they can be used as case labels
                /// in switch statements, and their text is copied into callers at compile time;
                /// changing one requires recompiling every assembly that uses it.
                /// </summary>
                public const string SOFTDND = "SoftDnd";
                public const string PERSONDND = "PersonDnd";
                public const string NODND = "NoDnd";
            }
        }

        /// <summary>
        /// Codes are grouped by thousands: 1001 to 1006 for the business layer and 2001 for chat.
        /// New codes should stay inside their group's range and must not repeat an existing number,
        /// or two actions would share one identifier.
        /// </summary>
        public static class ActionCodes
        {
            // from 1000 ... we are BusiLogic
            public static class BusinessLayer
            {
                public static readonly int ACTION_DELAYED_BACKGROUND_DATA_REFRESH = 1001;
                public static readonly int ACTION_DELAYED_CALLHISTORY_REFRESH = 1002;
                public static readonly int ACTION_PERFORM_SEARCH = 1003;
                public static readonly int ACTION_NETWORK_RECONNECT = 1004;
                public static readonly int ACTION_CHATHISTORY_UPDATE = 1005;
                public static readonly int ACTION_LOAD_AUDIO_DEVICES = 1006;
            }
            /// <summary>
            /// Chat codes start a separate range at 2001, so they cannot collide with the
            /// business-layer codes as long as that range stays below 2000.
            /// </summary>
            public static class Chat
            {
                public static readonly int ACTION_GET_ROSTER = 2001;
            }
        }
    }
}
