/*
 * Static helpers shared by the managed wrapper classes to bridge the native layer: status
 * checking, UTF-8 string marshaling, Unix time conversion and battery status unpacking. The static
 * NativeProvider field is shared state that the battery reader and IntegrationService both call
 * into. It must be assigned before either of them is used. Pointers returned from the native side
 * are read here, and the battery structure is also released back to the native side.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace ObmeVia
{
    static class Helpers
    {
        /// <summary>
        /// Must be set before ExtractBatteryStatusFromNativePtr or any IntegrationService member
        /// runs; while it is still null, those calls throw NullReferenceException.
        /// </summary>
        public static INativeProvider NativeProvider;

        private static string FunctionalityNotSupported = "Functionality not supported in current version.";
        private static string GeneralException = "Exception : ";

        /// <summary>
        /// Only ReturnOk and ReturnAsync return normally. NotSupported throws with the fixed
        /// message. Any other value throws with its enum name appended, for example "Exception : "
        /// followed by the status name.
        /// </summary>
        public static void CheckDeviceStatusForExceptions(DeviceStatus status)
        {
            switch (status)
            {
                case DeviceStatus.NotSupported:
                    throw new Exception(FunctionalityNotSupported);

                case DeviceStatus.ReturnOk:
                case DeviceStatus.ReturnAsync:
                    break;

                default:
                    throw new Exception(GeneralException + status.ToString());
            }
        }

        /// <summary>
        /// Returns null for a zero pointer. Otherwise it counts bytes up to the first zero byte and
        /// decodes only those, so the terminator is excluded and a pointer to a lone zero byte
        /// gives "".
        /// </summary>
        public static string Utf8ToUtf16String(IntPtr utf8String)
        {
            string utf16String = null;
            int utf8Size = 0;
            if (utf8String != IntPtr.Zero)
            {
                // The pointer must reference a zero-terminated buffer, because the scan stops only
                // at the first zero byte.
                while (Marshal.ReadByte(utf8String, utf8Size) != 0)
                {
                    utf8Size++;
                }

                byte[] utf8Buffer = new byte[utf8Size];
                Marshal.Copy(utf8String, utf8Buffer, 0, utf8Buffer.Length);
                utf16String = Encoding.UTF8.GetString(utf8Buffer);
            }

            return utf16String;
        }

        /// <summary>
        /// Allocates exactly GetByteCount bytes of unmanaged memory with AllocHGlobal and appends
        /// no terminating zero byte. The caller owns the returned block and must release it with
        /// Marshal.FreeHGlobal. A null string throws ArgumentNullException from GetByteCount.
        /// </summary>
        public static IntPtr Utf16ToUtf8String(string utf16String)
        {
            var utf8Buffer = new byte[Encoding.UTF8.GetByteCount(utf16String)];
            Encoding.UTF8.GetBytes(utf16String, 0, utf16String.Length, utf8Buffer, 0);
            var unmanagedPointer = Marshal.AllocHGlobal(utf8Buffer.Length);
            Marshal.Copy(utf8Buffer, 0, unmanagedPointer, utf8Buffer.Length);
            return unmanagedPointer;
        }

        static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Treats the value as seconds after the UTC epoch, so 86400 gives exactly one day after
        /// it, and negative values give earlier times.
        /// </summary>
        public static DateTime FromUnixTime(this int unixTime)
        {
            return epoch.AddSeconds(unixTime);
        }

        public static long ToUnixTime(this DateTime date)
        {
            // Subtracting DateTime values ignores Kind, so a local time is counted as if it were
            // UTC. Convert.ToInt64 rounds the fractional seconds to the nearest whole second, with
            // ties going to the even number.
            return Convert.ToInt64((date - epoch).TotalSeconds);
        }

        /// <summary>
        /// Returns null for a zero pointer, and in that case nothing is freed. Any exception while
        /// reading is swallowed, so the result may be null or only partly filled, and ExtraUnits
        /// stays unset when the count is zero or less. The finally block always hands the pointer
        /// back to FreeBatteryStatus, so callers must not touch it afterwards.
        /// </summary>
        public static BatteryStatus ExtractBatteryStatusFromNativePtr(IntPtr batteryStatusPtr)
        {
            BatteryStatus result = null;
            if (batteryStatusPtr != IntPtr.Zero)
            {
                try
                {
                    var batteryStatusType = Marshal.PtrToStructure<BatteryStatusType>(batteryStatusPtr);
                    result = new BatteryStatus
                    {
                        LevelInPercent = Convert.ToInt32(batteryStatusType.LevelInPercent),
                        Charging = batteryStatusType.Charging,
                        BatteryLow = batteryStatusType.BatteryLow,

                        Component = batteryStatusType.Component,
                    };

                    if (batteryStatusType.ExtraUnitsCount > 0)
                    {
                        // Units are laid out back to back. With unit size s, unit i is read at
                        // offset i*s from the start, for example offsets 0, s and 2s for three
                        // units.
                        var size = Marshal.SizeOf<BatteryStatusUnitType>();
                        result.ExtraUnits = new List<BatteryStatusUnit>();
                        for (int i = 0; i < batteryStatusType.ExtraUnitsCount; i++)
                        {
                            var extraUnits = Marshal.PtrToStructure<BatteryStatusUnitType>(batteryStatusType.ExtraUnits);
                            result.ExtraUnits.Add(new BatteryStatusUnit { 
                                LevelInPercent = extraUnits.LevelInPercent, 
                                Component = extraUnits.Component
                            });

                            if (Environment.Is64BitProcess)
                            {
                                // Only the local copy of the struct's pointer is advanced. Both
                                // branches step by the same size.
                                batteryStatusType.ExtraUnits = IntPtr.Add(batteryStatusType.ExtraUnits, size);
                            }
                            else
                            {
                                batteryStatusType.ExtraUnits = IntPtr.Add(batteryStatusType.ExtraUnits, size);
                            }
                        }
                    }
                }
                catch
                {
                }
                finally
                {
                    NativeProvider.FreeBatteryStatus(batteryStatusPtr);
                }
            }
            return result;
        }
    }
}
