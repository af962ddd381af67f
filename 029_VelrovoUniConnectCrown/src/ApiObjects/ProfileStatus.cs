/*
 * Profile-wide status: do-not-disturb, busy-while-talking and a message, the same shape as
 * RouteStatus without the route id.
 */
namespace Velrovo.UniConnect.Crown.ApiObjects
{
    [ParsingTag("status")]
    public class ProfileStatus : ApiObject
    {
        #region ApiObject Fields

        [ParsingTag("dnd")]
        public bool Dnd { get; set; }

        [ParsingTag("busyWhileTalking")]
        public bool BusyWhileTalking { get; set; }

        [ParsingTag("message")]
        public string Message { get; set; } = "";
        #endregion ApiObject Fields
    }
}
