using System;
using System.Collections.Generic;

namespace Velrovo.IXNERO.BusinessLayer.Crown
{
    /// <summary>
    /// The call-centre teams the person belongs to, booked in or out on the own device.
    /// </summary>
    public interface ICallCenterTeams
    {
        event EventHandler TeamsChanged;
        event EventHandler TeamBookStateChanged;
        List<CallCenterTeam> Teamlist { get; }
        void BookTeam(CallCenterTeam team, bool bookIn);
        void BookOutAll();
        /// <summary>
        /// Extends the after-call work time by the given seconds; null ends it.
        /// </summary>
        void ExtendNBZ(string seconds);
    }

    public class CallCenterTeam
    {
        public long Id { get; }
        public string Name { get; }
        public bool IsBookedIn { get; internal set; }

        public CallCenterTeam(long id, string name)
        {
            Id = id;
            Name = name;
        }
    }
}
