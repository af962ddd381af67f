/*
 * Declares the native entry points of a device library as P/Invoke externs and exposes them to the
 * rest of the program through INativeProvider, one public instance method per operation. A caller
 * invokes a wrapper, and the wrapper passes its arguments to the matching extern and hands back
 * the native result. There are two exceptions: GetEqualizerParameters first allocates the output
 * buffer it passes in, and GetAudioFileParametersForUpload converts its result to IAudioFile. The
 * class keeps no fields, so all device and session state lives on the native side. Ownership rests
 * with the callers: native memory handed back as IntPtr goes to the matching Fenlario_Free*
 * function, and delegates given to the registration calls must stay referenced while native code
 * can invoke them.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Text;

namespace ObmeVia
{
    /// <summary>
    /// Excluded from coverage because every member is either an extern declaration or a one-line
    /// forward into native code, so running any of it needs the native library to be loadable. Code
    /// that depends on INativeProvider rather than on this class can be given a different
    /// implementation.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal class Native : INativeProvider
    {
        /// <summary>
        /// Writes the library version as ANSI text into firmwareVersion. The marshaler gives native
        /// code a buffer sized from the StringBuilder's capacity and copies the text back after the
        /// call. Create the builder with a capacity of at least count characters, because count is
        /// the only size the native side sees. The DeviceStatus result is the only sign of success
        /// or failure.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_GetVersion(StringBuilder firmwareVersion, int count);

        /// <summary>
        /// Starts the native library. Each delegate is turned into a native function pointer, but
        /// the runtime does not keep the delegate reachable after this call returns. The caller
        /// must hold every delegate in a field for as long as the library may call it; otherwise
        /// the garbage collector can reclaim it and a later callback lands in freed code.
        /// configParams is passed through as an opaque pointer. The one-byte return marshaling
        /// matches a native one-byte bool rather than the default four-byte BOOL.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool Fenlario_Initialize([MarshalAs(UnmanagedType.FunctionPtr)] FirstScanForDevicesDoneFunc firstscanDoneCallbackPointer, [MarshalAs(UnmanagedType.FunctionPtr)] DeviceAttachedFunc deviceAttachedCallbackPointer, [MarshalAs(UnmanagedType.FunctionPtr)] DeviceRemovedFunc deviceDetachedCallbackPointer, [MarshalAs(UnmanagedType.FunctionPtr)] ButtonInDataRawHidFunc buttonInDataRawHidCallbackpointer, [MarshalAs(UnmanagedType.FunctionPtr)] ButtonInDataTranslatedFunc buttonInDataTranslatedCallbackpointer, uint instance, IntPtr configParams);

        /// <summary>
        /// Takes the same five callbacks as Fenlario_Initialize, under the same rule that the
        /// delegates stay referenced, but has a bool where Fenlario_Initialize takes the uint
        /// instance value.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool Fenlario_InitializeV2([MarshalAs(UnmanagedType.FunctionPtr)] FirstScanForDevicesDoneFunc firstscanDoneCallbackPointer, [MarshalAs(UnmanagedType.FunctionPtr)] DeviceAttachedFunc deviceAttachedCallbackPointer, [MarshalAs(UnmanagedType.FunctionPtr)] DeviceRemovedFunc deviceDetachedCallbackPointer, [MarshalAs(UnmanagedType.FunctionPtr)] ButtonInDataRawHidFunc buttonInDataRawHidCallbackpointer, [MarshalAs(UnmanagedType.FunctionPtr)] ButtonInDataTranslatedFunc buttonInDataTranslatedCallbackpointer, bool nonFenlarioDeviceDectection, IntPtr configParams);

        /// <summary>
        /// Shuts the library down. The registered callbacks are native pointers to managed
        /// delegates, so those delegates should remain referenced until this call has returned.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool Fenlario_Uninitialize();

        /// <summary>
        /// Reports as a one-byte bool whether the first device scan has finished. This can be
        /// polled instead of waiting for the first-scan callback given to the initialize calls.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool Fenlario_IsFirstScanForDevicesDone();

        /// <summary>
        /// deviceId is the 16-bit identifier that every per-device call in this class takes. This
        /// query returns a plain bool, so no status accompanies the answer.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool Fenlario_IsDeviceAttached(ushort deviceId);

        /// <summary>
        /// count is passed by reference, so native code can both read the value the caller supplies
        /// and overwrite it. deviceInfoList points to memory the caller provides and the function
        /// fills. Nothing is returned, so the updated count and the buffer contents are the whole
        /// result.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern void Fenlario_GetAttachedFenlarioDevices(ref int count, IntPtr deviceInfoList);

        /// <summary>
        /// Per-device counterpart of Fenlario_GetVersion, with the same rule that the StringBuilder
        /// capacity be at least count so the native write stays inside the buffer the marshaler
        /// allocates.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_GetFirmwareVersion(ushort deviceId, StringBuilder firmwareVersion, int count);

        /// <summary>
        /// Returns a raw pointer to ANSI text. Because the return type is IntPtr, the marshaler
        /// neither copies nor frees it; the caller reads it, for example with
        /// Marshal.PtrToStringAnsi, and handles it as the native library requires.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern IntPtr Fenlario_GetDeviceImagePath(ushort deviceId);

        /// <summary>
        /// Same raw-pointer return as Fenlario_GetDeviceImagePath, here for the thumbnail path.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern IntPtr Fenlario_GetDeviceImageThumbnailPath(ushort deviceId);

        /// <summary>
        /// appId is copied to a temporary null-terminated ANSI string, which the marshaler frees
        /// once the call returns. Native code must copy the text if it keeps it.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern void Fenlario_SetAppID(string appId);

        /// <summary>
        /// Passed by value, so native code receives a copy of the struct's fields, and any pointer
        /// fields in that copy still address the same native memory as the caller's copy. The
        /// caller must not use those pointers after this call.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern void Fenlario_FreeDeviceInfo(FenlarioDeviceInfo deviceInfo);

        /// <summary>
        /// Both strings go out as temporary ANSI copies that are freed after the call. The result
        /// comes back as a one-byte bool rather than a DeviceStatus.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool Fenlario_ConnectToFenlarioApplication(string guid, string softphoneName);

        /// <summary>
        /// Takes no arguments and returns nothing, so the caller gets no status for this call.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern void Fenlario_DisconnectFromFenlarioApplication();

        /// <summary>
        /// isReady is sent as a single byte to match a native one-byte bool.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern void Fenlario_SetSoftphoneReady([MarshalAs(UnmanagedType.I1)] bool isReady);

        /// <summary>
        /// Library-wide query with a one-byte bool result; it takes no device identifier.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool Fenlario_IsSoftphoneInFocus();

        /// <summary>
        /// The pairing calls from here to Fenlario_DisconnectBTDevice share one shape: a 16-bit
        /// deviceId in and a DeviceStatus out. The status is the only way to learn whether the
        /// request was accepted.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_SetBTPairing(ushort deviceId);

        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_SearchNewDevices(ushort deviceId);

        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_StopBTPairing(ushort deviceId);

        /// <summary>
        /// Sets a per-device flag that Fenlario_GetAutoPairing reads back.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_SetAutoPairing(ushort deviceId, bool value);

        /// <summary>
        /// Returns the flag directly rather than a DeviceStatus, so a failed read cannot be told
        /// apart from false.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool Fenlario_GetAutoPairing(ushort deviceId);

        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_ClearPairingList(ushort deviceId);

        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_ConnectBTDevice(ushort deviceId);

        /// <summary>
        /// pairedDevice is an opaque pointer to caller-supplied native memory and crosses without
        /// marshaling. It must stay valid at least until the call returns.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_ConnectNewDevice(ushort deviceId, IntPtr pairedDevice);

        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_DisconnectBTDevice(ushort deviceId);

        /// <summary>
        /// The device name comes back as a raw ANSI pointer that the marshaler leaves alone.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern IntPtr Fenlario_GetConnectedBTDeviceName(ushort deviceId);

        /// <summary>
        /// The ErrorStatus enum crosses as its underlying integer, and the message text returns as
        /// a raw ANSI pointer that the marshaler does not free.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern IntPtr Fenlario_GetErrorString(ErrorStatus errStatus);

        /// <summary>
        /// Plain bool query. Check it before the busylight get and set calls below.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool Fenlario_IsBusylightSupported(ushort deviceId);

        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool Fenlario_GetBusylightStatus(ushort deviceId);

        /// <summary>
        /// value is sent as one byte; the DeviceStatus tells whether the device took it.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_SetBusylightStatus(ushort deviceId, [MarshalAs(UnmanagedType.I1)] bool value);

        /// <summary>
        /// Registers one library-wide delegate for busylight changes. As with the initialize calls,
        /// keep the delegate referenced for as long as native code can call it.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern void Fenlario_RegisterBusylightEvent([MarshalAs(UnmanagedType.FunctionPtr)] BusylightFunc busyLightCallbackPointer);

        /// <summary>
        /// Library-wide pairing-list callback, under the same delegate lifetime rule as the other
        /// registrations.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern void Fenlario_RegisterPairingListCallback([MarshalAs(UnmanagedType.FunctionPtr)] PairingList pairingListCallbackPointer);

        /// <summary>
        /// One-byte bool query per device.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool Fenlario_IsPairingListSupported(ushort deviceId);

        /// <summary>
        /// The returned list is allocated natively. Release it with Fenlario_FreePairingList once
        /// its contents have been copied out, and never with Marshal.FreeHGlobal.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern IntPtr Fenlario_GetPairingList(ushort deviceId);

        /// <summary>
        /// Pairs with Fenlario_GetPairingList. After this call the pointer and anything read
        /// through it are no longer valid.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern void Fenlario_FreePairingList(IntPtr deviceList);

        /// <summary>
        /// If pairedDevice points into a list from Fenlario_GetPairingList, make this call before
        /// Fenlario_FreePairingList releases that list.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_ConnectPairedDevice(ushort deviceId, IntPtr pairedDevice);

        /// <summary>
        /// Same pointer rule as Fenlario_ConnectPairedDevice. The entry point name has a capital C,
        /// and it has to match the native export exactly because DllImport binds by the method
        /// name.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_DisConnectPairedDevice(ushort deviceId, IntPtr pairedDevice);

        /// <summary>
        /// Same pointer rule as Fenlario_ConnectPairedDevice; make this call before the list it
        /// came from is freed.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_ClearPairedDevice(ushort deviceId, IntPtr pairedDevice);

        /// <summary>
        /// One-byte bool query for a feature that has its own focus calls further down.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool Fenlario_IsRemoteMMISupported(ushort deviceId);

        /// <summary>
        /// buttonTakeOverEvent points to caller-owned memory describing the button event. The same
        /// kind of pointer goes to Fenlario_ReleaseButtonFocus to give the focus back.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_GetButtonFocus(ushort deviceId, IntPtr buttonTakeOverEvent);

        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_ReleaseButtonFocus(ushort deviceId, IntPtr buttonTakeOverEvent);

        /// <summary>
        /// The result must be released with Fenlario_FreeButtonEvents after its entries have been
        /// read.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern IntPtr Fenlario_GetSupportedButtonEvents(ushort deviceId);

        /// <summary>
        /// Frees only a pointer returned by Fenlario_GetSupportedButtonEvents; copy out any entries
        /// still needed before calling it.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern void Fenlario_FreeButtonEvents(IntPtr eventsSupported);

        /// <summary>
        /// Library-wide button-event callback with no deviceId; keep the delegate referenced while
        /// events can arrive.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern void Fenlario_RegisterForGNPButtonEvent([MarshalAs(UnmanagedType.FunctionPtr)] ButtonGnpEventFunc buttonGnpEventCallbackPointer);

        /// <summary>
        /// The settings block is native memory. Release it with Fenlario_FreeDeviceSettings, not
        /// with a general free.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern IntPtr Fenlario_GetSettings(ushort deviceId);

        /// <summary>
        /// setting usually points to a block obtained from Fenlario_GetSettings and edited in
        /// place. Free it only after this call returns.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_SetSettings(ushort deviceId, IntPtr setting);

        /// <summary>
        /// Per-device request with a DeviceStatus result; Fenlario_IsFactoryResetSupported below
        /// reports whether the device offers it.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_FactoryReset(ushort deviceId);

        /// <summary>
        /// Releases the block from Fenlario_GetSettings. The pointer is invalid afterwards, so read
        /// and apply every value first.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern void Fenlario_FreeDeviceSettings(IntPtr setting);

        /// <summary>
        /// Releases native string memory that was handed back as IntPtr.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern void Fenlario_FreeString(IntPtr stringPtr);

        /// <summary>
        /// Returns native memory listing the names of settings that failed to apply. Pass it to
        /// Fenlario_FreeFailedSettings when done.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern IntPtr Fenlario_GetFailedSettingNames(ushort deviceId);

        /// <summary>
        /// Releases the block returned by Fenlario_GetFailedSettingNames. Copy the names out before
        /// this call.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern IntPtr Fenlario_FreeFailedSettings(IntPtr setting);

        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool Fenlario_IsFactoryResetSupported(ushort deviceId);

        /// <summary>
        /// HID_UsagePage and HID_Usage are the 16-bit usage page and usage pair that the USB HID
        /// standard uses to name a control. value is written as one byte.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_WriteHIDCommand(ushort deviceId, ushort HID_UsagePage, ushort HID_Usage, [MarshalAs(UnmanagedType.I1)] bool value);

        /// <summary>
        /// Each setter from here to Fenlario_IsOnlineSupported sends a one-byte bool and returns a
        /// DeviceStatus. Each one pairs with an Is...Supported query that returns a plain bool.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_SetOffHook(ushort deviceId, [MarshalAs(UnmanagedType.I1)] bool offHook);

        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_SetRinger(ushort deviceId, [MarshalAs(UnmanagedType.I1)] bool ringer);

        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool Fenlario_IsOffHookSupported(ushort deviceId);

        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool Fenlario_IsRingerSupported(ushort deviceId);

        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_SetMute(ushort deviceId, [MarshalAs(UnmanagedType.I1)] bool mute);

        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool Fenlario_IsMuteSupported(ushort deviceId);

        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_SetHold(ushort deviceId, [MarshalAs(UnmanagedType.I1)] bool hold);

        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool Fenlario_IsHoldSupported(ushort deviceId);

        /// <summary>
        /// The parameter named audiolink carries the on or off value for this setter.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_SetOnline(ushort deviceId, [MarshalAs(UnmanagedType.I1)] bool audiolink);

        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool Fenlario_IsOnlineSupported(ushort deviceId);

        /// <summary>
        /// The Logging enum crosses as its underlying integer, and enable is a bool. The call
        /// returns nothing.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern void Fenlario_ConfigureLogging(Logging flag, bool enable);

        /// <summary>
        /// Library-wide logging callback; keep the delegate referenced for as long as logging is
        /// active.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern void Fenlario_RegisterLoggingCallback([MarshalAs(UnmanagedType.FunctionPtr)] LoggingFunc loggingFuncEventCallbackPointer);

        /// <summary>
        /// Returns a raw pointer to native data for the device, which the caller reads as the
        /// native layout requires.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern IntPtr Fenlario_GetSearchDeviceList(ushort deviceId);

        /// <summary>
        /// authorizationKey has no explicit CharSet, so it uses the default, which marshals strings
        /// as ANSI.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_CheckForFirmwareUpdate(ushort deviceId, string authorizationKey);

        /// <summary>
        /// The information is returned in native memory. Release it with Fenlario_FreeFirmwareInfo.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern IntPtr Fenlario_GetLatestFirmwareInformation(ushort deviceId, string authorizationKey);

        /// <summary>
        /// The list is returned in native memory. Release it with Fenlario_FreeFirmwareInfoList,
        /// not the single-item free.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern IntPtr Fenlario_GetAllFirmwareInformation(ushort deviceId, string authorizationKey);

        /// <summary>
        /// Frees a single result from Fenlario_GetLatestFirmwareInformation. Read all fields before
        /// calling it.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern void Fenlario_FreeFirmwareInfo(IntPtr firmwareInfo);

        /// <summary>
        /// Releases the whole list from Fenlario_GetAllFirmwareInformation. After it returns, no
        /// entry of that list may be read.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern void Fenlario_FreeFirmwareInfoList(IntPtr firmwareInfoList);

        /// <summary>
        /// Returns the path for version as a raw ANSI pointer that the marshaler leaves alone.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern IntPtr Fenlario_GetFirmwareFilePath(ushort deviceId, string version);

        /// <summary>
        /// version and authorizationKey both go out as temporary ANSI copies; the DeviceStatus
        /// reports the outcome.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_DownloadFirmware(ushort deviceId, string version, string authorizationKey);

        /// <summary>
        /// filepath is normally the path obtained from Fenlario_GetFirmwareFilePath after a
        /// download has completed. Progress is reported through the callback registered with
        /// Fenlario_RegisterFirmwareProgressCallBack.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_UpdateFirmware(ushort deviceId, string filepath);

        /// <summary>
        /// Cancels a download for the same deviceId that was passed to Fenlario_DownloadFirmware.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_CancelFirmwareDownload(ushort deviceId);

        /// <summary>
        /// The progress delegate registered here applies library-wide because no deviceId is given.
        /// Keep it referenced while any update may report progress.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern void Fenlario_RegisterFirmwareProgressCallBack([MarshalAs(UnmanagedType.FunctionPtr)] RegisterFirmwareUpdateProgressFunc registerFirmwareProgressCallbackPointer);

        /// <summary>
        /// One-byte bool query; check it before either ringtone upload call.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool Fenlario_IsUploadRingtoneSupported(ushort deviceId);

        /// <summary>
        /// fileName is an ANSI path copied for the duration of the call.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_UploadRingtone(ushort deviceId, string fileName);

        /// <summary>
        /// Returns an AudioFile structure by value, so the marshaler copies the native result into
        /// a managed value.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern AudioFile Fenlario_GetAudioFileParametersForUpload(ushort deviceId);

        /// <summary>
        /// Same call shape as Fenlario_UploadRingtone but a separate entry point. fileName is an
        /// ANSI path.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_UploadWavRingtone(ushort deviceId, string fileName);

        /// <summary>
        /// One-byte bool query guarding Fenlario_UploadImage.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool Fenlario_IsUploadImageSupported(ushort deviceId);

        /// <summary>
        /// fileName is an ANSI path. Progress goes to the callback registered with
        /// Fenlario_RegisterUploadProgress.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_UploadImage(ushort deviceId, string fileName);

        /// <summary>
        /// Library-wide upload progress callback; keep the delegate referenced while uploads run.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern void Fenlario_RegisterUploadProgress([MarshalAs(UnmanagedType.FunctionPtr)] RegisterFileUploadProgressFunc fileUploadCallbackPointer);

        /// <summary>
        /// wizardMode points to caller-owned memory holding the value to write; it must stay valid
        /// until the call returns.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_SetWizardMode(ushort deviceId, IntPtr wizardMode);

        /// <summary>
        /// wizardMode is an out pointer written by native code. Check the DeviceStatus before
        /// dereferencing it.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_GetWizardMode(ushort deviceId, out IntPtr wizardMode);

        /// <summary>
        /// Same out-pointer pattern as Fenlario_GetWizardMode.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_GetSecureConnectionMode(ushort deviceId, out IntPtr secureConnectionMode);

        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool Fenlario_IsSetDateTimeSupported(ushort deviceId);

        /// <summary>
        /// dateTime points to caller memory laid out as the native side expects.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_SetDateTime(ushort deviceId, IntPtr dateTime);

        /// <summary>
        /// newTime points to caller memory holding the value to send.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_SetTimestamp(ushort deviceId, IntPtr newTime);

        /// <summary>
        /// The out pointer is written by native code; check the DeviceStatus before reading through
        /// it.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_GetTimestamp(ushort deviceId, out IntPtr newTime);

        /// <summary>
        /// enable is sent as one byte. The managed wrapper for this entry point is
        /// ConfigureDeviceLogging.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_EnableDevLog(ushort deviceId, [MarshalAs(UnmanagedType.I1)] bool enable);

        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool Fenlario_IsDevLogEnabled(ushort deviceId);

        /// <summary>
        /// Library-wide device log callback under the same delegate lifetime rule as the other
        /// registrations.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern void Fenlario_RegisterDevLogCallback([MarshalAs(UnmanagedType.FunctionPtr)] DeviceLoggingFunc devGnpEventCallbackPonter);

        /// <summary>
        /// Same StringBuilder rule as Fenlario_GetVersion: capacity at least count, ANSI text
        /// copied back after the call.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_GetESN(ushort deviceId, StringBuilder esn, int count);

        /// <summary>
        /// The map is allocated natively. Release it with Fenlario_FreeMap.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern IntPtr Fenlario_GetMultiESN(ushort deviceId);

        /// <summary>
        /// Releases the map returned by Fenlario_GetMultiESN.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern void Fenlario_FreeMap(IntPtr map);

        /// <summary>
        /// languageCode is written back as a 16-bit value through an out parameter.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_GetCurrentLanguageCode(ushort deviceId, out ushort languageCode);

        /// <summary>
        /// This is the only callback registration in the class that takes a deviceId. It and the
        /// hear-through registration below are the only registrations that return a DeviceStatus,
        /// so only these two can report a failed registration.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_RegisterLeftEarbudStatus(ushort deviceId, [MarshalAs(UnmanagedType.FunctionPtr)] LeftEarbudFunc leftEarbudFuncEventCallbackPointer);

        /// <summary>
        /// Library-wide registration with no deviceId, but it does report a DeviceStatus.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_RegisterHearThroughSettingChangeHandler([MarshalAs(UnmanagedType.FunctionPtr)] HearThroughSettingChangeFunc hearThroughSettingChangeFuncEventCallbackPointer);

        /// <summary>
        /// One-byte bool query guarding Fenlario_GetLeftEarbudStatus.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool Fenlario_IsLeftEarbudStatusSupported(ushort deviceId);

        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool Fenlario_GetLeftEarbudStatus(ushort deviceId);

        /// <summary>
        /// The equalizer queries return one-byte bools with no status attached.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool Fenlario_IsEqualizerSupported(ushort deviceId);

        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool Fenlario_IsEqualizerEnabled(ushort deviceId);

        /// <summary>
        /// value is sent as one byte.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_EnableEqualizer(ushort deviceId, [MarshalAs(UnmanagedType.I1)] bool value);

        /// <summary>
        /// bands must point to a buffer large enough for nbands EqualizerBands entries. nbands is
        /// passed by reference so native code can write back a count. The GetEqualizerParameters
        /// wrapper allocates that buffer itself.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_GetEqualizerParameters(ushort deviceId, IntPtr bands, ref int nbands);

        /// <summary>
        /// bands points to nbands entries laid out as EqualizerBands. Unlike the getter, nbands is
        /// passed by value here.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_SetEqualizerParameters(ushort deviceId, IntPtr bands, int nbands);

        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool Fenlario_IsSettingProtectionEnabled(ushort deviceId);

        /// <summary>
        /// guid is an ANSI string. The result is a raw pointer to native data for that setting,
        /// exposed through the GetSettingDetails wrapper.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern IntPtr Fenlario_GetSetting(ushort deviceId, string guid);

        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool Fenlario_IsCertifiedForSkypeForBusiness(ushort deviceId);

        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool Fenlario_IsGnHidStdHidSupported(ushort deviceId);

        /// <summary>
        /// state is an enum written by native code through an out parameter.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_GetHidWorkingState(ushort deviceId, out HidState state);

        /// <summary>
        /// The HidState value crosses as its enum's underlying integer.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_SetHidWorkingState(ushort deviceId, HidState state);

        /// <summary>
        /// The DeviceFeature enum crosses as its underlying integer. The parameter is spelled
        /// deviceID here but carries the same identifier as deviceId everywhere else.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool Fenlario_IsFeatureSupported(ushort deviceID, DeviceFeature feature);

        /// <summary>
        /// The message returns as a raw ANSI pointer. The wrapper that calls this entry point is
        /// GetReturnCodeMessage.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern IntPtr Fenlario_GetReturnCodeString(DeviceStatus code);

        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool Fenlario_IsFirmwareLockEnabled(ushort deviceId);

        /// <summary>
        /// Both strings go out as temporary ANSI copies, and the text result comes back as a raw
        /// pointer.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern IntPtr Fenlario_GetNpsUrlForApplication(string appName, string appVersion);

        /// <summary>
        /// Per-device form of Fenlario_GetNpsUrlForApplication with the same string marshaling.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern IntPtr Fenlario_GetNpsUrl(ushort deviceId, string appName, string appVersion);

        /// <summary>
        /// prodRegInfo points to caller-owned memory that must stay valid until the call returns.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_ProductRegistration(ushort deviceId, IntPtr prodRegInfo);

        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_DownloadFirmwareUpdater(ushort deviceId, string authorizationId);

        /// <summary>
        /// Takes no arguments and returns nothing, so the caller gets no status for this call.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern void Fenlario_Reconnect();

        /// <summary>
        /// count receives the number of features in the returned array. Release the array with
        /// Fenlario_FreeSupportedFeatures.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern IntPtr Fenlario_GetSupportedFeatures(ushort deviceId, out int count);

        /// <summary>
        /// Releases the array from Fenlario_GetSupportedFeatures. Copy the count entries out first.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern void Fenlario_FreeSupportedFeatures(IntPtr features);

        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_RequestNoHangupToneNextTime(ushort deviceId);

        /// <summary>
        /// Releases a native char array handed back as IntPtr.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern void Fenlario_FreeCharArray(IntPtr arrPtr);

        /// <summary>
        /// Returns a plain int rather than a DeviceStatus, so no status accompanies the value.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern int Fenlario_GetSupportedDeviceEvents(ushort deviceId);

        /// <summary>
        /// eventMask crosses as a 32-bit int; the native side defines what its bits mean.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_SetSubscribedDeviceEvents(ushort deviceId, int eventMask);

        /// <summary>
        /// types points to count entries of native memory. Release it with
        /// Fenlario_FreeRemoteMmiTypes.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_GetRemoteMmiTypes(ushort deviceId, out IntPtr types, out int count);

        /// <summary>
        /// Releases the types array from Fenlario_GetRemoteMmiTypes after its count entries have
        /// been read.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern void Fenlario_FreeRemoteMmiTypes(IntPtr types);

        /// <summary>
        /// isInFocus is written through an out parameter, while the DeviceStatus tells whether the
        /// query itself succeeded.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_IsRemoteMmiInFocus(ushort deviceId, RemoteMmiType type, out bool isInFocus);

        /// <summary>
        /// type, action and priority are enums passed as their underlying integers. A focus taken
        /// here is given back with Fenlario_ReleaseRemoteMmiFocus for the same type.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_GetRemoteMmiFocus(ushort deviceId, RemoteMmiType type, RemoteMmiInput action, RemoteMmiPriority priority);

        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_ReleaseRemoteMmiFocus(ushort deviceId, RemoteMmiType type);

        /// <summary>
        /// outputAction crosses as its enum's underlying integer.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_SetRemoteMmiAction(ushort deviceId, RemoteMmiType type, RemoteMmiActionOutput outputAction);

        /// <summary>
        /// Library-wide callback for these types; keep the delegate referenced while focus may
        /// change.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern void Fenlario_RegisterRemoteMmiCallback([MarshalAs(UnmanagedType.FunctionPtr)] RemoteMmiFunc remoteMmiCallbackPointer);

        /// <summary>
        /// zipFileName is an ANSI path. The result is a one-byte bool.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool Fenlario_PreloadDeviceInfo(string zipFileName);

        /// <summary>
        /// level and type are single bytes, so only values 0 to 255 can be passed.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_PlayRingtone(ushort deviceId, byte level, byte type);

        /// <summary>
        /// On success, asset points to native memory. Release it with Fenlario_FreeAsset.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_GetNamedAsset(ushort deviceId, string name, out IntPtr asset);

        /// <summary>
        /// Releases the asset from Fenlario_GetNamedAsset once its contents have been copied.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern void Fenlario_FreeAsset(IntPtr asset);

        /// <summary>
        /// The panic list is native memory. Release it with Fenlario_FreePanicListType.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern IntPtr Fenlario_GetPanics(ushort deviceId);

        /// <summary>
        /// Releases the list from Fenlario_GetPanics after it has been read.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern void Fenlario_FreePanicListType(IntPtr panicList);

        /// <summary>
        /// This query pairs with the setter below. That setter returns a DeviceStatus, whereas the
        /// setter for the standard HID events further down returns nothing.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool Fenlario_IsHidEventsFromNonFenlarioDevicesEnabled();

        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_SetHidEventsFromNonFenlarioDevices([MarshalAs(UnmanagedType.I1)] bool hidEvents);

        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.I1)]
        internal static extern bool Fenlario_IsStdHidEventsFromFenlarioDevicesEnabled();

        /// <summary>
        /// Returns nothing, so the caller gets no status; read the setting back with the query
        /// above to confirm it.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern void Fenlario_SetStdHidEventsFromFenlarioDevices([MarshalAs(UnmanagedType.I1)] bool hidEvents);

        /// <summary>
        /// The DECT information strings handed to this callback are released with
        /// Fenlario_FreeDectInfoStr.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern void Fenlario_RegisterDectInfoHandler([MarshalAs(UnmanagedType.FunctionPtr)] DectInformationFunc dectInfoCallbackPointer);

        /// <summary>
        /// Releases a DECT information string after the handler has copied what it needs.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern void Fenlario_FreeDectInfoStr(IntPtr dectInfo);

        /// <summary>
        /// On success, batteryStatus points to native memory. Release it with
        /// Fenlario_FreeBatteryStatus.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern DeviceStatus Fenlario_GetBatteryStatusV2(ushort deviceId, out IntPtr batteryStatus);

        /// <summary>
        /// Library-wide battery callback; keep the delegate referenced for as long as updates can
        /// arrive.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern void Fenlario_RegisterBatteryStatusUpdateCallbackV2([MarshalAs(UnmanagedType.FunctionPtr)] RegisterBatteryStatusUpdateFunc registerBatteryStatusUpdateCallbackPointer);

        /// <summary>
        /// Releases the block from Fenlario_GetBatteryStatusV2 once its fields have been read.
        /// </summary>
        [DllImport("libjabra.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        internal static extern void Fenlario_FreeBatteryStatus(IntPtr batteryStatus);

        /// <summary>
        /// Wrappers begin here. None of them checks deviceId, null strings or buffer sizes, so
        /// every precondition of the extern a wrapper calls applies unchanged to its caller.
        /// </summary>
        public DeviceStatus GetVersion(StringBuilder firmwareVersion, int count) => Fenlario_GetVersion(firmwareVersion, count);

        /// <summary>
        /// Passing delegates through this wrapper does not root them; the caller of Initialize
        /// still has to keep each one referenced.
        /// </summary>
        public bool Initialize([MarshalAs(UnmanagedType.FunctionPtr)] FirstScanForDevicesDoneFunc firstscanDoneCallbackPointer, [MarshalAs(UnmanagedType.FunctionPtr)] DeviceAttachedFunc deviceAttachedCallbackPointer, [MarshalAs(UnmanagedType.FunctionPtr)] DeviceRemovedFunc deviceDetachedCallbackPointer, [MarshalAs(UnmanagedType.FunctionPtr)] ButtonInDataRawHidFunc buttonInDataRawHidCallbackpointer, [MarshalAs(UnmanagedType.FunctionPtr)] ButtonInDataTranslatedFunc buttonInDataTranslatedCallbackpointer, uint instance, IntPtr configParams) => Fenlario_Initialize(firstscanDoneCallbackPointer, deviceAttachedCallbackPointer, deviceDetachedCallbackPointer, buttonInDataRawHidCallbackpointer, buttonInDataTranslatedCallbackpointer, instance, configParams);

        public bool InitializeV2([MarshalAs(UnmanagedType.FunctionPtr)] FirstScanForDevicesDoneFunc firstscanDoneCallbackPointer, [MarshalAs(UnmanagedType.FunctionPtr)] DeviceAttachedFunc deviceAttachedCallbackPointer, [MarshalAs(UnmanagedType.FunctionPtr)] DeviceRemovedFunc deviceDetachedCallbackPointer, [MarshalAs(UnmanagedType.FunctionPtr)] ButtonInDataRawHidFunc buttonInDataRawHidCallbackpointer, [MarshalAs(UnmanagedType.FunctionPtr)] ButtonInDataTranslatedFunc buttonInDataTranslatedCallbackpointer, bool nonFenlarioDeviceDectection, IntPtr configParams) => Fenlario_InitializeV2(firstscanDoneCallbackPointer, deviceAttachedCallbackPointer, deviceDetachedCallbackPointer, buttonInDataRawHidCallbackpointer, buttonInDataTranslatedCallbackpointer, nonFenlarioDeviceDectection, configParams);

        public bool Uninitialize() => Fenlario_Uninitialize();

        public bool IsFirstScanForDevicesDone() => Fenlario_IsFirstScanForDevicesDone();

        public bool IsDeviceAttached(ushort deviceId) => Fenlario_IsDeviceAttached(deviceId);

        public DeviceStatus GetFirmwareVersion(ushort deviceId, StringBuilder firmwareVersion, int count) => Fenlario_GetFirmwareVersion(deviceId, firmwareVersion, count);

        public IntPtr GetDeviceImagePath(ushort deviceId) => Fenlario_GetDeviceImagePath(deviceId);

        public IntPtr GetDeviceImageThumbnailPath(ushort deviceId) => Fenlario_GetDeviceImageThumbnailPath(deviceId);

        /// <summary>
        /// The managed name uses Id where the entry point uses ID; only the extern's name has to
        /// match the native export.
        /// </summary>
        public void SetAppId(string appId) => Fenlario_SetAppID(appId);

        public void FreeDeviceInfo(FenlarioDeviceInfo deviceInfo) => Fenlario_FreeDeviceInfo(deviceInfo);

        /// <summary>
        /// GetBatteryStatus calls the V2 entry point, so the pointer it yields is freed with
        /// FreeBatteryStatus.
        /// </summary>
        public DeviceStatus GetBatteryStatus(ushort deviceId, out IntPtr batteryStatus) => Fenlario_GetBatteryStatusV2(deviceId, out batteryStatus);

        public bool ConnectToFenlarioApplication(string guid, string softphoneName) => Fenlario_ConnectToFenlarioApplication(guid, softphoneName);

        public void DisconnectFromFenlarioApplication() => Fenlario_DisconnectFromFenlarioApplication();

        public void SetSoftphoneReady([MarshalAs(UnmanagedType.I1)] bool isReady) => Fenlario_SetSoftphoneReady(isReady);

        public bool IsSoftphoneInFocus() => Fenlario_IsSoftphoneInFocus();

        public DeviceStatus SetBtPairing(ushort deviceId) => Fenlario_SetBTPairing(deviceId);

        public DeviceStatus SearchNewDevices(ushort deviceId) => Fenlario_SearchNewDevices(deviceId);

        public DeviceStatus StopBtPairing(ushort deviceId) => Fenlario_StopBTPairing(deviceId);

        public DeviceStatus SetAutoPairing(ushort deviceId, bool value) => Fenlario_SetAutoPairing(deviceId, value);

        public bool GetAutoPairing(ushort deviceId) => Fenlario_GetAutoPairing(deviceId);

        public DeviceStatus ClearPairingList(ushort deviceId) => Fenlario_ClearPairingList(deviceId);

        public DeviceStatus ConnectBtDevice(ushort deviceId) => Fenlario_ConnectBTDevice(deviceId);

        public DeviceStatus ConnectNewDevice(ushort deviceId, IntPtr pairedDevice) => Fenlario_ConnectNewDevice(deviceId, pairedDevice);

        public DeviceStatus DisconnectBtDevice(ushort deviceId) => Fenlario_DisconnectBTDevice(deviceId);

        /// <summary>
        /// The returned pointer is passed on untouched, so the caller reads the text from it.
        /// </summary>
        public IntPtr GetConnectedBtDeviceName(ushort deviceId) => Fenlario_GetConnectedBTDeviceName(deviceId);

        public IntPtr GetErrorString(ErrorStatus errStatus) => Fenlario_GetErrorString(errStatus);

        public bool IsBusylightSupported(ushort deviceId) => Fenlario_IsBusylightSupported(deviceId);

        public bool GetBusylightStatus(ushort deviceId) => Fenlario_GetBusylightStatus(deviceId);

        public DeviceStatus SetBusylightStatus(ushort deviceId, [MarshalAs(UnmanagedType.I1)] bool value) => Fenlario_SetBusylightStatus(deviceId, value);

        public void RegisterBusylightEvent([MarshalAs(UnmanagedType.FunctionPtr)] BusylightFunc busyLightCallbackPointer) => Fenlario_RegisterBusylightEvent(busyLightCallbackPointer);

        public void RegisterPairingListCallback([MarshalAs(UnmanagedType.FunctionPtr)] PairingList pairingListCallbackPointer) => Fenlario_RegisterPairingListCallback(pairingListCallbackPointer);

        public bool IsPairingListSupported(ushort deviceId) => Fenlario_IsPairingListSupported(deviceId);

        public IntPtr GetPairingList(ushort deviceId) => Fenlario_GetPairingList(deviceId);

        public void FreePairingList(IntPtr deviceList) => Fenlario_FreePairingList(deviceList);

        public DeviceStatus ConnectPairedDevice(ushort deviceId, IntPtr pairedDevice) => Fenlario_ConnectPairedDevice(deviceId, pairedDevice);

        public DeviceStatus DisConnectPairedDevice(ushort deviceId, IntPtr pairedDevice) => Fenlario_DisConnectPairedDevice(deviceId, pairedDevice);

        public DeviceStatus ClearPairedDevice(ushort deviceId, IntPtr pairedDevice) => Fenlario_ClearPairedDevice(deviceId, pairedDevice);

        public bool IsRemoteMmiSupported(ushort deviceId) => Fenlario_IsRemoteMMISupported(deviceId);

        /// <summary>
        /// buttonTakeOverEvent is passed straight through; the memory it points to must stay valid
        /// until the native call returns.
        /// </summary>
        public DeviceStatus GetButtonFocus(ushort deviceId, IntPtr buttonTakeOverEvent) => Fenlario_GetButtonFocus(deviceId, buttonTakeOverEvent!);

        public DeviceStatus ReleaseButtonFocus(ushort deviceId, IntPtr buttonTakeOverEvent) => Fenlario_ReleaseButtonFocus(deviceId, buttonTakeOverEvent!);

        public IntPtr GetSupportedButtonEvents(ushort deviceId) => Fenlario_GetSupportedButtonEvents(deviceId);

        public void FreeButtonEvents(IntPtr eventsSupported) => Fenlario_FreeButtonEvents(eventsSupported);

        public void RegisterForGnpButtonEvent([MarshalAs(UnmanagedType.FunctionPtr)] ButtonGnpEventFunc buttonGnpEventCallbackPointer) => Fenlario_RegisterForGNPButtonEvent(buttonGnpEventCallbackPointer);

        /// <summary>
        /// The block returned here is what SetSettings and FreeDeviceSettings take afterwards, in
        /// that order.
        /// </summary>
        public IntPtr GetSettings(ushort deviceId) => Fenlario_GetSettings(deviceId);

        public DeviceStatus SetSettings(ushort deviceId, IntPtr setting) => Fenlario_SetSettings(deviceId, setting);

        public DeviceStatus FactoryReset(ushort deviceId) => Fenlario_FactoryReset(deviceId);

        public void FreeDeviceSettings(IntPtr setting) => Fenlario_FreeDeviceSettings(setting);

        public void FreeString(IntPtr stringPtr) => Fenlario_FreeString(stringPtr);

        public IntPtr GetFailedSettingNames(ushort deviceId) => Fenlario_GetFailedSettingNames(deviceId);

        public IntPtr FreeFailedSettings(IntPtr setting) => Fenlario_FreeFailedSettings(setting);

        public bool IsFactoryResetSupported(ushort deviceId) => Fenlario_IsFactoryResetSupported(deviceId);

        public DeviceStatus SetOffHook(ushort deviceId, [MarshalAs(UnmanagedType.I1)] bool offHook) => Fenlario_SetOffHook(deviceId, offHook);

        public DeviceStatus SetRinger(ushort deviceId, [MarshalAs(UnmanagedType.I1)] bool ringer) => Fenlario_SetRinger(deviceId, ringer);

        public bool IsOffHookSupported(ushort deviceId) => Fenlario_IsOffHookSupported(deviceId);

        public bool IsRingerSupported(ushort deviceId) => Fenlario_IsRingerSupported(deviceId);

        public DeviceStatus SetMute(ushort deviceId, [MarshalAs(UnmanagedType.I1)] bool mute) => Fenlario_SetMute(deviceId, mute);

        public bool IsMuteSupported(ushort deviceId) => Fenlario_IsMuteSupported(deviceId);

        public DeviceStatus SetHold(ushort deviceId, [MarshalAs(UnmanagedType.I1)] bool hold) => Fenlario_SetHold(deviceId, hold);

        public bool IsHoldSupported(ushort deviceId) => Fenlario_IsHoldSupported(deviceId);

        public DeviceStatus SetOnline(ushort deviceId, [MarshalAs(UnmanagedType.I1)] bool audiolink) => Fenlario_SetOnline(deviceId, audiolink);

        public bool IsOnlineSupported(ushort deviceId) => Fenlario_IsOnlineSupported(deviceId);

        public void ConfigureLogging(Logging flag, bool enable) => Fenlario_ConfigureLogging(flag, enable);

        public void RegisterLoggingCallback([MarshalAs(UnmanagedType.FunctionPtr)] LoggingFunc loggingFuncEventCallbackPointer) => Fenlario_RegisterLoggingCallback(loggingFuncEventCallbackPointer);

        public IntPtr GetSearchDeviceList(ushort deviceId) => Fenlario_GetSearchDeviceList(deviceId);

        public DeviceStatus CheckForFirmwareUpdate(ushort deviceId, string authorizationKey) => Fenlario_CheckForFirmwareUpdate(deviceId, authorizationKey);

        /// <summary>
        /// Returns the list form, which is freed with FreeFirmwareInfoList.
        /// </summary>
        public IntPtr GetAllFirmwareInformation(ushort deviceId, string authorizationKey) => Fenlario_GetAllFirmwareInformation(deviceId, authorizationKey);

        /// <summary>
        /// Returns a single entry, which is freed with FreeFirmwareInfo.
        /// </summary>
        public IntPtr GetLatestFirmwareInformation(ushort deviceId, string authorizationKey) => Fenlario_GetLatestFirmwareInformation(deviceId, authorizationKey);

        public void FreeFirmwareInfo(IntPtr firmwareInfo) => Fenlario_FreeFirmwareInfo(firmwareInfo);

        public void FreeFirmwareInfoList(IntPtr firmwareInfoList) => Fenlario_FreeFirmwareInfoList(firmwareInfoList);

        public IntPtr GetFirmwareFilePath(ushort deviceId, string version) => Fenlario_GetFirmwareFilePath(deviceId, version);

        public DeviceStatus DownloadFirmware(ushort deviceId, string version, string authorizationKey) => Fenlario_DownloadFirmware(deviceId, version, authorizationKey);

        public DeviceStatus UpdateFirmware(ushort deviceId, string filepath) => Fenlario_UpdateFirmware(deviceId, filepath);

        public DeviceStatus CancelFirmwareDownload(ushort deviceId) => Fenlario_CancelFirmwareDownload(deviceId);

        public void RegisterFirmwareProgressCallBack([MarshalAs(UnmanagedType.FunctionPtr)] RegisterFirmwareUpdateProgressFunc registerFirmwareProgressCallbackPointer) => Fenlario_RegisterFirmwareProgressCallBack(registerFirmwareProgressCallbackPointer);

        public bool IsUploadRingtoneSupported(ushort deviceId) => Fenlario_IsUploadRingtoneSupported(deviceId);

        public DeviceStatus UploadRingtone(ushort deviceId, string fileName) => Fenlario_UploadRingtone(deviceId, fileName);

        /// <summary>
        /// The native AudioFile result is converted to IAudioFile for callers of the interface.
        /// </summary>
        public IAudioFile GetAudioFileParametersForUpload(ushort deviceId) => (IAudioFile)Fenlario_GetAudioFileParametersForUpload(deviceId);

        public DeviceStatus UploadWavRingtone(ushort deviceId, string fileName) => Fenlario_UploadWavRingtone(deviceId, fileName);

        public bool IsUploadImageSupported(ushort deviceId) => Fenlario_IsUploadImageSupported(deviceId);

        public DeviceStatus UploadImage(ushort deviceId, string fileName) => Fenlario_UploadImage(deviceId, fileName);

        /// <summary>
        /// The interface name RegisterFileUploadProgress maps to the native
        /// Fenlario_RegisterUploadProgress.
        /// </summary>
        public void RegisterFileUploadProgress([MarshalAs(UnmanagedType.FunctionPtr)] RegisterFileUploadProgressFunc registerFileUploadProgressCallbackPointer) => Fenlario_RegisterUploadProgress(registerFileUploadProgressCallbackPointer);

        public DeviceStatus SetWizardMode(ushort deviceId, IntPtr wizardMode) => Fenlario_SetWizardMode(deviceId, wizardMode);

        public DeviceStatus GetWizardMode(ushort deviceId, out IntPtr wizardMode) => Fenlario_GetWizardMode(deviceId, out wizardMode);

        public DeviceStatus GetSecureConnectionMode(ushort deviceId, out IntPtr secureConnectionMode) => Fenlario_GetSecureConnectionMode(deviceId, out secureConnectionMode);

        public bool IsSetDateTimeSupported(ushort deviceId) => Fenlario_IsSetDateTimeSupported(deviceId);

        public DeviceStatus SetDateTime(ushort deviceId, IntPtr dateTime) => Fenlario_SetDateTime(deviceId, dateTime);

        public DeviceStatus SetTimestamp(ushort deviceId, IntPtr dateTime) => Fenlario_SetTimestamp(deviceId, dateTime);

        public DeviceStatus GetTimestamp(ushort deviceId, out IntPtr result) => Fenlario_GetTimestamp(deviceId, out result);

        /// <summary>
        /// ConfigureDeviceLogging is the interface name for Fenlario_EnableDevLog.
        /// </summary>
        public DeviceStatus ConfigureDeviceLogging(ushort deviceId, bool enable) => Fenlario_EnableDevLog(deviceId, enable);

        public bool IsDeviceLogEnabled(ushort deviceId) => Fenlario_IsDevLogEnabled(deviceId);

        public void RegisterDeviceLogCallback([MarshalAs(UnmanagedType.FunctionPtr)] DeviceLoggingFunc deviceGnpEventCallbackPointer) => Fenlario_RegisterDevLogCallback(deviceGnpEventCallbackPointer);

        /// <summary>
        /// Maps to the V2 native registration, matching the V2 getter used by GetBatteryStatus.
        /// </summary>
        public void RegisterBatteryStatusUpdateCallBack([MarshalAs(UnmanagedType.FunctionPtr)] RegisterBatteryStatusUpdateFunc registerBatteryStatusUpdateCallbackPointer) => Fenlario_RegisterBatteryStatusUpdateCallbackV2(registerBatteryStatusUpdateCallbackPointer);

        public IntPtr GetMultiESN(ushort deviceId) => Fenlario_GetMultiESN(deviceId);

        public void FreeMap(IntPtr map) => Fenlario_FreeMap(map);

        public DeviceStatus GetESN(ushort deviceId, StringBuilder esn, int count) => Fenlario_GetESN(deviceId, esn, count);

        public DeviceStatus GetCurrentLanguageCode(ushort deviceId, out ushort languageCode) => Fenlario_GetCurrentLanguageCode(deviceId, out languageCode);

        public DeviceStatus RegisterLeftEarbudStatus(ushort deviceId, [MarshalAs(UnmanagedType.FunctionPtr)] LeftEarbudFunc leftEarbudFuncEventCallbackPointer) => Fenlario_RegisterLeftEarbudStatus(deviceId, leftEarbudFuncEventCallbackPointer);

        public DeviceStatus RegisterHearThroughSettingChangeHandler([MarshalAs(UnmanagedType.FunctionPtr)] HearThroughSettingChangeFunc hearThroughSettingChangeFuncEventCallbackPointer) => Fenlario_RegisterHearThroughSettingChangeHandler(hearThroughSettingChangeFuncEventCallbackPointer);

        public bool IsLeftEarbudStatusSupported(ushort deviceId) => Fenlario_IsLeftEarbudStatusSupported(deviceId);

        public bool GetLeftEarbudStatus(ushort deviceId) => Fenlario_GetLeftEarbudStatus(deviceId);

        public bool IsEqualizerSupported(ushort deviceId) => Fenlario_IsEqualizerSupported(deviceId);

        public bool IsEqualizerEnabled(ushort deviceId) => Fenlario_IsEqualizerEnabled(deviceId);

        public DeviceStatus EnableEqualizer(ushort deviceId, [MarshalAs(UnmanagedType.I1)] bool value) => Fenlario_EnableEqualizer(deviceId, value);

        /// <summary>
        /// Allocates the bands buffer for the caller before the native call. Its size is
        /// Marshal.SizeOf&lt;EqualizerBands&gt;() times the incoming nbands; for example, an entry
        /// size of 8 bytes and nbands of 10 give an 80-byte buffer.
        /// </summary>
        public DeviceStatus GetEqualizerParameters(ushort deviceId, out IntPtr bands, ref int nbands)
        {
            // The allocation happens before the status is known, so the caller owns bands even
            // when the call fails. Release it with Marshal.FreeHGlobal rather than any Fenlario
            // free function. If AllocHGlobal throws, no native call is made.
            bands = Marshal.AllocHGlobal(Marshal.SizeOf<EqualizerBands>() * nbands);
            // nbands is passed on by reference, so any count the native side writes back reaches
            // the caller. Read no more entries than the buffer was sized for.
            return Fenlario_GetEqualizerParameters(deviceId, bands, ref nbands);
        }

        public DeviceStatus SetEqualizerParameters(ushort deviceId, IntPtr bands, int nbands) => Fenlario_SetEqualizerParameters(deviceId, bands, nbands);

        public bool IsSettingProtectionEnabled(ushort deviceId) => Fenlario_IsSettingProtectionEnabled(deviceId);

        /// <summary>
        /// GetSettingDetails calls the native Fenlario_GetSetting.
        /// </summary>
        public IntPtr GetSettingDetails(ushort deviceId, string guid) => Fenlario_GetSetting(deviceId, guid);

        public bool IsCertifiedForSkypeForBusiness(ushort deviceId) => Fenlario_IsCertifiedForSkypeForBusiness(deviceId);

        public bool IsGnHidStdHidSupported(ushort deviceId) => Fenlario_IsGnHidStdHidSupported(deviceId);

        public DeviceStatus GetHidWorkingState(ushort deviceId, out HidState state) => Fenlario_GetHidWorkingState(deviceId, out state);

        public DeviceStatus SetHidWorkingState(ushort deviceId, HidState state) => Fenlario_SetHidWorkingState(deviceId, state);

        public bool IsFeatureSupported(ushort deviceId, DeviceFeature feature) => Fenlario_IsFeatureSupported(deviceId, feature);

        /// <summary>
        /// GetReturnCodeMessage calls the native Fenlario_GetReturnCodeString.
        /// </summary>
        public IntPtr GetReturnCodeMessage(DeviceStatus code) => Fenlario_GetReturnCodeString(code);

        public bool IsFirmwareLockEnabled(ushort deviceId) => Fenlario_IsFirmwareLockEnabled(deviceId);

        public IntPtr GetNpsUrlForApplication(string appName, string appVersion) => Fenlario_GetNpsUrlForApplication(appName, appVersion);

        public IntPtr GetNpsUrl(ushort deviceId, string appName, string appVersion) => Fenlario_GetNpsUrl(deviceId, appName, appVersion);

        public DeviceStatus ProductRegistration(ushort deviceId, IntPtr prodRegInfo) => Fenlario_ProductRegistration(deviceId, prodRegInfo);

        public DeviceStatus DownloadFirmwareUpdater(ushort deviceId, string authorizationId) => Fenlario_DownloadFirmwareUpdater(deviceId, authorizationId);

        public void Reconnect() => Fenlario_Reconnect();

        public IntPtr GetSupportedFeatures(ushort deviceId, out int count) => Fenlario_GetSupportedFeatures(deviceId, out count);

        public void FreeSupportedFeatures(IntPtr features) => Fenlario_FreeSupportedFeatures(features);

        public DeviceStatus RequestNoHangupToneNextTime(ushort deviceId) => Fenlario_RequestNoHangupToneNextTime(deviceId);

        public void FreeCharArray(IntPtr array) => Fenlario_FreeCharArray(array);

        public int GetSupportedDeviceEvents(ushort deviceId) => Fenlario_GetSupportedDeviceEvents(deviceId);

        public DeviceStatus SetSubscribedDeviceEvents(ushort deviceId, int eventMask) => Fenlario_SetSubscribedDeviceEvents(deviceId, eventMask);

        /// <summary>
        /// The v2 in this interface name and in the wrappers below it does not appear in the native
        /// entry points. GetRemoteMmiv2Types calls Fenlario_GetRemoteMmiTypes, and the others map
        /// the same way.
        /// </summary>
        public DeviceStatus GetRemoteMmiv2Types(ushort deviceId, out IntPtr types, out int count) => Fenlario_GetRemoteMmiTypes(deviceId, out types, out count);

        public void FreeRemoteMmiTypes(IntPtr types) => Fenlario_FreeRemoteMmiTypes(types);

        public DeviceStatus IsRemoteMmiv2InFocus(ushort deviceId, RemoteMmiType type, out bool isInFocus) => Fenlario_IsRemoteMmiInFocus(deviceId, type, out isInFocus);

        public DeviceStatus GetRemoteMmiv2Focus(ushort deviceId, RemoteMmiType type, RemoteMmiInput action, RemoteMmiPriority priority) => Fenlario_GetRemoteMmiFocus(deviceId, type, action, priority);

        public DeviceStatus ReleaseRemoteMmiv2Focus(ushort deviceId, RemoteMmiType type) => Fenlario_ReleaseRemoteMmiFocus(deviceId, type);

        public DeviceStatus SetRemoteMmiv2Action(ushort deviceId, RemoteMmiType type, RemoteMmiActionOutput outputAction) => Fenlario_SetRemoteMmiAction(deviceId, type, outputAction);

        public void RegisterRemoteMmiv2Callback([MarshalAs(UnmanagedType.FunctionPtr)] RemoteMmiFunc remoteMmiCallbackPointer) => Fenlario_RegisterRemoteMmiCallback(remoteMmiCallbackPointer);

        public bool PreloadDeviceInfo(string zipFileName) => Fenlario_PreloadDeviceInfo(zipFileName);

        public DeviceStatus PlayRingtone(ushort deviceId, byte level, byte type) => Fenlario_PlayRingtone(deviceId, level, type);

        /// <summary>
        /// The usage page and usage values pass through unchanged as 16-bit numbers.
        /// </summary>
        public DeviceStatus WriteHIDCommand(ushort deviceId, ushort HID_UsagePage, ushort HID_Usage, [MarshalAs(UnmanagedType.I1)] bool value) => Fenlario_WriteHIDCommand(deviceId, HID_UsagePage, HID_Usage, value);

        /// <summary>
        /// count keeps its by-reference behaviour through the wrapper, so the caller sees any value
        /// native code writes back.
        /// </summary>
        public void GetAttachedFenlarioDevices(ref int count, IntPtr deviceInfoList) => Fenlario_GetAttachedFenlarioDevices(ref count, deviceInfoList);

        public DeviceStatus GetNamedAsset(ushort deviceId, string name, out IntPtr asset) => Fenlario_GetNamedAsset(deviceId, name, out asset);

        public void FreeAsset(IntPtr asset) => Fenlario_FreeAsset(asset);

        public IntPtr GetPanics(ushort deviceId) => Fenlario_GetPanics(deviceId);

        public void FreePanicListType(IntPtr panicList) => Fenlario_FreePanicListType(panicList);

        /// <summary>
        /// The interface names spell HID in capitals where the entry points use Hid; only the
        /// extern names bind to the native exports.
        /// </summary>
        public bool IsHIDEventsFromNonFenlarioDevicesEnabled() => Fenlario_IsHidEventsFromNonFenlarioDevicesEnabled();

        public DeviceStatus SetHIDEventsFromNonFenlarioDevices([MarshalAs(UnmanagedType.I1)] bool hidEvents) => Fenlario_SetHidEventsFromNonFenlarioDevices(hidEvents);

        public bool IsStdHIDEventsFromFenlarioDevicesEnabled() => Fenlario_IsStdHidEventsFromFenlarioDevicesEnabled();

        public void SetStdHIDEventsFromFenlarioDevices([MarshalAs(UnmanagedType.I1)] bool hidEvents) => Fenlario_SetStdHidEventsFromFenlarioDevices(hidEvents);

        public void RegisterDectInfoHandler([MarshalAs(UnmanagedType.FunctionPtr)] DectInformationFunc dectInfoCallbackPointer) => Fenlario_RegisterDectInfoHandler(dectInfoCallbackPointer);

        public void FreeDectInfoStr(IntPtr dectInfo) => Fenlario_FreeDectInfoStr(dectInfo);

        /// <summary>
        /// Frees the pointer produced by GetBatteryStatus.
        /// </summary>
        public void FreeBatteryStatus(IntPtr batteryStatus) => Fenlario_FreeBatteryStatus(batteryStatus);
    }
}
