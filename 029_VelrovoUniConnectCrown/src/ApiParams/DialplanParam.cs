/*
 * Requests the dialplan list with paging and id filters but, unlike timecoded parameters, no
 * timecode element.
 */
using Velrovo.UniConnect.Crown.ApiObjects;
using Velrovo.UniConnect.Crown.Requests;

namespace Velrovo.UniConnect.Crown.ApiParams
{
    public class DialplanParam : PageableParam<DialplanList>
    {
        public sealed override string RequestTagName => "dialplanList";
    }
}
