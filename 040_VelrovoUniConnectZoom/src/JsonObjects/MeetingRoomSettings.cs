/*
 * Carries the options object nested under a meeting's settings member, bound to JSON through
 * JsonProperty names. Flags and numbers default to false and zero when absent, so after
 * deserializing a missing member cannot be told apart from an explicit false or zero.
 * Reference-typed members, meaning lists, nested option groups and participant arrays, default to
 * null instead.
 */
using Newtonsoft.Json;

namespace Velrovo.UniConnect.Zoom.JsonObjects
{
    public class MeetingRoomSettings
    {
        [JsonProperty("host_video")]
        public bool HostVideo { set; get; }

        [JsonProperty("participant_video")]
        public bool ParticipantVideo { set; get; }

        [JsonProperty("cn_meeting")]
        public bool CnMeeting { set; get; }

        [JsonProperty("in_meeting")]
        public bool InMeeting { set; get; }

        [JsonProperty("join_before_host")]
        public bool JoinBeforeHost { set; get; }

        /// <summary>
        /// Read independently of JoinBeforeHost; nothing in this class ties the two values
        /// together.
        /// </summary>
        [JsonProperty("jbh_time")]
        public int JbhTime { set; get; }

        [JsonProperty("mute_upon_entry")]
        public bool MuteUponEntry { set; get; }

        [JsonProperty("watermark")]
        public bool WaterMark { set; get; }

        [JsonProperty("use_pmi")]
        public bool UsePmi { set; get; }

        /// <summary>
        /// Numeric codes are kept as bare ints with no enum or range check, so any integer in the
        /// JSON is accepted as is.
        /// </summary>
        [JsonProperty("approval_type")]
        public int ApprovalType { set; get; }

        [JsonProperty("registration_type")]
        public int RegistrationType { set; get; }

        [JsonProperty("audio")]
        public string Audio { set; get; }

        [JsonProperty("auto_recording")]
        public string AutoRecording { set; get; }

        [JsonProperty("enforce_login")]
        public bool EnforceLogin { set; get; }

        /// <summary>
        /// A single string, not an array, so several domains stay packed in the text for callers to
        /// split.
        /// </summary>
        [JsonProperty("enforce_login_domains")]
        public string EnforceLoginDomains { set; get; }

        /// <summary>
        /// Also one string; several hosts, if present, remain unsplit in it.
        /// </summary>
        [JsonProperty("alternative_hosts")]
        public string AlternativeHosts { set; get; }

        [JsonProperty("close_registration")]
        public bool CloseRegistration { set; get; }

        [JsonProperty("show_share_button")]
        public bool ShowShareButton { set; get; }

        [JsonProperty("allow_multiple_devices")]
        public bool AllowMultipleDevices { set; get; }

        [JsonProperty("registrants_confirmation_email")]
        public bool RegistrantsConfirmationEmail { set; get; }

        [JsonProperty("waiting_room")]
        public bool WaitingRoom { set; get; }

        /// <summary>
        /// This and GlobalDialInNumbers are null, not empty, when the JSON leaves them out.
        /// </summary>
        [JsonProperty("global_dial_in_countries")]
        public string[] GlobalDialInCountries { set; get; }

        [JsonProperty("global_dial_in_numbers")]
        public DialInNumbers[] GlobalDialInNumbers { set; get; }

        [JsonProperty("request_permission_to_unmute_participants")]
        public bool RequestPermissionToUnmuteParticipants { set; get; }

        [JsonProperty("contact_name")]
        public string ContactName { set; get; }

        [JsonProperty("contact_email")]
        public string ContactEmail { set; get; }

        [JsonProperty("registrants_email_notification")]
        public bool RegistrantsEmailNotification { set; get; }

        [JsonProperty("meeting_authentication")]
        public bool MeetingAuthentication { set; get; }

        [JsonProperty("authentication_option")]
        public string AuthenticationOption { set; get; }

        [JsonProperty("authentication_domains")]
        public string AuthenticationDomains {  set; get; }

        [JsonProperty("authentication_name")]
        public string AuthenticationName { set; get; }

        /// <summary>
        /// Reuses the Participant shape, so each entry here carries only a name and an email.
        /// </summary>
        [JsonProperty("authentication_exception")]
        public Participant[] AuthenticationException { set; get; }

        [JsonProperty("encryption_type")]
        public string EncryptionType { set; get; }

        /// <summary>
        /// The C# name differs from the longer JSON member name, and only the attribute links them.
        /// Renaming the property keeps the mapping, while editing the attribute string changes
        /// which JSON member fills it.
        /// </summary>
        [JsonProperty("approved_or_denied_countries_or_regions")]
        public ApprovedDeniedLists ApprovedOrDeniedCountries { set; get; }

        /// <summary>
        /// Deserializes into RoomList, whose Enabled flag and Rooms array together describe the
        /// breakout rooms.
        /// </summary>
        [JsonProperty("breakout_room")]
        public RoomList BreakoutRoom { set; get; }

        [JsonProperty("language_interpretation")]
        public LanguageInterpretation LanguageInterpretation { set; get; }

        [JsonProperty("alternative_hosts_email_notification")]
        public bool AlternativeHostsEmailNotification { set; get; }

        [JsonProperty("device_testing")]
        public bool DeviceTesting { set; get; }
    }
}
