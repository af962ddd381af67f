/*
 * Two Device objects are equal exactly when the other is a non-null Device with the same DeviceId,
 * and hash codes depend only on DeviceId.
 */
using System;

namespace ObmeVia
{
    partial class Device : IEquatable<Device>
    {
        public override bool Equals(object obj)
        {
            return Equals(obj as Device);
        }

        public bool Equals(Device other)
        {
            return other != null &&
                   DeviceId == other.DeviceId;
        }

        public override int GetHashCode()
        {
            return -693647698 + DeviceId.GetHashCode();
        }
    }
}
