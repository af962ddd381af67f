/*
 * Id filter of long device ids, rendered as a deviceIds element by IdList.
 */
using System.Collections.Generic;

namespace Velrovo.UniConnect.Crown.ApiParams
{
    public class DeviceIds : IdList<long>
    {
        public DeviceIds(params long[] ids) : base(ids) { }

        public DeviceIds(List<long> ids) : base(ids) { }
    }
}
