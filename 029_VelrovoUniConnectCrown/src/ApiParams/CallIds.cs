/*
 * Id filter of string call ids, rendered as a callIds element by IdList.
 */
using System.Collections.Generic;

namespace Velrovo.UniConnect.Crown.ApiParams
{
    public class CallIds : IdList<string>
    {
        public CallIds(params string[] ids) : base(ids) { }

        public CallIds(List<string> ids) : base(ids) { }
    }
}
