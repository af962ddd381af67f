/*
 * Data holders for pickup notifications. PickupableCall keeps the callee person ID, caller number
 * and call ID of one call. PickupableCallEventArgs carries a sequence of these to event handlers;
 * all properties are set only by the constructors.
 */
using System.Collections.Generic;
using Velrovo.IXNERO.DataLayer;

namespace Velrovo.IXNERO.BusinessLayer
{
    public class PickupableCall
    {
        public long CalleePersonId { get; private set; }
        public string CallerPhoneNumber { get; private set; }
        public string CallId { get; private set; }

        public PickupableCall(long calleePersonId, string callerPhoneNumber, string callId)
        {
            CalleePersonId = calleePersonId;
            CallerPhoneNumber = callerPhoneNumber;
            CallId = callId;
        }
    }

    public class PickupableCallEventArgs : System.EventArgs
    {
        public IEnumerable<PickupableCall> PickupableCalls { get; private set; }

        public PickupableCallEventArgs(IEnumerable<PickupableCall> pickupableCalls)
        {
            PickupableCalls = pickupableCalls;
        }
    }
}
