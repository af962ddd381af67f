/*
 * Presents one device, identified by DeviceId, as a managed object. Most properties query
 * Helpers.NativeProvider on every read instead of caching, and most commands pass the native
 * DeviceStatus to Helpers.CheckDeviceStatusForExceptions before returning that same status.
 * Settings, pairing lists, buttons, equalizer bands and firmware lists are delegated to
 * DeviceSettings. Where native code takes or returns structures, the methods marshal through
 * unmanaged memory and release it with the matching free call once the data has been copied out.
 * Native left-earbud notifications reach subscribers through a registered callback that re-raises
 * them on a thread-pool task.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Text;
using System.Linq;
using System.Threading.Tasks;

namespace ObmeVia
{
    partial class Device : IDevice, IBluetoothAdapter, ISettings, IConfigurableButtonEvents, IFirmwareUpdate
    {
        /// <summary>
        /// Scratch buffer for native string reads. Its Capacity of 20 is passed as the maximum
        /// length, and both ElectronicSerialNumber and FirmwareVersion overwrite it, so its text
        /// reflects whichever getter ran last.
        /// </summary>
        public StringBuilder InputStringBuilder = new StringBuilder(20);
        /// <summary>
        /// Holds the most recent callback handed to native code in the LeftEarbudStatus add
        /// accessor, which keeps that delegate reachable from this object while native code may
        /// still call it.
        /// </summary>
        private LeftEarbudFunc _leftEarbudStatusDelegate;
        /// <summary>
        /// Backing value for UseInBandRinger; it starts false and changes only through that
        /// property's setter.
        /// </summary>
        private bool _useInBandRinger = false;
        /// <summary>
        /// Written by SetBusylightState and the IsBusylightOn setter; the IsBusylightOn getter
        /// reads the native state instead of this field.
        /// </summary>
        private bool _isBusylightOn = false;

        /// <summary>
        /// Fixed false here; because the property is virtual, a derived device class can report its
        /// own value.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public virtual bool IsLyncCompliant
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Fixed false here, overridable like IsLyncCompliant.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public virtual bool IsLocked
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Returns an empty string here; a derived class can override it to supply a value.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public virtual string SerialNumber
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns an empty string here; a derived class can override it to supply a value.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public virtual string GetWarrantyEndDate
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Every native call in this class passes this id cast to UInt16, and in the default
        /// unchecked context that cast keeps only the low 16 bits. For example, an id of 65536
        /// reaches native code as 0 and 65537 reaches it as 1.
        /// </summary>
        public virtual int DeviceId { get; internal set; }

        public virtual string VariantType { get; internal set; }

        /// <summary>
        /// Read through InputStringBuilder on each get. When GetESN reports NoError, the buffer
        /// text is returned with trailing NUL characters trimmed; otherwise the result is an empty
        /// string. The setter accepts and discards its value, so assignments have no effect.
        /// </summary>
        public virtual string ElectronicSerialNumber
        {
            get
            {
                return (Helpers.NativeProvider.GetESN((UInt16)this.DeviceId, InputStringBuilder, InputStringBuilder.Capacity) == DeviceStatus.NoError)
                        ? InputStringBuilder.ToString().TrimEnd('\0')
                        : String.Empty;
            }
            internal set { }
        }

        public virtual int ProductId { get; internal set; }

        public virtual int VendorId { get; internal set; }

        public virtual string Name { get; internal set; }

        public virtual string AudioDeviceName { get; internal set; }

        /// <summary>
        /// Reads into the same InputStringBuilder as ElectronicSerialNumber, but returns the buffer
        /// text without trimming NUL characters. Any status other than NoError yields an empty
        /// string.
        /// </summary>
        public virtual string FirmwareVersion
        {
            get
            {
                return (Helpers.NativeProvider.GetFirmwareVersion((UInt16)this.DeviceId, InputStringBuilder, InputStringBuilder.Capacity) == DeviceStatus.NoError)
                        ? InputStringBuilder.ToString()
                        : String.Empty;
            }
        }

        public virtual string UsbDevicePath { get; internal set; }

        public virtual string ParentInstanceId { get; internal set; }

        /// <summary>
        /// Assigned by GetSettings and GetSettingDetails from the error code of their read, and
        /// read by GetErrorMessage to pick the native message text.
        /// </summary>
        public virtual ErrorStatus ErrorStatus { get; internal set; }

        public virtual DeviceConnectionType DeviceConnectionType { get; internal set; }

        public virtual bool HasProprietaryHidTelephonyInterface { get; internal set; }

        /// <summary>
        /// Queried from native code on every read rather than cached, as are the other capability
        /// properties here that call Helpers.NativeProvider.
        /// </summary>
        public virtual bool IsInBandRingerSupported
        {
            get
            {
                return Helpers.NativeProvider.IsRingerSupported((UInt16)this.DeviceId);
            }
        }

        public virtual bool IsOutBandRingerSupported { get; internal set; }

        /// <summary>
        /// The getter returns the cached field. The setter first passes NotSupported to
        /// Helpers.CheckDeviceStatusForExceptions, so the field is assigned only if that call
        /// returns normally.
        /// </summary>
        public virtual bool UseInBandRinger
        {
            get
            {
                return _useInBandRinger;
            }
            set
            {
                Helpers.CheckDeviceStatusForExceptions(DeviceStatus.NotSupported);
                _useInBandRinger = value;
            }
        }

        public virtual bool IsHookStateSupported
        {
            get
            {
                return Helpers.NativeProvider.IsOffHookSupported((UInt16)this.DeviceId);
            }
        }

        public virtual bool IsMicrophoneMuteSupported
        {
            get
            {
                return Helpers.NativeProvider.IsMuteSupported((UInt16)this.DeviceId);
            }
        }


        public virtual bool IsCallOnHoldSupported
        {
            get
            {
                return Helpers.NativeProvider.IsHoldSupported((UInt16)this.DeviceId);
            }
        }

        public virtual bool IsCallerIdSupported { get; internal set; }

        /// <summary>
        /// Probes support by actually fetching battery data. NoError means supported, and the
        /// native block that comes back is released at once with FreeBatteryStatus because only the
        /// status is needed. Any other status, or any exception from the native calls, yields
        /// false. The setter ignores its value.
        /// </summary>
        public virtual bool IsBatteryStatusSupported
        {
            get
            {
                bool retVal = false;
                try
                {
                    IntPtr memStruct;
                    if (Helpers.NativeProvider.GetBatteryStatus((UInt16)this.DeviceId, out memStruct) == DeviceStatus.NoError)
                    {
                        retVal = true;
                        // free the battery data passed to us previously
                        Helpers.NativeProvider.FreeBatteryStatus(memStruct);
                    }
                }
                catch { }
                return retVal;
            }
            internal set { }
        }

        public virtual bool IsLineBusySupported { get; internal set; }

        public virtual bool IsOutOfRangeSupported { get; internal set; }

        public virtual bool IsSetBusylightSupported
        {
            get
            {
                return Helpers.NativeProvider.IsBusylightSupported((UInt16)this.DeviceId);
            }
        }

        public virtual bool IsMessageWaitingSupported { get; internal set; }

        public virtual bool IsQdConnectionStateSupported { get; internal set; }

        public virtual bool IsJackConnectionStateSupported { get; internal set; }

        public virtual bool IsAudioLinkSupported
        {
            get
            {
                return Helpers.NativeProvider.IsOnlineSupported((UInt16)this.DeviceId);
            }
        }

        public virtual bool IsAudioLinkOpen { get; internal set; }

        public virtual bool IsCommunicationLinkSupported { get; internal set; }

        public virtual bool IsCommunicationLinkOpen { get; internal set; }

        public virtual bool IsMicrophoneMuted { get; internal set; }

        public virtual bool IsRinging { get; internal set; }

        public virtual bool IsOffHook { get; internal set; }

        public virtual bool IsOnHold { get; internal set; }

        public virtual bool IsLineBusy { get; internal set; }

        public virtual bool IsOutOfRange { get; internal set; }

        /// <summary>
        /// The getter asks native code for the live busylight state on each read. Values written
        /// through the setter or SetBusylightState only reach _isBusylightOn and do not change what
        /// this getter returns.
        /// </summary>
        public virtual bool IsBusylightOn
        {
            get
            {
                return Helpers.NativeProvider.GetBusylightStatus((UInt16)this.DeviceId);
            }
            internal set
            {
                _isBusylightOn = value;
            }
        }

        public virtual bool IsHeadsetDocked { get; internal set; }

        public virtual bool IsHeadsetQdConnected { get; internal set; }

        public virtual bool IsHeadsetJackConnected { get; internal set; }

        public virtual bool IsDongleDevice { get; internal set; }

        public virtual string DongleName { get; internal set; }

        public virtual string VersionNumber { get; internal set; }

        public virtual bool IsInFirmwareUpdateMode { get; internal set; }

        public virtual bool IsFactoryResetSupported
        {
            get
            {
                return Helpers.NativeProvider.IsFactoryResetSupported((UInt16)this.DeviceId);
            }
        }

        public virtual bool IsAutoPairing
        {
            get
            {
                return Helpers.NativeProvider.GetAutoPairing((UInt16)this.DeviceId);
            }
        }

        /// <summary>
        /// Decodes the native pointer as an ANSI string; a zero pointer gives null.
        /// </summary>
        public virtual string GetConnectedDeviceName
        {
            get
            {
                IntPtr ptr = Helpers.NativeProvider.GetConnectedBtDeviceName((UInt16)this.DeviceId);
                return Marshal.PtrToStringAnsi(ptr);
            }
        }

        public virtual bool IsPairingListSupported
        {
            get
            {
                return Helpers.NativeProvider.IsPairingListSupported((UInt16)this.DeviceId);
            }
        }

        public virtual bool IsButtonConfigurationSupported
        {
            get
            {
                return Helpers.NativeProvider.IsRemoteMmiSupported((UInt16)this.DeviceId);
            }
        }

        public virtual bool IsUploadRingtoneSupported
        {
            get
            {
                return Helpers.NativeProvider.IsUploadRingtoneSupported((UInt16)this.DeviceId);
            }
        }

        public virtual bool IsUploadImageSupported
        {
            get
            {
                return Helpers.NativeProvider.IsUploadImageSupported((UInt16)this.DeviceId);
            }
        }

        public virtual bool IsSetDateTimeSupported
        {
            get
            {
                return Helpers.NativeProvider.IsSetDateTimeSupported((UInt16)this.DeviceId);
            }
        }

        public virtual bool IsDeviceLogEnabled
        {
            get
            {
                return Helpers.NativeProvider.IsDeviceLogEnabled((UInt16)this.DeviceId);
            }
        }

        /// <summary>
        /// Starts from 0 and returns the code written through the native out parameter once the
        /// status has passed through Helpers.CheckDeviceStatusForExceptions. The ushort widens to
        /// int without change.
        /// </summary>
        public int GetCurrentLanguageCode
        {
            get
            {
                ushort languageCode = 0;
                Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.GetCurrentLanguageCode((UInt16)this.DeviceId, out languageCode));
                return languageCode;
            }
        }

        public bool IsLeftEarbudStatusSupported
        {
            get
            {
                return Helpers.NativeProvider.IsLeftEarbudStatusSupported((UInt16)this.DeviceId);
            }
        }

        public bool GetLeftEarbudStatus
        {
            get
            {
                return Helpers.NativeProvider.GetLeftEarbudStatus((UInt16)this.DeviceId);
            }
        }

        public event EventHandler<ButtonInputEventArgs> ButtonInput;
        public event EventHandler<BatteryChangeEventArgs> BatteryStatusChanged;
        public event EventHandler<StateChangeEventArgs> StateChanged;
        public event EventHandler DeviceRemoved;
        /// <summary>
        /// Private backing event raised by LeftEarBudStatusEvent; the public LeftEarbudStatus
        /// accessors add handlers to it and remove them from it.
        /// </summary>
        private event EventHandler<LeftEarbudStatusEventArgs> LeftEarbudStatusInput;
        /// <summary>
        /// Each add subscribes the handler, builds a fresh LeftEarbudFunc, registers it natively
        /// for this device and replaces the stored delegate, so subscribing twice registers twice.
        /// Remove only detaches the managed handler and makes no native call, so the native
        /// registration remains.
        /// </summary>
        public event EventHandler<LeftEarbudStatusEventArgs> LeftEarbudStatus
        {
            add
            {
                LeftEarbudStatusInput += value;
                _leftEarbudStatusDelegate = new LeftEarbudFunc(LeftEarBudStatusEvent);
                Helpers.NativeProvider.RegisterLeftEarbudStatus((UInt16)this.DeviceId, _leftEarbudStatusDelegate);
            }
            remove
            {
                LeftEarbudStatusInput -= value;
            }
        }

        public bool IsEqualizerSupported
        {
            get
            {
                return Helpers.NativeProvider.IsEqualizerSupported((UInt16)this.DeviceId);
            }
        }

        public bool IsEqualizerEnabled
        {
            get
            {
                return Helpers.NativeProvider.IsEqualizerEnabled((UInt16)this.DeviceId);
            }
        }

        public bool IsSettingProtectionEnabled
        {
            get
            {
                return Helpers.NativeProvider.IsSettingProtectionEnabled((UInt16)this.DeviceId);
            }
        }

        public virtual bool IsCertifiedForSkypeForBusiness
        {
            get
            {
                return Helpers.NativeProvider.IsCertifiedForSkypeForBusiness((UInt16)this.DeviceId);
            }
        }

        public virtual bool IsGnHidStdHidSupported
        {
            get
            {
                return Helpers.NativeProvider.IsGnHidStdHidSupported((UInt16)this.DeviceId);
            }
        }

        public virtual bool IsFirmwareLockEnabled
        {
            get
            {
                return Helpers.NativeProvider.IsFirmwareLockEnabled((UInt16)this.DeviceId);
            }
        }

        /// <summary>
        /// Lock and Unlock report false here, and GetFirmwareErrorDetails returns null; all three
        /// are virtual so a derived class can replace them.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public virtual bool Lock()
        {
            return false;
        }

        [ExcludeFromCodeCoverage]
        public virtual bool Unlock()
        {
            return false;
        }


        [ExcludeFromCodeCoverage]
        public virtual IFirmwareErrorDetails GetFirmwareErrorDetails()
        {
            return null;
        }

        /// <summary>
        /// Get the native error message for this device's error status
        /// </summary>
        /// <returns>returns the error message text</returns>
        public virtual string GetErrorMessage()
        {
            // Decodes the native text for the current ErrorStatus. GetSettings and
            // GetSettingDetails update that status, so calling this after them describes their
            // outcome.
            return Marshal.PtrToStringAnsi(Helpers.NativeProvider.GetErrorString(this.ErrorStatus));
        }

        /// <summary>
        /// Set on/off hook state for this device
        /// </summary>
        /// <param name="offHook">if true, set the native device to 'off hook' aka active/in-use</param>
        public virtual void SetHookState(bool offHook)
        {
            // Forwards to native SetOffHook and hands the resulting status to the checker; this
            // method does not update IsOffHook.
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.SetOffHook((UInt16)this.DeviceId, offHook));
        }

        /// <summary>
        /// Set open/closed audio link for this device
        /// </summary>
        /// <param name="linkOpen">if true, open the native device's audio link</param>
        public virtual void SetAudioLinkState(bool linkOpen)
        {
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.SetOnline((UInt16)this.DeviceId, linkOpen));
        }

        /// <summary>
        /// Set open/closed data link for this device (not available)
        /// </summary>
        /// <param name="linkOpen">if true, open the native device's data link</param>
        public virtual void SetCommunicationLinkState(bool linkOpen)
        {
            // Makes no native call: the NotSupported status goes straight to the checker. The
            // SetRinger overloads with a caller id or tone flag, SetCallerId, SetMessageWaiting,
            // GetPhoneNumber, SelectProprietaryHidTelephonyInterface and UploadRingtone follow the
            // same pattern.
            Helpers.CheckDeviceStatusForExceptions(DeviceStatus.NotSupported);
        }

        /// <summary>
        /// Sets the muted state of this device.
        /// </summary>
        /// <param name="muted">if true, mute this device</param>
        public virtual void SetMicrophoneMuted(bool muted)
        {
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.SetMute((UInt16)this.DeviceId, muted));
        }

        /// <summary>
        /// Sets the ringer state of this device.
        /// </summary>
        /// <param name="ringing">if true, cause the native device to ring</param>
        public virtual void SetRinger(bool ringing)
        {
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.SetRinger((UInt16)this.DeviceId, ringing));
        }


        /// <summary>
        /// Sets the ringer state of this device (not available)
        /// </summary>
        /// <param name="ringing">if true, cause the native device to ring</param>
        public virtual void SetRinger(bool ringing, String callerId)
        {
            Helpers.CheckDeviceStatusForExceptions(DeviceStatus.NotSupported);
        }

        /// <summary>
        /// Sets the ringer state of this device (not available)
        /// </summary>
        /// <param name="ringing">if true, cause the native device to ring</param>
        public virtual void SetRinger(bool ringing, bool noRingTone)
        {
            Helpers.CheckDeviceStatusForExceptions(DeviceStatus.NotSupported);
        }

        /// <summary>
        /// Sets the caller id of this device (not available)
        /// </summary>
        /// <param name="callerId"></param>
        public virtual void SetCallerId(String callerId)
        {
            Helpers.CheckDeviceStatusForExceptions(DeviceStatus.NotSupported);
        }

        /// <summary>
        /// Sets the on hold state of this device.
        /// </summary>
        /// <param name="onHold">if true place the device in the 'on hold' state</param>
        public virtual void SetCallOnHold(bool onHold)
        {
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.SetHold((UInt16)this.DeviceId, onHold));
        }

        /// <summary>
        /// Enable or disable the message waiting for the native device.
        /// </summary>
        /// <param name="msgWaiting">if true, turns message waiting on for this device</param>
        public virtual void SetMessageWaiting(bool msgWaiting)
        {
            Helpers.CheckDeviceStatusForExceptions(DeviceStatus.NotSupported);
        }

        /// <summary>
        /// Enable/disable busylight on the native device
        /// </summary>
        /// <param name="on">true, turns busylight on the native device</param>
        public virtual void SetBusylightState(bool on)
        {
            // The native result is read first, then the cached flag is set to the requested value
            // whatever the outcome. NotSupported is not passed to the checker, so on a device that
            // reports it the call returns quietly; every other status is checked.
            DeviceStatus status = Helpers.NativeProvider.SetBusylightStatus((UInt16)this.DeviceId, on);
            _isBusylightOn = on;
            if (status != DeviceStatus.NotSupported) Helpers.CheckDeviceStatusForExceptions(status);

        }

        /// <summary>
        /// Retrieves the latest platform supported battery information for this device.
        /// </summary>
        /// <remarks>If the device does not implement battery monitoring, then all values will be zero.
        /// Check <see cref="IsBatteryStatusSupported"/> to determine if this step is pertinant for your device</remarks>
        /// <returns>returns a structure representing current battery state</returns>
        public virtual BatteryStatus GetBatteryStatus()
        {
            // The status is checked before the pointer is used, and the native block goes directly
            // to Helpers.ExtractBatteryStatusFromNativePtr for conversion.
            IntPtr memStruct;
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.GetBatteryStatus((UInt16)this.DeviceId, out memStruct));
            return Helpers.ExtractBatteryStatusFromNativePtr(memStruct);
        }

        /// <summary>
        /// Gets the phone number sent from the connected native device, if supported.
        /// Some devices may not support or be able to respond to this query.
        /// The output parameter Id uses the enum PhoneNumberId
        /// </summary>
        /// <param name="Id"></param>
        /// <returns>string</returns>
        public virtual string GetPhoneNumber(PhoneNumberId id)
        {
            Helpers.CheckDeviceStatusForExceptions(DeviceStatus.NotSupported);
            // Reached only if the checker call above returns normally.
            return string.Empty;
        }

        /// <summary>
        /// Selects Proprietary HID Telephony interface for this devcie
        /// </summary>
        public virtual void SelectProprietaryHidTelephonyInterface()
        {
            Helpers.CheckDeviceStatusForExceptions(DeviceStatus.NotSupported);
        }

        public virtual string GetDeviceImageThumbnailPath()
        {
            // The native string is copied into a managed string before FreeString releases it;
            // reversing these two steps would read released memory. GetDeviceImagePath,
            // GetFirmwareFilePath and GetNpsUrl use the same copy-then-free order.
            IntPtr ptrPath = Helpers.NativeProvider.GetDeviceImageThumbnailPath((UInt16)this.DeviceId);
            string devPath = Marshal.PtrToStringAnsi(ptrPath);
            Helpers.NativeProvider.FreeString(ptrPath);
            return devPath;
        }

        public virtual string GetDeviceImagePath()
        {
            IntPtr ptrPath = Helpers.NativeProvider.GetDeviceImagePath((UInt16)this.DeviceId);
            string devPath = Marshal.PtrToStringAnsi(ptrPath);
            Helpers.NativeProvider.FreeString(ptrPath);
            return devPath;
        }

        public virtual void FactoryReset()
        {
            // Goes to native code without consulting IsFactoryResetSupported first; the checker
            // sees whatever status native code returns.
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.FactoryReset((UInt16)this.DeviceId));
        }

        public virtual List<ISetting> GetSettings()
        {
            ErrorStatus errCode = ErrorStatus.NoError;
            // Passes null where GetSettingDetails passes a guid. The error code reported by the
            // read replaces ErrorStatus even when it is NoError, which clears any earlier error.
            List<ISetting> returnSettings = DeviceSettings.ReadSettingsFromDevice((UInt16)DeviceId, null, ref errCode);
            ErrorStatus = errCode;
            return returnSettings;
        }

        public virtual DeviceStatus SetSettings(List<ISetting> settings)
        {
            // Unlike most commands here, the status is returned without passing through the
            // checker, so the caller must inspect it.
            return DeviceSettings.UpdateSettingsToDevice((UInt16)DeviceId, settings);
        }

        /// <summary>
        /// This is the pattern most commands below share: one native call, its status handed to the
        /// checker, then the same status returned when the checker returns normally.
        /// </summary>
        public virtual DeviceStatus ConnectDevice()
        {
            DeviceStatus ret = Helpers.NativeProvider.ConnectBtDevice((UInt16)DeviceId);
            Helpers.CheckDeviceStatusForExceptions(ret);
            return ret;
        }

        public virtual DeviceStatus ConnectDevice(MacAddress bluetoothAddress)
        {
            // Stays DeviceUnknown when no address is given, so a null address skips native code
            // but still reaches the checker with that status.
            DeviceStatus ret = DeviceStatus.DeviceUnknown;
            if (bluetoothAddress != null)
            {
                FenlarioPairedDevice fenlarioAddr = new FenlarioPairedDevice
                {
                    DeviceBTAddr = bluetoothAddress.Address,
                };
                // The address is copied into unmanaged memory sized from the struct's marshaled
                // layout, handed to native code by pointer, and freed as soon as the call returns.
                // ConnectPairedDevice, DisconnectPairedDevice and ClearPairedDevice take the same
                // steps.
                IntPtr buffer = Marshal.AllocHGlobal(Marshal.SizeOf(fenlarioAddr));
                Marshal.StructureToPtr(fenlarioAddr, buffer, false);
                ret = Helpers.NativeProvider.ConnectNewDevice((UInt16)this.DeviceId, buffer);
                Marshal.FreeHGlobal(buffer);
            }
            Helpers.CheckDeviceStatusForExceptions(ret);
            return ret;
        }

        public virtual DeviceStatus DisconnectDevice()
        {
            DeviceStatus ret = Helpers.NativeProvider.DisconnectBtDevice((UInt16)DeviceId);
            Helpers.CheckDeviceStatusForExceptions(ret);
            return ret;
        }

        public virtual DeviceStatus SetAutoPairing(bool isAuto)
        {
            DeviceStatus ret = Helpers.NativeProvider.SetAutoPairing((UInt16)DeviceId, isAuto);
            Helpers.CheckDeviceStatusForExceptions(ret);
            return ret;
        }

        public virtual DeviceStatus StartPairing()
        {
            DeviceStatus ret = Helpers.NativeProvider.SetBtPairing((UInt16)DeviceId);
            Helpers.CheckDeviceStatusForExceptions(ret);
            return ret;
        }

        public virtual DeviceStatus SearchForDevicesInPairingMode()
        {
            DeviceStatus ret = Helpers.NativeProvider.SearchNewDevices((UInt16)DeviceId);
            Helpers.CheckDeviceStatusForExceptions(ret);
            return ret;
        }

        public virtual DeviceStatus ClearPairing()
        {
            DeviceStatus ret = Helpers.NativeProvider.ClearPairingList((UInt16)DeviceId);
            Helpers.CheckDeviceStatusForExceptions(ret);
            return ret;
        }       

        /// <summary>
        /// GetPairedDevice, GetAllDevicesInPairingMode, GetConfigurableButtons, GetFailedSettings,
        /// GetLatestFirmware, GetAllFirmwares, GetMultiESN and GetRemoteMmiv2Configurations return
        /// the DeviceSettings result unchanged, with no status check in this class.
        /// </summary>
        public virtual List<IBluetoothDevice> GetPairedDevice()
        {
            return DeviceSettings.GetPairingList((UInt16)DeviceId);
        }

        public virtual DeviceStatus ConnectPairedDevice(MacAddress bluetoothAddress)
        {
            DeviceStatus ret = DeviceStatus.DeviceUnknown;
            if (bluetoothAddress != null)
            {
                FenlarioPairedDevice fenlarioAddr = new FenlarioPairedDevice
                {
                    DeviceBTAddr = bluetoothAddress.Address,
                };
                IntPtr buffer = Marshal.AllocHGlobal(Marshal.SizeOf(fenlarioAddr));
                Marshal.StructureToPtr(fenlarioAddr, buffer, false);
                ret = Helpers.NativeProvider.ConnectPairedDevice((UInt16)this.DeviceId, buffer);
                Marshal.FreeHGlobal(buffer);
            }
            Helpers.CheckDeviceStatusForExceptions(ret);
            return ret;
        }

        public virtual DeviceStatus DisconnectPairedDevice(MacAddress bluetoothAddress)
        {
            DeviceStatus ret = DeviceStatus.DeviceUnknown;
            if (bluetoothAddress != null)
            {
                FenlarioPairedDevice fenlarioAddr = new FenlarioPairedDevice
                {
                    DeviceBTAddr = bluetoothAddress.Address,
                };
                IntPtr buffer = Marshal.AllocHGlobal(Marshal.SizeOf(fenlarioAddr));
                Marshal.StructureToPtr(fenlarioAddr, buffer, false);
                ret = Helpers.NativeProvider.DisConnectPairedDevice((UInt16)this.DeviceId, buffer);
                Marshal.FreeHGlobal(buffer);
            }
            Helpers.CheckDeviceStatusForExceptions(ret);
            return ret;
        }

        public virtual DeviceStatus ClearPairedDevice(MacAddress bluetoothAddress)
        {
            DeviceStatus ret = DeviceStatus.DeviceUnknown;
            if (bluetoothAddress != null)
            {
                FenlarioPairedDevice fenlarioAddr = new FenlarioPairedDevice
                {
                    DeviceBTAddr = bluetoothAddress.Address,
                };
                IntPtr buffer = Marshal.AllocHGlobal(Marshal.SizeOf(fenlarioAddr));
                Marshal.StructureToPtr(fenlarioAddr, buffer, false);
                ret = Helpers.NativeProvider.ClearPairedDevice((UInt16)this.DeviceId, buffer);
                Marshal.FreeHGlobal(buffer);
            }
            Helpers.CheckDeviceStatusForExceptions(ret);
            return ret;
        }

        public virtual DeviceStatus StopPairing()
        {
            DeviceStatus ret = Helpers.NativeProvider.StopBtPairing((UInt16)DeviceId);
            Helpers.CheckDeviceStatusForExceptions(ret);
            return ret;
        }

        public virtual List<IBluetoothDevice> GetAllDevicesInPairingMode()
        {
            return DeviceSettings.GetAllDevicesInPairingMode((UInt16)DeviceId);
        }

        public virtual DeviceStatus SetConfigurableButtons(List<IConfigurableButton> configurableButtons)
        {
            // The true flag selects updating in DeviceSettings.UpdateOrClearButtonFocus;
            // ResetConfigurableButtons passes false with the same kind of list.
            DeviceStatus ret = DeviceSettings.UpdateOrClearButtonFocus((UInt16)DeviceId, true, configurableButtons);
            Helpers.CheckDeviceStatusForExceptions(ret);
            return ret;
        }

        public virtual DeviceStatus ResetConfigurableButtons(List<IConfigurableButton> configurableButtons)
        {
            DeviceStatus ret = DeviceSettings.UpdateOrClearButtonFocus((UInt16)DeviceId, false, configurableButtons);
            Helpers.CheckDeviceStatusForExceptions(ret);
            return ret;
        }

        public virtual List<IConfigurableButton> GetConfigurableButtons()
        {
            return DeviceSettings.ReadRemoteMmiSettings((UInt16)DeviceId);
        }

        public virtual IAudioFile GetAudioFileParametersForUpload()
        {
            // The native provider returns an IAudioFile object directly, so no pointer marshaling
            // or freeing happens here.
            return Helpers.NativeProvider.GetAudioFileParametersForUpload((UInt16)DeviceId);
        }

        public virtual DeviceStatus UploadRingtone(String fileName)
        {
            Helpers.CheckDeviceStatusForExceptions(DeviceStatus.NotSupported);
            return DeviceStatus.NotSupported;
        }

        public virtual DeviceStatus UploadWavRingtone(String fileName)
        {
            DeviceStatus ret = Helpers.NativeProvider.UploadWavRingtone((UInt16)DeviceId, fileName);
            Helpers.CheckDeviceStatusForExceptions(ret);
            return ret;
        }

        public virtual DeviceStatus UploadImage(String fileName)
        {
            DeviceStatus ret = Helpers.NativeProvider.UploadImage((UInt16)DeviceId, fileName);
            Helpers.CheckDeviceStatusForExceptions(ret);
            return ret;
        }

        public virtual DeviceStatus SetWizardMode(WizardMode wizardMode)
        {
            // The enum's integer value travels as a pointer-sized integer rather than as an
            // address. GetWizardMode reverses this by reading the out pointer's value with ToInt32
            // and casting it back to WizardMode, and GetSecureConnectionMode decodes its mode the
            // same way.
            DeviceStatus ret = Helpers.NativeProvider.SetWizardMode((UInt16)this.DeviceId, new IntPtr((int)wizardMode));
            Helpers.CheckDeviceStatusForExceptions(ret);
            return ret;
        }

        public virtual WizardMode GetWizardMode()
        {
            IntPtr mode = IntPtr.Zero;
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.GetWizardMode((UInt16)this.DeviceId, out mode));
            return (WizardMode)mode.ToInt32();
        }

        public virtual SecureConnectionMode GetSecureConnectionMode()
        {
            IntPtr mode = IntPtr.Zero;
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.GetSecureConnectionMode((UInt16)this.DeviceId, out mode));
            return (SecureConnectionMode)mode.ToInt32();
        }


        public virtual DeviceStatus SetDateTime(DateTime dateTime)
        {
            IntPtr memStruct = IntPtr.Zero;
            // Following the inline notes, a month of 12 becomes mon 11 and a year of 2024 becomes
            // 124. wday takes DayOfWeek's numeric value, from 0 for Sunday through 6 for Saturday.
            // Milliseconds and the DateTime Kind are not carried over.
            Timedate date = new Timedate
            {
                mon = dateTime.Month - 1,    // DateTime month is 1-12 while TimeDate month is 0-11
                mday = dateTime.Day,
                year = dateTime.Year - 1900, // DateTime year is AD (2017) while TimeDate year is since 1900
                hour = dateTime.Hour,
                min = dateTime.Minute,
                sec = dateTime.Second,
                wday = Convert.ToInt32(dateTime.DayOfWeek)
            };
            // The struct is marshaled into unmanaged memory for the native call and freed before
            // the status is checked, so the memory is already released whatever the checker does
            // with a failure status.
            memStruct = Marshal.AllocHGlobal(Marshal.SizeOf(date));
            Marshal.StructureToPtr(date, memStruct, false);
            DeviceStatus retVal = Helpers.NativeProvider.SetDateTime((UInt16)DeviceId, memStruct);
            Marshal.FreeHGlobal(memStruct);

            Helpers.CheckDeviceStatusForExceptions(retVal);
            return retVal;
        }

        public virtual DeviceStatus SetTimestamp(DateTime dateTime)
        {
            // The Unix time from Helpers.ToUnixTime travels as the pointer's integer value, not as
            // an address. GetTimestamp reads it back with ToInt32 and converts it through
            // Helpers.FromUnixTime.
            IntPtr passPtr = new IntPtr(Helpers.ToUnixTime(dateTime));
            DeviceStatus retVal = Helpers.NativeProvider.SetTimestamp((UInt16)DeviceId, passPtr);
            Helpers.CheckDeviceStatusForExceptions(retVal);
            return retVal;
        }

        public virtual DateTime GetTimestamp()
        {
            IntPtr timeStamp = IntPtr.Zero;
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.GetTimestamp((UInt16)DeviceId, out timeStamp));
            return Helpers.FromUnixTime(timeStamp.ToInt32());
        }

        public virtual List<IFailedSetting> GetFailedSettings()
        {
            return DeviceSettings.GetFailedSettingNames((UInt16)DeviceId);
        }

        public virtual bool IsFirmwareAvailableForUpdate(string authorizationKey)
        {
            bool available = false;
            // The switch maps the native answer onto a boolean. FirmwareUpToDate gives false and
            // FirmwareAvailable gives true; any other status goes to the checker, and the result
            // stays false if the checker returns.
            DeviceStatus update = Helpers.NativeProvider.CheckForFirmwareUpdate((UInt16)DeviceId, authorizationKey);
            switch (update)
            {
                case DeviceStatus.FirmwareUpToDate:
                    break;
                case DeviceStatus.FirmwareAvailable:
                    available = true;
                    break;
                default:
                    Helpers.CheckDeviceStatusForExceptions(update);
                    break;
            }
            return available;
        }

        public virtual IFirmware GetLatestFirmware(string authorizationKey)
        {
            return DeviceSettings.GetLatestFirmware((UInt16)DeviceId, authorizationKey);
        }

        public virtual List<IFirmware> GetAllFirmwares(string authorizationKey)
        {
            return DeviceSettings.GetAllFirmwares((UInt16)DeviceId, authorizationKey);
        }

        public virtual string GetFirmwareFilePath(string version)
        {
            // version is passed through to native code, and the returned path text is copied
            // before FreeString releases it.
            IntPtr ptrPath = Helpers.NativeProvider.GetFirmwareFilePath((UInt16)DeviceId, version);
            string Path = Marshal.PtrToStringAnsi(ptrPath);
            Helpers.NativeProvider.FreeString(ptrPath);
            return Path;
        }

        public virtual DeviceStatus DownloadFirmware(string version, string authorizationKey)
        {
            DeviceStatus status = Helpers.NativeProvider.DownloadFirmware((UInt16)DeviceId, version, authorizationKey);
            // ReturnAsync is returned to the caller without reaching the checker, while every
            // other status is checked; DownloadFirmwareUpdater handles its status the same way.
            if (status != DeviceStatus.ReturnAsync) Helpers.CheckDeviceStatusForExceptions(status);
            return status;
        }

        public virtual DeviceStatus UpdateDevice(string filePath)
        {
            DeviceStatus status = Helpers.NativeProvider.UpdateFirmware((UInt16)DeviceId, filePath);
            // Only these two statuses bypass the checker, so the caller can react to them through
            // the return value; every other status, NoError included, goes to the checker.
            switch (status)
            {
                case DeviceStatus.FileNotAccessible:
                case DeviceStatus.FirmwareUpdaterApplicationNotAvailable:
                    {
                        // explicitly return status
                        break;
                    }
                default:
                    {
                        // throw exception for status
                        Helpers.CheckDeviceStatusForExceptions(status);
                        break;
                    }
            }
            return status;
        }

        public virtual DeviceStatus CancelUpdate()
        {
            DeviceStatus status = Helpers.NativeProvider.CancelFirmwareDownload((UInt16)DeviceId);
            Helpers.CheckDeviceStatusForExceptions(status);
            return status;
        }

        public virtual DeviceStatus DeviceLoggingConfiguration(bool enable)
        {
            DeviceStatus ret = Helpers.NativeProvider.ConfigureDeviceLogging((UInt16)DeviceId, enable);
            Helpers.CheckDeviceStatusForExceptions(ret);
            return ret;
        }

        public virtual List<IElectronicSerialNumber> GetMultiESN()
        {
            return DeviceSettings.GetMultiESN((UInt16)DeviceId);
        }

        private void LeftEarBudStatusEvent(UInt16 deviceId, bool value)
        {
            // Native code invokes this through the registered LeftEarbudFunc. It starts the
            // asynchronous dispatch and returns without waiting for handlers.
            ProcessLeftEarBudStatusAsync(deviceId, value);
        }

        /// <summary>
        /// Because of the await on Task.Run, control goes back to the native caller at once while
        /// subscribers run on a thread-pool thread. The handler list is read inside the task, so
        /// subscriptions changed before the task runs are honored, and with no subscribers nothing
        /// is raised.
        /// </summary>
        private async void ProcessLeftEarBudStatusAsync(UInt16 deviceId, bool value)
        {
            //Return to caller before calling.
            await Task.Run(() =>
            {
                int localDeviceId = deviceId;
                LeftEarbudStatusInput?.Invoke(this, new LeftEarbudStatusEventArgs()
                {
                    DeviceId = localDeviceId,
                    Value = value
                });
            });
        }
        public DeviceStatus EnableEqualizer(bool value)
        {
            DeviceStatus ret = Helpers.NativeProvider.EnableEqualizer((UInt16)DeviceId, value);
            Helpers.CheckDeviceStatusForExceptions(ret);
            return ret;
        }

        /// <summary>
        /// This function is used to return the device equalizer info.
        /// </summary>
        /// <param name="bands"> The upper limit returned bands</param>
        /// <returns>Returns the list of equalizerBands and updates nbands
        /// with the remaining bands</returns>
        public List<IEqualizerBand> GetEqualizerParameters(ref int bands)
        {
            return DeviceSettings.GetEqualizerParameters((UInt16)DeviceId, ref bands);
        }

        /// <summary>
        /// This function is used to set the device equalizer Info
        /// </summary>
        /// <param name="bands">An array with max length of 8 and the values has to be between -12 and 12.</param>
        /// <param name="nbands">Length of the array bands.It has to be minimum 4 and maximum 8.</param>
        /// <returns>DeviceStatus</returns>
        public DeviceStatus SetEqualizerParameters(float[] bands, int nbands)
        {
            DeviceStatus ret;

            // bands and nbands go to DeviceSettings unchanged; this method itself performs no
            // range checks on either value.
            ret = DeviceSettings.SetEqualizerParameters((UInt16)DeviceId, bands, nbands);
            Helpers.CheckDeviceStatusForExceptions(ret);
            return ret;
        }

        public virtual List<ISetting> GetSettingDetails(string guid)
        {
            ErrorStatus errCode = ErrorStatus.NoError;
            // Works like GetSettings but passes guid to the read, and likewise overwrites
            // ErrorStatus with the read's error code.
            List<ISetting> returnSettings = DeviceSettings.ReadSettingsFromDevice((UInt16)DeviceId, guid, ref errCode);
            ErrorStatus = errCode;
            return returnSettings;
        }

        public HidState GetHidWorkingState()
        {
            HidState state;
            // Being an out parameter, state is always assigned by the native call, even when the
            // status signals failure; it is returned only if the checker returns normally.
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.GetHidWorkingState((UInt16)DeviceId, out state));
            return state;
        }

        public DeviceStatus SetHidWorkingState(HidState state)
        {
            DeviceStatus ret = Helpers.NativeProvider.SetHidWorkingState((UInt16)DeviceId, state);
            Helpers.CheckDeviceStatusForExceptions(ret);
            return ret;
        }

        /// <summary>
        /// Queries one feature per native call; GetSupportedFeatures fetches the whole list at
        /// once.
        /// </summary>
        public bool IsFeatureSupported(DeviceFeature feature)
        {
            return Helpers.NativeProvider.IsFeatureSupported((UInt16)DeviceId, feature);
        }

        public string GetNpsUrl(string appName, string appVersion)
        {
            // appName and appVersion are passed to native code, and the URL text is copied before
            // FreeString releases it.
            IntPtr ptrUrl = Helpers.NativeProvider.GetNpsUrl((UInt16)DeviceId, appName, appVersion);
            string url = Marshal.PtrToStringAnsi(ptrUrl);
            Helpers.NativeProvider.FreeString(ptrUrl);
            return url;
        }

        public DeviceStatus ProductRegistration(ProductRegistrationInfo prodRegInfo)
        {
            // Stays DeviceUnknown when prodRegInfo is null; that value is then returned without
            // any native call or checker call.
            DeviceStatus _status = DeviceStatus.DeviceUnknown;
            IntPtr _info = IntPtr.Zero;
            // Any exception in this block, including one raised by the checker for a failure
            // status, is swallowed and the last native status is returned instead. The finally
            // frees the unmanaged block on every path; on the null path _info is still
            // IntPtr.Zero.
            try
            {
                if (prodRegInfo != null)
                {
                    // Copies each managed field into the interop struct so that it can be
                    // marshaled as a single block.
                    ProductRegistration products = new ProductRegistration
                    {
                        FirstName = prodRegInfo.FirstName,
                        LastName = prodRegInfo.LastName,
                        Email = prodRegInfo.Email,
                        Country = prodRegInfo.Country,
                        AppVersion = prodRegInfo.AppVersion,
                        OsName = prodRegInfo.OsName,
                        OsVersion = prodRegInfo.OsVersion,
                        Locale = prodRegInfo.Locale,
                        MarketingConsent = prodRegInfo.MarketingConsent
                    };

                    _info = Marshal.AllocHGlobal(Marshal.SizeOf(products));
                    Marshal.StructureToPtr(products, _info, false);

                    _status = Helpers.NativeProvider.ProductRegistration((UInt16)DeviceId, _info);
                    Helpers.CheckDeviceStatusForExceptions(_status);
                }
                return _status;
            }
            catch { return _status; }
            finally
            {
                Marshal.FreeHGlobal(_info);
            }
        }

        public DeviceStatus DownloadFirmwareUpdater(String authorizationId)
        {
            DeviceStatus status = Helpers.NativeProvider.DownloadFirmwareUpdater((UInt16)DeviceId, authorizationId);
            if (status != DeviceStatus.ReturnAsync) Helpers.CheckDeviceStatusForExceptions(status);
            return status;
        }

        public DeviceFeature[] GetSupportedFeatures()
        {
            DeviceFeature[] returnFeatures = null;
            int deviceFeaturesCount = 0;
            // featuresPtr points to a native array of int codes, and deviceFeaturesCount gives its
            // length. A zero pointer, or a count of 0 or less, makes the method return null rather
            // than an empty array.
            var featuresPtr = Helpers.NativeProvider.GetSupportedFeatures((UInt16)DeviceId, out deviceFeaturesCount);
            if (featuresPtr != IntPtr.Zero && deviceFeaturesCount > 0)
            {
                returnFeatures = new DeviceFeature[deviceFeaturesCount];
                try
                {
                    // For a count of 3, three ints are copied from the native block and each is
                    // cast to DeviceFeature in order. Codes that match no DeviceFeature member are
                    // kept as their raw numeric values.
                    int[] featureCodes = new int[deviceFeaturesCount];
                    Marshal.Copy(featuresPtr, featureCodes, 0, deviceFeaturesCount);
                    for (int i = 0; i < featureCodes.Length; i++)
                    {
                        returnFeatures[i] = (DeviceFeature)featureCodes[i];
                    }
                }
                catch { }
                finally
                {
                    // The native array is released after copying whether or not the copy
                    // succeeded. If copying throws, the array already created is still returned,
                    // with any unfilled elements left at 0.
                    Helpers.NativeProvider.FreeSupportedFeatures(featuresPtr);
                }
            }
            return returnFeatures;
        }

        public DeviceStatus RequestNoHangupToneNextTime()
        {
            DeviceStatus retVal = Helpers.NativeProvider.RequestNoHangupToneNextTime((UInt16)DeviceId);
            Helpers.CheckDeviceStatusForExceptions(retVal);
            return retVal;
        }

        public int GetSupportedDeviceEvents()
        {
            // Returns the native result as-is, with no status check.
            return Helpers.NativeProvider.GetSupportedDeviceEvents((UInt16)DeviceId);
        }

        public DeviceStatus SetSubscribedDeviceEvents(int eventMask)
        {
            DeviceStatus retVal = Helpers.NativeProvider.SetSubscribedDeviceEvents((UInt16)DeviceId, eventMask);
            Helpers.CheckDeviceStatusForExceptions(retVal);
            return retVal;
        }

        public List<IRemoteMmiv2Configuration> GetRemoteMmiv2Configurations()
        {
            return DeviceSettings.ReadRemoteMmiV2Settings((UInt16)DeviceId);
        }

        public bool IsRemoteMmiv2InFocus(RemoteMmiType type)
        {
            bool isInFocus;
            // isInFocus is assigned through the native out parameter and returned only after the
            // checker returns normally.
            Helpers.CheckDeviceStatusForExceptions(Helpers.NativeProvider.IsRemoteMmiv2InFocus((UInt16)DeviceId, type, out isInFocus));
            return isInFocus;
        }

        /// <summary>
        /// Set the focus for this instance on given remote type with given actions.
        ///  An action input to an undefined type will not cause the device to release focus.
        /// </summary>
        /// <param name="type">Target type of focus configuration</param>
        /// <param name="actions">Actions to focus. </param>
        /// <param name="priority">The priority preference in offline use cases</param>
        /// <see cref="RemoteMmiPriority"/>
        public DeviceStatus GetRemoteMmiv2Focus(RemoteMmiType type, List<RemoteMmiInput> actions, RemoteMmiPriority priority)
        {
            // Starts from MMI_ACTION_NONE and ORs every listed action into one value. Listing an
            // action twice therefore has the same effect as listing it once, and an empty list
            // sends MMI_ACTION_NONE. A null list throws at the foreach before any native call.
            RemoteMmiInput action = RemoteMmiInput.MMI_ACTION_NONE;

            foreach (var itemAction in actions)
            {
                action = action | itemAction;
            }
            DeviceStatus retVal = Helpers.NativeProvider.GetRemoteMmiv2Focus((UInt16)DeviceId, type, action, priority);
            Helpers.CheckDeviceStatusForExceptions(retVal);
            return retVal;
        }

        public DeviceStatus ReleaseRemoteMmiv2Focus(RemoteMmiType type)
        {
            DeviceStatus retVal = Helpers.NativeProvider.ReleaseRemoteMmiv2Focus((UInt16)DeviceId, type);
            Helpers.CheckDeviceStatusForExceptions(retVal);
            return retVal;
        }

        public DeviceStatus SetRemoteMmiv2Action(RemoteMmiType type, RemoteMmiActionOutputInfo outputAction)
        {
            // Copies the color components and the sequence from the public info object into the
            // interop struct that native code receives.
            RemoteMmiActionOutput output = new RemoteMmiActionOutput
            {
                Red = outputAction.Red,
                Green = outputAction.Green,
                Blue = outputAction.Blue,
                Sequence = outputAction.Sequence
            };

            DeviceStatus retVal = Helpers.NativeProvider.SetRemoteMmiv2Action((UInt16)DeviceId, type, output);
            Helpers.CheckDeviceStatusForExceptions(retVal);
            return retVal;
        }

        /// <summary>
        /// level and type are forwarded unchanged; this method checks neither against any range.
        /// </summary>
        public DeviceStatus PlayRingtone(byte level, byte type)
        {
            DeviceStatus retVal = Helpers.NativeProvider.PlayRingtone((UInt16)DeviceId, level, type);
            Helpers.CheckDeviceStatusForExceptions(retVal);
            return retVal;
        }

        /// <summary>
        /// Sends one boolean value for the given usage page and usage pair straight to native code,
        /// with no validation here.
        /// </summary>
        public DeviceStatus WriteHIDCommand(UInt16 usagePage, UInt16 usage, bool value)
        {
            DeviceStatus retVal = Helpers.NativeProvider.WriteHIDCommand((UInt16)DeviceId, usagePage, usage, value);
            Helpers.CheckDeviceStatusForExceptions(retVal);
            return retVal;
        }

        public INamedAsset GetNamedAsset(string name)
        {
            IntPtr memStruct = IntPtr.Zero;
            DeviceStatus ret = DeviceStatus.DeviceUnknown;
            INamedAsset _NamedAsset = null;

            try
            {
                // memStruct receives one native block describing the asset. Its Metadata and
                // Elements fields point to contiguous arrays of CAssetMetadata and CAssetElement
                // entries.
                ret = Helpers.NativeProvider.GetNamedAsset((UInt16)DeviceId, name, out memStruct);
                if (memStruct != IntPtr.Zero && ret == DeviceStatus.NoError)
                {
                    NamedAsset nAsset = new NamedAsset();
                    CNamedAsset cTypedAsset = Marshal.PtrToStructure<CNamedAsset>(memStruct);
                    CAssetMetadata[] metadataCs = null;
                    CAssetElement[] elementCs = null;
                    // Dictionaries are created only for counts above 0, so an asset without
                    // metadata or without elements leaves the matching dictionary null rather than
                    // empty.
                    if (cTypedAsset.MetadataCount > 0)
                    {
                        metadataCs = new CAssetMetadata[cTypedAsset.MetadataCount];
                        nAsset.AssetMetaData = new Dictionary<string, string>();
                    }
                    if (cTypedAsset.ElementCount > 0)
                    {
                        elementCs = new CAssetElement[cTypedAsset.ElementCount];
                        nAsset.AssetElement = new Dictionary<string, string>();
                    }
                    int metadataSize = Marshal.SizeOf<CAssetMetadata>();
                    int elementSize = Marshal.SizeOf<CAssetElement>();

                    // Walks the metadata array by reading one entry at the current pointer and
                    // then advancing the pointer by the marshaled entry size. With MetadataCount
                    // 3, the reads fall at the start, the start plus one size, and the start plus
                    // two sizes. The advance uses 64-bit arithmetic in a 64-bit process and 32-bit
                    // otherwise, and it changes only the local struct copy, not native memory.
                    for (int count = 0; count < cTypedAsset.MetadataCount; count++)
                    {
                        metadataCs[count] = Marshal.PtrToStructure<CAssetMetadata>(cTypedAsset.Metadata);
                        string Name = Marshal.PtrToStringAnsi(metadataCs[count].Name);
                        string Value = Marshal.PtrToStringAnsi(metadataCs[count].Value);
                        // Dictionary.Add throws on a repeated name. The catch below absorbs that,
                        // and because _NamedAsset is assigned only after both loops finish, the
                        // method then returns null.
                        nAsset.AssetMetaData.Add(Name, Value);
                        if (Environment.Is64BitProcess)
                        {
                            cTypedAsset.Metadata = new IntPtr(cTypedAsset.Metadata.ToInt64() + metadataSize);
                        }
                        else
                        {
                            cTypedAsset.Metadata = cTypedAsset.Metadata.ToInt32() + metadataSize;
                        }
                    }

                    for (int k = 0; k < cTypedAsset.ElementCount; k++)
                    {
                        elementCs[k] = Marshal.PtrToStructure<CAssetElement>(cTypedAsset.Elements);
                        string Url = Marshal.PtrToStringAnsi(elementCs[k].Url);
                        string Mime = Marshal.PtrToStringAnsi(elementCs[k].Mime);
                        // A repeated URL takes the same path as a repeated metadata name: the
                        // exception is absorbed and the method returns null.
                        nAsset.AssetElement.Add(Url, Mime);
                        if (Environment.Is64BitProcess)
                        {
                            cTypedAsset.Elements = new IntPtr(cTypedAsset.Elements.ToInt64() + elementSize);
                        }
                        else
                        {
                            cTypedAsset.Elements = cTypedAsset.Elements.ToInt32() + elementSize;
                        }
                    }
                    _NamedAsset = nAsset;
                }
            }
            catch { }
            finally
            {
                // Runs on every path, including when memStruct is still IntPtr.Zero. By this point
                // every string has already been copied into managed dictionaries.
                Helpers.NativeProvider.FreeAsset(memStruct);
            }
            // The status is checked only after the native block has been freed. A NoError status
            // combined with a failed parse still returns null.
            Helpers.CheckDeviceStatusForExceptions(ret);
            return _NamedAsset;
        }

        public List<byte[]> GetPanics()
        {
            // The list is created up front, so the method returns an empty list rather than null
            // when native code yields no panic data or reading fails at the first entry.
            List<byte[]> codes = new List<byte[]>();
            IntPtr memStruct = IntPtr.Zero;
            try
            {
                memStruct = Helpers.NativeProvider.GetPanics((UInt16)DeviceId);
                if (memStruct != IntPtr.Zero)
                {
                    // The header gives EntriesNo and a pointer to a contiguous array of
                    // PanicListDevType entries. Each PanicCode is added in array order, and the
                    // pointer advances by the entry size, as in GetNamedAsset.
                    PanicListType panicData = Marshal.PtrToStructure<PanicListType>(memStruct);
                    int panicListSize = Marshal.SizeOf<PanicListDevType>();
                    for (int i = 0; i < Convert.ToInt32(panicData.EntriesNo); i++)
                    {
                        codes.Add(Marshal.PtrToStructure<PanicListDevType>(panicData.PanicList).PanicCode);
                        if (Environment.Is64BitProcess)
                        {
                            panicData.PanicList = new IntPtr(panicData.PanicList.ToInt64() + panicListSize);
                        }
                        else
                        {
                            panicData.PanicList = panicData.PanicList.ToInt32() + panicListSize;
                        }
                    }
                }
            }
            catch { }
            finally
            {
                // Any exception stops the walk but keeps the codes collected so far. The native
                // list is freed on every path, including when memStruct is still zero.
                Helpers.NativeProvider.FreePanicListType(memStruct);
            }
            return codes;
        }
    }
}
