/*
 * Base for list responses, carrying a timecode string and a flag that marks the list as partial,
 * both read from tags.
 */
namespace Velrovo.UniConnect.Crown.ApiObjects
{
    public abstract class TimecodedList : ApiObject
    {
        #region ApiObject Fields

        [ParsingTag("partialList")]
        public bool PartialList { get; set; }

        [ParsingTag("timecode")]
        public string Timecode { get; set; } = "";
        #endregion ApiObject Fields
    }
}
