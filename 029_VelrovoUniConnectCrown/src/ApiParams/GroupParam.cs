using Velrovo.UniConnect.Crown.ApiObjects;
using Velrovo.UniConnect.Crown.Requests;

namespace Velrovo.UniConnect.Crown.ApiParams
{
    /// <summary>
    /// Requests the group list, using only the inherited paging, timecode and id-filter elements.
    /// </summary>
    public class GroupParam : TimecodedParam<GroupList>
    {
        public sealed override string RequestTagName => "groupList";
    }
}
