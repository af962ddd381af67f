/*
 * Mutable record of one call as the CTI manager reports it: id, dialed number, state, direction,
 * display name and route. The copy constructor copies each field, so CtiCall can keep a snapshot
 * of its own.
 */
using Velrovo.UniConnect.Pjsip.Common;

namespace Velrovo.UniConnect.Pjsip.Cti
{
    public class CtiCallData
    {
        public string Id { get; set; }
        public string DialedNumber { get; set; }
        public CallState CallState { get; set; }
        public bool IsOutgoing { get; set; }
        public string DisplayName { get; set; }
        public string RouteName { get; set; }

        public CtiCallData()
        {
        }

        public CtiCallData(CtiCallData other)
        {
            Id = other.Id;
            DialedNumber = other.DialedNumber;
            CallState = other.CallState;
            IsOutgoing = other.IsOutgoing;
            DisplayName = other.DisplayName;
            RouteName = other.RouteName;
        }
    }
}
