/*
 * Shared presence state for person and route presence: nullable flags for online, do-not-disturb,
 * talking, ringing and redirection, plus a pickup call and a list of open calls. Being a
 * TimecodedList, one instance can also act as a list, gathering children of its own concrete type
 * into Presences.
 */
namespace Velrovo.UniConnect.Crown.ApiObjects
{
    /// <summary>
    /// The constraint T : Presence&lt;T&gt; makes Presences hold the derived type itself, so
    /// PersonPresence gets a List&lt;PersonPresence&gt;.
    /// </summary>
    public abstract class Presence<T> : TimecodedList where T : Presence<T>
    {
        #region ApiObject Fields

        /// <summary>
        /// These flags are nullable so they can stay null when not set, unlike PickupAllowed, which
        /// defaults to false.
        /// </summary>
        [ParsingTag("online")]
        public bool? Online { get; set; }

        [ParsingTag("dnd")]
        public bool? Dnd { get; set; }

        [ParsingTag("busyWhileTalking")]
        public bool? BusyWhileTalking { get; set; }

        [ParsingTag("redirected")]
        public bool? Redirected { get; set; }

        [ParsingTag("redirectedToAnsweringMachine")]
        public bool? RedirectedToAnsweringMachine { get; set; }

        [ParsingTag("talking")]
        public bool? Talking { get; set; }

        [ParsingTag("ringing")]
        public bool? Ringing { get; set; }

        [ParsingTag("activeDevice")]
        public bool? ActiveDevice { get; set; }

        [ParsingTag("incoming")]
        public bool? Incoming { get; set; }

        [ParsingTag("redirectedToNumber")]
        public string? RedirectedToNumber { get; set; }

        [ParsingTag("pickupCall")]
        public Call? PickupCall { get; set; }

        [ParsingTag("pickupAllowed")]
        public bool PickupAllowed { get; set; }

        [ParsingTag("openCalls")]
        public List<string> OpenCalls { get; set; } = [];

        [ParsingTag("dndMessage")]
        public string DndMessage { get; set; } = "";

        public List<T> Presences { get; private set; } = [];
        #endregion ApiObject Fields

        #region methods
        protected internal override ApiObject ParseXml(System.Xml.XmlNode xmlNode)
        {
            base.ParseXml(xmlNode);
            // Only children of type T are copied; children of any other type remain only in
            // ChildObjects.
            Presences.AddRange(ChildObjects.OfType<T>());
            return this;
        }

        protected internal override void UnionWith(ApiObject other)
        {
            base.UnionWith(other);
            Presences.AddRange(other.ChildObjects.OfType<T>());
        }
        #endregion methods
    }
}
