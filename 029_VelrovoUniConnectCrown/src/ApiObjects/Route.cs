/*
 * A route read from tags and shared by person and group routes. It holds a display name, domain,
 * numbers, internal number, identities, recording and wait options, device and team ids, timed
 * dial plans and ring settings. It also implements the JSON route info interface.
 */
namespace Velrovo.UniConnect.Crown.ApiObjects
{
    public class Route : IdObject, Model.Json.IRouteInfo
    {
        #region ApiObject Fields

        [ParsingTag("displayName")]
        public string DisplayName { get; set; } = "";

        [ParsingTag("domain")]
        public string Domain { get; set; } = "";

        [ParsingTag("numbers")]
        public string Numbers { get; set; } = "";

        [ParsingTag("callRecordingAutoStart")]
        public bool CallRecordingAutoStart { get; set; }

        [ParsingTag("groupId")]
        public long GroupId { get; set; }

        [ParsingTag("internalNumber")]
        public string InternalNumber { get; set; } = "";

        [ParsingTag("preferredIdentity")]
        public string PreferredIdentity { get; set; } = "";

        [ParsingTag("vipPreferredIdentity")]
        public string VipPreferredIdentity { get; set; } = "";

        /// <summary>
        /// The three wait options are nullable, so they can stay null when not set.
        /// </summary>
        [ParsingTag("busyWait")]
        public bool? BusyWait { get; set; }

        [ParsingTag("dndWait")]
        public bool? DndWait { get; set; }

        [ParsingTag("unavailableWait")]
        public bool? UnavailableWait { get; set; }

        /// <summary>
        /// Both id lists use the default one-space delimiter and start empty.
        /// </summary>
        [ParsingTag("deviceIds")]
        public List<long> DeviceIds { get; set; } = [];

        [ParsingTag("teamIds")]
        public List<long> TeamIds { get; set; } = [];

        /// <summary>
        /// The only tag in these files marked repeatable. TimedDialplans gathers every sibling
        /// element with this name into one object.
        /// </summary>
        [ParsingTag("timedDialplans", " ", true)]
        public TimedDialplans? TimedDialPlans { get; set; }

        [ParsingTag("name")]
        public string Name { get; set; } = "";

        [ParsingTag("fromIdentity")]
        public string FromIdentity { get; set; } = "";

        [ParsingTag("voipRouteRings")]
        public VoipRouteRings? VoipRouteRings { get; set; }

        #endregion ApiObject Fields
    }
}
