/*
 * Builds the XML filter body for an active-calls request. The inherited paging, timecode and
 * id-filter elements come first. Then each of the five optional flags that has a value adds one
 * element, written as lowercase true or false.
 */
using Velrovo.UniConnect.Crown.ApiObjects;

namespace Velrovo.UniConnect.Crown.ApiParams
{
    public class ActiveCallsParam : TimecodedParam<ActiveCallsList>
    {
        public sealed override string RequestTagName => "activeCalls";

        public bool? OnlyActivePersons { get; set; }
        public bool? ShowWhenInRingingDelay { get; set; }
        public bool? ShowWhenWaiting { get; set; }
        public bool? HasVoiceBoxMessage { get; set; }
        public bool? HasRecordedCall { get; set; }

        /// <summary>
        /// Tag names differ from property names for most flags; for example, ShowWhenInRingingDelay
        /// is sent as showRingingDelay and HasRecordedCall as recordedCall.
        /// </summary>
        private string activePersonsString => OnlyActivePersons.HasValue ? $"<onlyActivePersons>{OnlyActivePersons.Value.ToString().ToLower()}</onlyActivePersons>" : "";
        private string ringingDelayString => ShowWhenInRingingDelay.HasValue ? $"<showRingingDelay>{ShowWhenInRingingDelay.Value.ToString().ToLower()}</showRingingDelay>" : "";
        private string waitingString => ShowWhenWaiting.HasValue ? $"<showWaiting>{ShowWhenWaiting.Value.ToString().ToLower()}</showWaiting>" : "";
        private string voiceBoxString => HasVoiceBoxMessage.HasValue ? $"<voiceBoxMessage>{HasVoiceBoxMessage.Value.ToString().ToLower()}</voiceBoxMessage>" : "";
        private string recordingString => HasRecordedCall.HasValue ? $"<recordedCall>{HasRecordedCall.Value.ToString().ToLower()}</recordedCall>" : "";

        /// <summary>
        /// Example: OnlyActivePersons = true and ShowWhenWaiting = false yield the base text
        /// followed by
        /// &lt;onlyActivePersons&gt;true&lt;/onlyActivePersons&gt;&lt;showWaiting&gt;false&lt;/showWaiting&gt;;
        /// a null flag writes nothing.
        /// </summary>
        public override string ToStringXml() => $"{base.ToStringXml()}{activePersonsString}{ringingDelayString}{waitingString}{voiceBoxString}{recordingString}";
    }
}
