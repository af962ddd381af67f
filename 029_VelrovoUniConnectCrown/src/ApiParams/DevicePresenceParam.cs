/*
 * Requests device presence under the devicePresence tag, using only the inherited paging, timecode
 * and id-filter elements.
 */
using Velrovo.UniConnect.Crown.ApiObjects;
using Velrovo.UniConnect.Crown.Requests;

namespace Velrovo.UniConnect.Crown.ApiParams
{
    public class DevicePresenceParam : TimecodedParam<DevicePresence>
    {
        public sealed override string RequestTagName => "devicePresence";
    }
}
