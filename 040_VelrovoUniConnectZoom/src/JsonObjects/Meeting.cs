/*
 * Holds one meeting record as Newtonsoft.Json maps it to and from JSON, each property bound to the
 * member name in its JsonProperty attribute rather than to its C# name. Nested objects carry
 * settings, recurrence, occurrences and tracking fields, so one deserialize call fills the whole
 * tree. Members absent from the JSON keep their defaults: null for strings, arrays and objects,
 * and zero for numbers.
 */
using Newtonsoft.Json;

namespace Velrovo.UniConnect.Zoom.JsonObjects
{
    public class Meeting
    {
        [JsonProperty("uuid")]
        public string UuId { set; get; }

        /// <summary>
        /// Held as long, not int, so identifiers above Int32.MaxValue still deserialize without
        /// overflow.
        /// </summary>
        [JsonProperty("id")]
        public long Id { set; get; }

        [JsonProperty("assistant_id")]
        public string AssistantId { set; get; }

        [JsonProperty("host_id")]
        public string HostId { set; get; }

        [JsonProperty("host_email")]
        public string HostEmail { set; get; }

        [JsonProperty("registration_url")]
        public string RegistrationUrl { set; get; }

        [JsonProperty("topic")]
        public string Topic { set; get; }

        [JsonProperty("type")]
        public int Type { set; get; }

        [JsonProperty("status")]
        public string Status { set; get; }

        /// <summary>
        /// Kept as the raw string with no parsing or time-zone conversion, so callers must read it
        /// together with Timezone.
        /// </summary>
        [JsonProperty("start_time")]
        public string StartTime { set; get; }

        [JsonProperty("duration")]
        public int Duration { set; get; }

        [JsonProperty("timezone")]
        public string Timezone { set; get; }

        [JsonProperty("created_at")]
        public string CreatedTS { set; get; }

        [JsonProperty("agenda")]
        public string Agenda { set; get; }

        [JsonProperty("start_url")]
        public string StartUrl { set; get; }

        [JsonProperty("join_url")]
        public string JoinUrl { set; get; }

        [JsonProperty("password")]
        public string Password { set; get; }

        [JsonProperty("h323_password")]
        public string H323Password { set; get; }

        [JsonProperty("pstn_password")]
        public string PstnPassword { set ; get; }

        [JsonProperty("encrypted_password")]
        public string EncryptedPassword { set; get; }

        [JsonProperty("pmi")]
        public long Pmi { set; get; }

        [JsonProperty("tracking_fields")]
        public TrackingField[] TrackingFields { set; get; }

        /// <summary>
        /// Stays null, not empty, when the JSON omits this member, so check it before iterating.
        /// </summary>
        [JsonProperty("occurences")]
        public Occurence[] Occurences { set; get ; }

        [JsonProperty("settings")]
        public MeetingRoomSettings Settings { set; get; }

        [JsonProperty("recurrence")]
        public Recurrence Recurrence {  set; get; }
    }
}
