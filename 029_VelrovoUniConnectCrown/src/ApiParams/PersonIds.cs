/*
 * Id filter of long person ids, rendered as a personIds element by IdList.
 */
using System.Collections.Generic;

namespace Velrovo.UniConnect.Crown.ApiParams
{
    public class PersonIds : IdList<long>
    {
        public PersonIds(params long[] ids) : base(ids) { }

        public PersonIds(List<long> ids) : base(ids) { }
    }
}
