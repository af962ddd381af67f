/*
 * Declares the data types, enums, native interop structs, callback delegates and public interfaces
 * of a device SDK, along with ServiceFactory, the one class here that has behavior.
 * ServiceFactory's constructors install an INativeProvider into the type-level
 * Helpers.NativeProvider. SetClientId, SetConfigurationParameters and DetectNonFenlarioDevice then
 * collect values that CreateDeviceService hands to each new DeviceService. The internal structs
 * use sequential or explicit layout, one-byte booleans and ANSI string pointers to fix their shape
 * in memory; nested arrays and many strings stay as IntPtr, which the marshaller does not follow.
 * The Cdecl delegates are the signatures native code calls back through, and several event-args
 * classes carry the same values to managed handlers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;

namespace ObmeVia {
    /// <summary>
    /// Argument type for IDevice.ProductRegistration. It has plain settable properties with no
    /// checks, so any string may be null or empty, and MarketingConsent is false unless set.
    /// </summary>
    public class ProductRegistrationInfo {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Country { get; set; }
        public string AppVersion { get; set; }
        public string OsName { get; set; }
        public string OsVersion { get; set; }
        public string Locale { get; set; }
        public bool MarketingConsent { get; set; }
    }
}

namespace ObmeVia {
    /// <summary>
    /// Holds the same values as the parameters of ButtonInDataRawHidFunc, with the UInt16 device id
    /// widened to int. The setters are internal, so only code in this assembly fills it and
    /// handlers can only read it.
    /// </summary>
    public class RawButtonInputEventArgs : EventArgs {
        public int DeviceId { get; internal set; }
        public UInt16 Usage { get; internal set; }
        public UInt16 UsagePage { get; internal set; }
        /// <summary>
        /// Unlike the plain bool of the delegate, this is nullable, so a handler must check
        /// HasValue before using it.
        /// </summary>
        public bool? Value { get; internal set; }
    }
}

namespace ObmeVia {
    /// <summary>
    /// Argument to IConfigurableButtonEvents.SetRemoteMmiv2Action. Each colour channel is a byte,
    /// so it ranges from 0 to 255.
    /// </summary>
    public class RemoteMmiActionOutputInfo {
        public byte Red { get; set; }
        public byte Green { get; set; }
        public byte Blue { get; set; }
        public RemoteMmiSequence Sequence { get; set; }
    }
}

namespace ObmeVia {
    /// <summary>
    /// Item type of the list from GetRemoteMmiv2Configurations. The three dictionaries map int keys
    /// to string names and are null until assigned. Only this assembly can set Name and
    /// RemoteMmiOutputs, while any caller can replace Type and the dictionaries.
    /// </summary>
    public class RemoteMmiv2Configuration : IRemoteMmiv2Configuration {
        public int Type { get; set; }
        public string Name { get; internal set; }
        public Dictionary<int, string> RemoteMmiPriority { get; set; }
        public Dictionary<int, string> RemoteMmiSequence { get; set; }
        public Dictionary<int, string> RemoteMmiInputs { get; set; }
        public List<string> RemoteMmiOutputs { get; internal set; }
    }
}

namespace ObmeVia {
    /// <summary>
    /// Pairs a device id with a RemoteMmiType and a RemoteMmiInput; only code in this assembly sets
    /// these values.
    /// </summary>
    public class RemoteMmiv2EventArgs : EventArgs {
        public int DeviceId { get; internal set; }
        public RemoteMmiType Type { get; internal set; }
        public RemoteMmiInput Action { get; internal set; }
    }
}

namespace ObmeVia {
    /// <summary>
    /// Setters only store values, without validating or copying them; the values are read when
    /// CreateDeviceService runs.
    /// </summary>
    public class ServiceFactory : IServiceFactory {
        private string clientId;
        private IConfigurationParams initConfigParams;

        /// <summary>
        /// Defaults to false. It is passed by value at creation, so changing it later leaves
        /// services that were already created unchanged.
        /// </summary>
        public bool DetectNonFenlarioDevice { get; set; }

        /// <summary>
        /// Assigns Helpers.NativeProvider through the type name, so the value is shared.
        /// Constructing a second factory replaces the provider for all code that reads it
        /// afterwards.
        /// </summary>
        public ServiceFactory() {
            Helpers.NativeProvider = new Native();
        }
        /// <summary>
        /// Works like the public constructor but accepts any INativeProvider in place of Native.
        /// Because it is internal, only this assembly can call it.
        /// </summary>
        internal ServiceFactory(INativeProvider native) {
            Helpers.NativeProvider = native;
        }

        /// <summary>
        /// The value is stored as given, even if it is null or empty. Reassigning it later does not
        /// change services that were already created, because each took the string held at its
        /// creation.
        /// </summary>
        public void SetClientId(string applicationId) {
            this.clientId = applicationId;
        }

        /// <summary>
        /// Only the reference is kept and the object is not copied, so changes made to it before
        /// CreateDeviceService runs are seen by that call.
        /// </summary>
        public void SetConfigurationParameters(IConfigurationParams configParams) {
            initConfigParams = configParams;
        }

        /// <summary>
        /// Each call builds a new DeviceService from the client id, configuration and
        /// DetectNonFenlarioDevice values as they are at that moment; either of the first two may
        /// be null if never set.
        /// </summary>
        public IDeviceService CreateDeviceService() {
            return new DeviceService(clientId, initConfigParams, DetectNonFenlarioDevice);
        }

        /// <summary>
        /// Uses none of the factory's stored settings and returns a new instance on every call.
        /// </summary>
        public IIntegrationService CreateIntegrationService() {
            return new IntegrationService();
        }
    }
}

namespace ObmeVia {
    /// <summary>
    /// Assembly-internal implementation of ISetting. CurrentValue is a string whatever
    /// SettingDataType says, so a Byte or Bool setting holds its value as text. Only this assembly
    /// can set Guid.
    /// </summary>
    internal class Setting : ISetting {
        public string Guid { get; internal set; }
        public string SettingName { get; set; }
        public string HelpText { get; set; }
        public ControlType ControlType { get; set; }
        public DataType SettingDataType { get; set; }
        public string GroupName { get; set; }
        public string GroupHelpText { get; set; }
        public bool IsDeviceRestartRequired { get; set; }
        public bool IsWirelessConnected { get; set; }
        public bool IsPcSetting { get; set; }
        public bool IsDepedentSettingSupported { get; set; }
        /// <summary>
        /// Null until assigned. Nothing here keeps it consistent with ControlType or CurrentValue.
        /// </summary>
        public List<ISettingValues> SettingValues { get; set; }
        public string CurrentValue { get; set; }
        public bool IsValidationSupported { get; set; }
        /// <summary>
        /// Set independently of IsValidationSupported, so it may be null while the flag is true, or
        /// set while the flag is false.
        /// </summary>
        public IValidations ValidationRules { get; set; }
        public bool IsSettingProtected { get; set; }
        public bool IsSettingProtectionEnabled { get; set; }
    }
}

namespace ObmeVia {
    /// <summary>
    /// One choice of a setting: an int Key with its string Value. DependentCount and
    /// DependencySettings are separate properties, and nothing here keeps the count equal to the
    /// list length.
    /// </summary>
    internal class SettingValues : ISettingValues {
        public int Key { get; set; }
        public string Value { get; set; }
        public int DependentCount { get; set; }
        public List<IDependencySetting> DependencySettings { get; set; }
    }
}

namespace ObmeVia {
    /// <summary>
    /// Unlike the other event-args types here, both setters are public, so any caller can build or
    /// change an instance.
    /// </summary>
    public class StateChangeEventArgs : EventArgs {
        public StateId State { get; set; }
        public bool Value { get; set; }
    }
}

namespace ObmeVia {
    /// <summary>
    /// Holds the same values as the parameters of ButtonInDataTranslatedFunc, with the device id
    /// widened from UInt16 to int and the button state made nullable.
    /// </summary>
    public class TranslatedButtonInputEventArgs : EventArgs {
        public int DeviceId { get; internal set; }
        public ButtonId ButtonId { get; internal set; }
        public bool? Value { get; internal set; }
    }
}

namespace ObmeVia {
    /// <summary>
    /// Nothing checks that MinLength is at most MaxLength or that RegexExp is a valid pattern. Both
    /// lengths default to 0.
    /// </summary>
    internal class Validations : IValidations {
        public int MinLength { get; set; }
        public int MaxLength { get; set; }
        public string RegexExp { get; set; }
        public string ErrorMessage { get; set; }
    }
}

namespace ObmeVia
{
    /// <summary>
    /// Only the first value is explicit and the rest count up from it, giving WAV 1, ULAW 2, SBC 3
    /// and G72 4. Reordering the members changes those numbers.
    /// </summary>
    public enum AUDIO_FILE_FORMAT
    {
        AUDIO_FILE_FORMAT_NOT_USED = 0,
        AUDIO_FILE_FORMAT_WAV_UNCOMPRESSED,
        AUDIO_FILE_FORMAT_ULAW_COMPRESSED,
        AUDIO_FILE_FORMAT_SBC_COMPRESSED,
        AUDIO_FILE_FORMAT_G72_COMPRESSED
    };
}

namespace ObmeVia {
    /// <summary>
    /// Has no explicit values, so the members run from AVRCPPlay at 0 to AVRCPNext at 5.
    /// </summary>
    public enum AVRCPCommand
    {
        AVRCPPlay,
        AVRCPPause,
        AVRCPStop,
        AVRCPToggle,
        AVRCPPrevious,
        AVRCPNext
    };
}

namespace ObmeVia
{
    /// <summary>
    /// Used as a four-byte int field inside BatteryStatusType and BatteryStatusUnitType. UNKNOWN is
    /// 0 and MAIN is 1, counting up to CRADLE_BATTERY at 5.
    /// </summary>
    public enum BatteryComponent
    {
        UNKNOWN = 0,
        MAIN,
        COMBINED,
        RIGHT,
        LEFT,
        CRADLE_BATTERY,
    };

    /// <summary>
    /// Sequential layout fixes the field order in memory. With one-byte bools, LevelInPercent sits
    /// at 0, Charging at 1 and BatteryLow at 2, followed by a pad byte. Component is at 4 and
    /// ExtraUnitsCount at 8. ExtraUnits is at 16 in a 64-bit process, for 24 bytes in all, or at 12
    /// in a 32-bit one, for 16 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal struct BatteryStatusType
    {
        /// <summary>
        /// A byte allows 0 to 255, and nothing here limits the value to 100.
        /// </summary>
        public byte LevelInPercent;
        /// <summary>
        /// I1 marshals the bool as one byte. Without it the default is a four-byte Windows BOOL,
        /// which would move every later field.
        /// </summary>
        [MarshalAs(UnmanagedType.I1)]
        public bool Charging;
        [MarshalAs(UnmanagedType.I1)]
        public bool BatteryLow;
        public BatteryComponent Component;
        public UInt32 ExtraUnitsCount;
        /// <summary>
        /// A raw pointer that the marshaller does not follow. ExtraUnitsCount is the only count
        /// beside it, and anything behind the pointer must be marshalled explicitly.
        /// </summary>
        public IntPtr ExtraUnits;
    }

    /// <summary>
    /// The byte is at offset 0, followed by three pad bytes and then Component at 4, for eight
    /// bytes per record.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal struct BatteryStatusUnitType
    {
        public byte LevelInPercent;
        public BatteryComponent Component;
    }
}

namespace ObmeVia
{
    /// <summary>
    /// Cdecl tells the marshaller how native code calls this delegate. A delegate handed to native
    /// code as a function pointer must stay referenced from managed code while native code can
    /// still call it, or the garbage collector may reclaim it.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    delegate void BusylightFunc(
        UInt16 deviceId,
        [MarshalAs(UnmanagedType.I1)] bool busyLight);
}

namespace ObmeVia
{
    /// <summary>
    /// The event data arrives as a raw IntPtr, so no structure is marshalled for the handler.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    delegate void ButtonGnpEventFunc(
        UInt16 deviceId,
        IntPtr buttonTakeOverEvent);
}

namespace ObmeVia
{
    /// <summary>
    /// Values are implicit and sequential from Undefined at 0, giving OffHook 1, Key0 5, Key9 14
    /// and HeadsetJackConnected 42. ButtonInDataTranslatedFunc receives this type as an integer, so
    /// inserting or reordering members changes what each received number means.
    /// </summary>
    public enum ButtonId
    {
        Undefined = 0,
        OffHook,
        Mute,
        Flash,
        Redial,
        Key0,
        Key1,
        Key2,
        Key3,
        Key4,
        Key5,
        Key6,
        Key7,
        Key8,
        Key9,
        KeyStar,
        KeyPound,
        KeyClear,
        Online,
        SpeedDial,
        VoiceMail,
        LineBusy,
        RejectCall,
        OutOfRange,
        PseudoOffHook,
        Button1,
        Button2,
        Button3,
        VolumeUp,
        VolumeDown,
        FireAlarm,
        JackConnection,
        QdConnection,
        HeadsetConnection,
        Ringer,
        OnHold,
        BusyLight,
        AudioLink,
        CommunicationLink,
        IdleBusy,
        HeadsetDocked,
        HeadsetQdConnected,
        HeadsetJackConnected,
    };
}

namespace ObmeVia
{
    /// <summary>
    /// The bool parameter is marshalled as a single byte, and usage and usagePage are raw 16-bit
    /// numbers.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    delegate void ButtonInDataRawHidFunc(
        UInt16 deviceId,
        UInt16 usagePage,
        UInt16 usage,
        [MarshalAs(UnmanagedType.I1)] bool buttonInData);
}

namespace ObmeVia
{
    /// <summary>
    /// The ButtonId arrives as its int value. A C# enum accepts any int, so a handler can receive a
    /// number that has no named member.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    delegate void ButtonInDataTranslatedFunc(
        UInt16 deviceId,
        ButtonId translatedInData,
        [MarshalAs(UnmanagedType.I1)] bool buttonInData);
}

namespace ObmeVia
{
    /// <summary>
    /// A count followed by a pointer; in a 64-bit process four pad bytes follow the int, so the
    /// pointer sits at offset 8. The records behind the pointer are not converted along with this
    /// struct.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal struct ButtonTakeOverEvent
    {
        public int ButtonEventCount;
        public IntPtr buttonTakeOverEventInfo;
    }

    /// <summary>
    /// The UInt16 at offset 0 is padded, so the string pointer sits at 8 in a 64-bit process or at
    /// 4 in a 32-bit one.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal struct ButtonTakeOverEventInfo
    {
        public UInt16 ButtonTypeKey;
        /// <summary>
        /// LPStr converts a native char pointer to a string through the ANSI code page, and a null
        /// pointer gives a null string.
        /// </summary>
        [MarshalAs(UnmanagedType.LPStr)]
        public string ButtonTypeValue;
        public int ButtonEventTypeSize;
        public IntPtr buttonTakeOverEventType;
    }

    /// <summary>
    /// A UInt16 key and an ANSI string value, with padding between them so the pointer is aligned.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal struct ButtonTakeOverEventType
    {
        public UInt16 Key;
        [MarshalAs(UnmanagedType.LPStr)]
        public string Value;
    }
}

namespace ObmeVia
{
    /// <summary>
    /// These fields are IntPtr rather than string, so the marshaller neither converts nor frees the
    /// memory behind them. Each must be read explicitly, for example with Marshal.PtrToStringAnsi.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal struct CAssetElement
    {
        public IntPtr Url;
        public IntPtr Mime;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal struct CAssetMetadata
    {
        public IntPtr Name;
        public IntPtr Value;
    }

    /// <summary>
    /// Each pointer is followed by its own count. In a 64-bit process the fields sit at 0, 8, 16
    /// and 24 for 32 bytes in all; in a 32-bit process they sit at 0, 4, 8 and 12 for 16 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal struct CNamedAsset
    {
        public IntPtr Metadata;
        public int MetadataCount;
        public IntPtr Elements;
        public int ElementCount;
    }
}

namespace ObmeVia
{
    /// <summary>
    /// Explicit values keep NotReadyForTelephony at 0 and ReadyForTelephony at 1, whatever the
    /// order of the members.
    /// </summary>
    public enum ClientStateId
    {
        NotReadyForTelephony = 0,
        ReadyForTelephony = 1
    };
}

namespace ObmeVia
{
    /// <summary>
    /// Holds only three raw addresses. Marshalling this struct does not marshal what they point to.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal struct ConfigParams
    {
        public IntPtr DeviceCatalogueParams;
        public IntPtr CloudConfigParams;
        public IntPtr Reserved2;
    }
}

namespace ObmeVia
{
    /// <summary>
    /// Carries the same four values as ICloudConfig, with BaseUrlFirmware named BaseUrlFw here.
    /// Strings go out as ANSI char pointers, and a null string becomes a null pointer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal struct ConfigParamsCloud
    {
        [MarshalAs(UnmanagedType.I1)]
        public bool BlockAllNetworkAccess;
        [MarshalAs(UnmanagedType.LPStr)]
        public string BaseUrlCapabilities;
        [MarshalAs(UnmanagedType.LPStr)]
        public string BaseUrlFw;
        [MarshalAs(UnmanagedType.LPStr)]
        public string Proxy;
    }
}

namespace ObmeVia
{
    /// <summary>
    /// Explicit values fix the numbers from RadioButton at 0 to Unknown at 7, so reordering the
    /// members does not change them.
    /// </summary>
    public enum ControlType
    {
        RadioButton = 0,
        ToggleButton = 1,
        ComboBox = 2,
        DropDown = 3,
        Label = 4,
        TextBox = 5,
        Button = 6,
        Unknown = 7,
    }
}

namespace ObmeVia
{
    /// <summary>
    /// The declared type of Setting.SettingDataType, although Setting always holds CurrentValue as
    /// a string.
    /// </summary>
    public enum DataType
    {
        Byte = 0,
        String = 1,
        Bool = 2
    };
}

namespace ObmeVia
{
    /// <summary>
    /// Has no padding: a UInt16 at 0, two bytes at 2 and 3, and a UInt16 at 4, for six bytes in
    /// all.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal struct DectDensity
    {
        public UInt16 SumMeasuredRSSI;
        public byte MaximumReferenceRSSI;
        public byte NumberMeasuredSlots;
        public UInt16 DataAgeSeconds;
    }

    /// <summary>
    /// Seven UInt16 counters with no padding, fourteen bytes in all.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal struct DectErrorCount
    {
        public UInt16 SyncError;
        public UInt16 AErrors;
        public UInt16 XErrors;
        public UInt16 ZErrors;
        public UInt16 HUBSyncErrors;
        public UInt16 HUBAFieldErrors;
        public UInt16 HandoverCount;
    }

    /// <summary>
    /// DectType sits at 0, the 14-byte union at 4 and RawDataLen at 20, followed by 57 inline bytes
    /// from 24, padded to 84 bytes in all.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal struct DectInfo
    {
        public DectInfoType DectType;
        public DectUnion DectUnion;
        public UInt32 RawDataLen;
        /// <summary>
        /// ByValArray embeds exactly 57 bytes in the struct, so the marshalled array always has 57
        /// elements. RawDataLen is a separate count, and nothing here keeps it at or below 57.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 57)]
        public Byte[] RawData;
    }
}

namespace ObmeVia
{
    /// <summary>
    /// Has one member per view in DectUnion: DectDensity is 0 and DectErrorCount is 1.
    /// </summary>
    public enum DectInfoType
    {
        DectDensity,
        DectErrorCount
    }

    /// <summary>
    /// The info arrives as a raw pointer, so no DectInfo is built for the handler.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    delegate void DectInformationFunc(
        UInt16 deviceId,
        IntPtr dectInfo);


    /// <summary>
    /// Both fields start at offset 0 and overlap, so the union is 14 bytes, the size of the larger
    /// DectErrorCount. Reading the view that was not written reinterprets the same bytes; for
    /// example, SumMeasuredRSSI reads the same two bytes as SyncError.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, CharSet = CharSet.Ansi)]
    internal struct DectUnion
    {
        [FieldOffset(0)]
        public DectDensity DectDensity;
        [FieldOffset(0)]
        public DectErrorCount DectErrorCount;
    }
}

namespace ObmeVia
{
    /// <summary>
    /// Interop form of IDependencySetting's two values: an ANSI string and a one-byte bool.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal struct DependencySettingss
    {
        [MarshalAs(UnmanagedType.LPStr)]
        public string Guid;
        [MarshalAs(UnmanagedType.I1)]
        public bool EnableFlag;
    }
}

namespace ObmeVia
{
    /// <summary>
    /// The struct parameter is passed by value, so the callee gets its own copy of the fields.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    delegate void DeviceAttachedFunc(FenlarioDeviceInfo deviceInfo);
}

namespace ObmeVia
{
    /// <summary>
    /// Holds the same settings as IDeviceCatalogue, with a function pointer where that interface
    /// has an event.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal struct DeviceCatalogueParams
    {
        [MarshalAs(UnmanagedType.LPStr)]
        public string PreloadZipFile;
        public UInt32 DelayInSecondsBeforeStartingRefresh;
        [MarshalAs(UnmanagedType.I1)]
        public bool RefreshAtConnect;
        [MarshalAs(UnmanagedType.I1)]
        public bool RefreshAtStartup;
        /// <summary>
        /// A plain int; no enum or range check constrains it here.
        /// </summary>
        public int RefreshScope;
        [MarshalAs(UnmanagedType.I1)]
        public bool FetchDataForUnknownDevicesInTheBackground;
        /// <summary>
        /// The marshaller turns the delegate into a native function pointer, and a null delegate
        /// becomes a null pointer. The delegate object must stay referenced while native code may
        /// still call it.
        /// </summary>
        [MarshalAs(UnmanagedType.FunctionPtr)]
        public ObmeVia.DeviceDataUpdatedFunc DeviceDataUpdatedCallbackPointer;
    }
}

namespace ObmeVia
{
    public enum DeviceConnectionType
    {
        Usb = 0,
        Bluetooth = 1
    };
}

namespace ObmeVia
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    delegate void DeviceDataUpdatedFunc(
        UInt16 deviceId);
}

namespace ObmeVia
{
    /// <summary>
    /// Numbering starts at 1000, so BusyLight is 1000, RemoteMMIv2 is 1013 and CustomerSupport is
    /// 1024. No member has the value 0, so default(DeviceFeature) matches no name.
    /// </summary>
    public enum DeviceFeature
    {
        BusyLight = 1000,
        FactoryReset,
        PairingList,
        RemoteMMI,
        MusicEqualizer,
        EarbudInterconnectionStatus,
        StepRate,
        HeartRate,
        RRInterval,
        RingtoneUpload,
        ImageUpload,
        NeedsExplicitRebootAfterOta,
        NeedsToBePutIncCradleToCompleteFwu,
        RemoteMMIv2,
        Logging,
        PreferredSoftphoneListInDevice,
        VoiceAssistant,
        PlayRingtone,
        SetDateTime,
        FullWizardMode,
        LimitedWizardMode,
        OnHeadDetection,
        SettingsChangeNotification,
        AudioStreaming,
        CustomerSupport,
    }
}

namespace ObmeVia
{
    /// <summary>
    /// The message arrives as a raw pointer and is not converted to a string for the handler.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    delegate void DeviceLoggingFunc(
        UInt16 deviceId,
        System.IntPtr message);
}

namespace ObmeVia
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    delegate void DeviceRemovedFunc(
        UInt16 deviceId);
}

namespace ObmeVia
{
    public enum DeviceSearchStatus
    {
        SearchResult = 0,
        PairedDevices = 1,
        SearchComplete = 2,
        None = 3
    }
}

namespace ObmeVia
{
    /// <summary>
    /// In a 64-bit process the UInt32 at 0 is padded, so SettingInfos sits at 8 and errorStatus at
    /// 16; in a 32-bit process they sit at 4 and 8.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal struct DeviceSettingss
    {
        public UInt32 SettingCount;
        public IntPtr SettingInfos;
        public ErrorStatus errorStatus;
    }
}

namespace ObmeVia
{
    /// <summary>
    /// Implicit numbering runs from ReturnOk at 0 to Non_Fenlario_Device_Detection_disabled at 29,
    /// so inserting a member shifts every later value. The same names in other enums carry
    /// different numbers: FileNotAccessible is 15 here, 8 in ErrorStatus and 5 in
    /// FirmwareEventStatus. Casting between these enums by number therefore gives the wrong member.
    /// </summary>
    public enum DeviceStatus
    {
        ReturnOk,
        DeviceUnknown,
        DeviceInvalid,
        NotSupported,
        ReturnParameterFail,
        ProtectedSettingWrite,
        NoInformation,
        NetworkRequestFail,
        DeviceWriteFail,
        DeviceReadFail,
        NoFactoryResetSupported,
        SystemError,
        DeviceBadState,
        FileWriteFail,
        FileAlreadyExists,
        FileNotAccessible,
        FirmwareUpToDate,
        FirmwareAvailable,
        ReturnAsync,
        InvalidAuthorization,
        FirmwareUpdaterApplicationNotAvailable,
        DeviceAlreadyConnected,
        DeviceNotConnected,
        CannotClearConnectedDevice,
        DeviceRebooted,
        Upload_AlreadyInProgress,
        Download_AlreadyInProgress,
        Sdk_TooOldForFwUpdate,
        No_OtaUpdateSupport,
        Non_Fenlario_Device_Detection_disabled,
        // Names the code also uses for success.
        NoError = ReturnOk,
        /// <summary>
        /// Three names share the value 0, so the name Enum.ToString returns for 0 is not fixed;
        /// comparisons by value are unaffected.
        /// </summary>
        OK = ReturnOk,
    };
}

namespace ObmeVia
{
    /// <summary>
    /// A float, an int and a float at offsets 0, 4 and 8, giving twelve bytes per band with no
    /// padding.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal struct EqualizerBands
    {
        public float maxGain;
        public int centerFrequency;
        public float currentGain;
    }
}

namespace ObmeVia
{
    /// <summary>
    /// Starts at NoError 0. DeviceReadFail is 17 here, not the 9 it has in DeviceStatus.
    /// </summary>
    public enum ErrorStatus
    {
        NoError,
        SslError,
        CertError,
        NetworkError,
        DownloadError,
        ParseError,
        OtherError,
        DeviceInfoError,
        FileNotAccessible,
        FileNotCompatible,
        DeviceNotFound,
        Parameterfail,
        Authorizationfailed,
        FileNotAvailable,
        ConfigParseError,
        SetSettingsFail,
        DeviceReboot,
        DeviceReadFail,
        DeviceNotReady,
        FilePartiallyCompatible,
        SdkTooOldForFwUpdateError,
    };
}

namespace ObmeVia
{
    /// <summary>
    /// An int count followed by a raw pointer; the names behind the pointer are not marshalled
    /// along with the struct.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal struct FailedSettings
    {
        public int Count;
        public IntPtr Names;
    }
}

namespace ObmeVia
{
    /// <summary>
    /// All three messages are raw pointers and must each be read explicitly.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal struct FirmwareErrorInformation
    {
        public IntPtr ExceptionType;
        public IntPtr Message;
        public IntPtr Description;
    }

    /// <summary>
    /// Implicit numbering runs from Initiating at 0 to Sdk_TooOldForUpdate at 14.
    /// </summary>
    public enum FirmwareEventStatus
    {
        Initiating = 0,
        InProgress,
        Completed,
        Cancelled,
        FileNotAvailable,
        FileNotAccessible,
        FileAlreadyPresent,
        NetworkError,
        SslError,
        DownloadError,
        UpdateError,
        InvalidAuthorization,
        FileDownloadInProgress,
        NotAllowed,
        Sdk_TooOldForUpdate
    }

    public enum FirmwareEventType
    {
        Download = 0,
        Update,
    }
}

namespace ObmeVia
{
    /// <summary>
    /// All five fields, including FileSize and ReleaseDate, are raw pointers; none is marshalled to
    /// a string or a number along with the struct.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal struct FirmwareInformation
    {
        public IntPtr Version;
        public IntPtr FileSize;
        public IntPtr ReleaseDate;
        public IntPtr Stage;
        public IntPtr ReleaseNotes;
    }


    /// <summary>
    /// In a 64-bit process the UInt32 count is padded, so the pointer sits at 8. The records behind
    /// it are not converted along with the struct.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal struct FirmwareList
    {
        public UInt32 Count;
        public IntPtr FirmwareInfo;
    }

    public enum FirmwareListType
    {
        Latest = 0,
        All = 1,
    }
}

namespace ObmeVia
{
    /// <summary>
    /// Takes no parameters and carries only the fact that it was called.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    delegate void FirstScanForDevicesDoneFunc();
}

namespace ObmeVia
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    delegate void HearThroughSettingChangeFunc(
        UInt16 deviceId,
        [MarshalAs(UnmanagedType.I1)] bool enabled);
}

namespace ObmeVia
{
    /// <summary>
    /// NOT_SUPPORTED is 0, STD_HID is 1 and GN_HID is 2. It is the type read and written by
    /// GetHidWorkingState and SetHidWorkingState.
    /// </summary>
    public enum HidState
    {
        NOT_SUPPORTED,
        STD_HID,
        GN_HID
    }
}

namespace ObmeVia {
    /// <summary>
    /// The result type of IDevice.GetAudioFileParametersForUpload; it has only getters, so callers
    /// cannot change the values.
    /// </summary>
    public interface IAudioFile
    {
        AUDIO_FILE_FORMAT AudioFileType { get; }
        int NumberOfChannels { get; }
        int BitsPerSample { get; }
        int SampleRate { get; }
        int MaxFileSize { get; }
    }
}

namespace ObmeVia {
    /// <summary>
    /// Most operations report their outcome as a DeviceStatus, while GetPairedDevice and
    /// GetAllDevicesInPairingMode return lists. ConnectDevice is overloaded with and without a
    /// MacAddress.
    /// </summary>
    public interface IBluetoothAdapter {
        bool IsAutoPairing { get; }
        string GetConnectedDeviceName { get; }
        bool IsPairingListSupported { get; }

        DeviceStatus ConnectDevice();
        DeviceStatus ConnectDevice(MacAddress bluetoothAddress);
        DeviceStatus DisconnectDevice();
        DeviceStatus SetAutoPairing(bool isAuto);
        DeviceStatus StartPairing();
        DeviceStatus SearchForDevicesInPairingMode();
        DeviceStatus ClearPairing();
        List<IBluetoothDevice> GetPairedDevice();
        DeviceStatus ConnectPairedDevice(MacAddress bluetoothAddress);
        DeviceStatus DisconnectPairedDevice(MacAddress bluetoothAddress);
        DeviceStatus ClearPairedDevice(MacAddress bluetoothAddress);
        DeviceStatus StopPairing();
        List<IBluetoothDevice> GetAllDevicesInPairingMode();
    }
}

namespace ObmeVia {
    /// <summary>
    /// Element type of the two device lists from IBluetoothAdapter, with read-only properties.
    /// </summary>
    public interface IBluetoothDevice {
        string Name { get; }
        MacAddress BluetoothAddress { get; }
        bool IsConnected { get; }
    }
}

namespace ObmeVia {
    /// <summary>
    /// Holds the same four settings as ConfigParamsCloud and is reached through
    /// IConfigurationParams.CloudConfig.
    /// </summary>
    public interface ICloudConfig {
        bool BlockAllNetworkAccess { get; set; }
        string BaseUrlCapabilities { get; set; }
        string BaseUrlFirmware { get; set; }
        string Proxy { get; set; }
    }
}

namespace ObmeVia {
    /// <summary>
    /// Actions maps int keys to string names. Name is read-only, while Id and Actions can both be
    /// set.
    /// </summary>
    public interface IConfigurableButton {
        Dictionary<int, string> Actions { get; set; }
        string Name { get; }
        int Id { get; set; }
    }
}

namespace ObmeVia {
    public interface IConfigurableButtonEvents {
        bool IsButtonConfigurationSupported { get; }

        DeviceStatus SetConfigurableButtons(List<IConfigurableButton> configurableButtons);
        DeviceStatus ResetConfigurableButtons(List<IConfigurableButton> configurableButtons);
        List<IConfigurableButton> GetConfigurableButtons();
        List<IRemoteMmiv2Configuration> GetRemoteMmiv2Configurations();
        bool IsRemoteMmiv2InFocus(RemoteMmiType type);
        /// <summary>
        /// Besides the type, this takes the list of inputs and a priority. ReleaseRemoteMmiv2Focus
        /// takes only the type, and IsRemoteMmiv2InFocus answers for a single type.
        /// </summary>
        DeviceStatus GetRemoteMmiv2Focus(RemoteMmiType type, List<RemoteMmiInput> actions, RemoteMmiPriority priority);
        DeviceStatus ReleaseRemoteMmiv2Focus(RemoteMmiType type);
        DeviceStatus SetRemoteMmiv2Action(RemoteMmiType type, RemoteMmiActionOutputInfo outputAction);
    }
}

namespace ObmeVia {
    /// <summary>
    /// The argument of ServiceFactory.SetConfigurationParameters. Nothing in the interface requires
    /// either sub-object to be non-null.
    /// </summary>
    public interface IConfigurationParams {
        IDeviceCatalogue DeviceCatalogue { get; set; }
        ICloudConfig CloudConfig { get; set; }
        string Reserved2 { get; set; }
    }
}

namespace ObmeVia {
    /// <summary>
    /// Read-only view of the same two values that DependencySettingss carries.
    /// </summary>
    public interface IDependencySetting {
        string Guid { get; }
        bool EnableFlag { get; }
    }
}

namespace ObmeVia {
    /// <summary>
    /// Extends IBluetoothAdapter, ISettings, IConfigurableButtonEvents and IFirmwareUpdate, so an
    /// implementer must supply all of their members as well.
    /// </summary>
    public interface IDevice : IBluetoothAdapter, ISettings, IConfigurableButtonEvents, IFirmwareUpdate {
        string VariantType { get; }
        string ElectronicSerialNumber { get; }
        int ProductId { get; }
        int VendorId { get; }
        string Name { get; }
        string AudioDeviceName { get; }
        string FirmwareVersion { get; }
        string UsbDevicePath { get; }
        string ParentInstanceId { get; }
        /// <summary>
        /// Obsolete with error set to true makes any use a compile error, so callers cannot read
        /// it. Implementers still have to declare it because it remains an interface member, and
        /// the same holds for each error-level Obsolete member below.
        /// </summary>
        [Obsolete("This property is deprecated. Use ElectronicSerialNumber instead", error: true)]
        string SerialNumber { get; }
        ErrorStatus ErrorStatus { get; }
        bool HasProprietaryHidTelephonyInterface { get; }
        [Obsolete("This property is deprecated. Use IsCertifiedForSkypeForBusiness instead", error: true)]
        bool IsLyncCompliant { get; }

        bool IsInBandRingerSupported { get; }
        bool IsOutBandRingerSupported { get; }
        /// <summary>
        /// The only settable ringer member; IsInBandRingerSupported and IsOutBandRingerSupported
        /// beside it are read-only.
        /// </summary>
        bool UseInBandRinger { get; set; }
        bool IsHookStateSupported { get; }
        bool IsMicrophoneMuteSupported { get; }
        bool IsCallOnHoldSupported { get; }
        bool IsCallerIdSupported { get; }
        bool IsBatteryStatusSupported { get; }
        bool IsLineBusySupported { get; }
        bool IsOutOfRangeSupported { get; }
        bool IsSetBusylightSupported { get; }
        bool IsMessageWaitingSupported { get; }
        bool IsQdConnectionStateSupported { get; }
        bool IsJackConnectionStateSupported { get; }
        bool IsAudioLinkSupported { get; }
        bool IsAudioLinkOpen { get; }
        bool IsCommunicationLinkSupported { get; }
        bool IsCommunicationLinkOpen { get; }

        bool IsMicrophoneMuted { get; }
        bool IsRinging { get; }
        bool IsOffHook { get; }
        bool IsOnHold { get; }
        bool IsLineBusy { get; }
        bool IsOutOfRange { get; }
        bool IsBusylightOn { get; }
        bool IsHeadsetDocked { get; }
        bool IsHeadsetQdConnected { get; }
        bool IsHeadsetJackConnected { get; }
        [Obsolete("This property is deprecated", error: true)]
        bool IsLocked { get; }
        bool IsFactoryResetSupported { get; }
        bool IsDongleDevice { get; }
        string DongleName { get; }
        int DeviceId { get; }
        bool IsInFirmwareUpdateMode { get; }
        [Obsolete("This property is deprecated.", true)]
        string GetWarrantyEndDate { get; }
        DeviceConnectionType DeviceConnectionType { get; }
        bool IsUploadRingtoneSupported { get; }
        bool IsUploadImageSupported { get; }
        bool IsSetDateTimeSupported { get; }
        bool IsDeviceLogEnabled { get; }
        int GetCurrentLanguageCode { get; }
        bool IsLeftEarbudStatusSupported { get; }
        bool GetLeftEarbudStatus { get; }
        bool IsEqualizerSupported { get; }
        bool IsEqualizerEnabled { get; }
        bool IsSettingProtectionEnabled { get; }
        bool IsCertifiedForSkypeForBusiness { get; }
        bool IsGnHidStdHidSupported { get; }

        [Obsolete("This event handler is deprecated.", error: true)]
        event EventHandler DeviceRemoved;
        [Obsolete("This event handler is deprecated. Use TranslatedButtonInputEventArgs instead", error: true)]
        event EventHandler<ButtonInputEventArgs> ButtonInput;
        event EventHandler<StateChangeEventArgs> StateChanged;
        [Obsolete("This event handler is deprecated. Use BatteryStatusUpdateEventArgs instead", error: true)]
        event EventHandler<BatteryChangeEventArgs> BatteryStatusChanged;
        event EventHandler<LeftEarbudStatusEventArgs> LeftEarbudStatus;

        string GetErrorMessage();
        [Obsolete("This method is deprecated", error: true)]
        bool Lock();
        [Obsolete("This method is deprecated", error: true)]
        bool Unlock();
        void SetHookState(bool offHook);

        void SetAudioLinkState(bool linkOpen);
        void SetCommunicationLinkState(bool linkOpen);
        void SetMicrophoneMuted(bool muted);
        void SetRinger(bool ringing);
        /// <summary>
        /// With a literal null as the second argument, overload resolution picks this string form,
        /// since null cannot convert to bool.
        /// </summary>
        void SetRinger(bool ringing, string callerId);
        void SetRinger(bool ringing, bool noRingTone);
        void SetCallerId(string callerId);
        void SetCallOnHold(bool onHold);
        void SetMessageWaiting(bool msgWaiting);
        void SetBusylightState(bool on);
        BatteryStatus GetBatteryStatus();
        string GetPhoneNumber(PhoneNumberId id);
        void SelectProprietaryHidTelephonyInterface();
        string GetDeviceImageThumbnailPath();
        string GetDeviceImagePath();
        void FactoryReset();
        DeviceStatus UploadRingtone(string fileName);
        IAudioFile GetAudioFileParametersForUpload();
        DeviceStatus UploadWavRingtone(string fileName);
        DeviceStatus UploadImage(string fileName);
        DeviceStatus SetWizardMode(WizardMode wizardMode);
        WizardMode GetWizardMode();
        SecureConnectionMode GetSecureConnectionMode();
        /// <summary>
        /// SetDateTime and SetTimestamp both take a DateTime, but only SetTimestamp has a getter
        /// counterpart, GetTimestamp.
        /// </summary>
        DeviceStatus SetDateTime(DateTime dateTime);
        DeviceStatus SetTimestamp(DateTime dateTime);
        DateTime GetTimestamp();
        DeviceStatus DeviceLoggingConfiguration(bool enable);
        List<IElectronicSerialNumber> GetMultiESN();
        DeviceStatus EnableEqualizer(bool value);
        /// <summary>
        /// The ref parameter lets the method read the caller's band count and write a value back
        /// into the same variable.
        /// </summary>
        List<IEqualizerBand> GetEqualizerParameters(ref int bands);
        /// <summary>
        /// The gain array and the band count are separate arguments, so nothing in the signature
        /// ties the array length to bands.
        /// </summary>
        DeviceStatus SetEqualizerParameters(float[] maxGain, int bands);
        HidState GetHidWorkingState();
        DeviceStatus SetHidWorkingState(HidState state);
        bool IsFeatureSupported(DeviceFeature feature);
        string GetNpsUrl(string appName, string appVersion);
        DeviceStatus ProductRegistration(ProductRegistrationInfo prodRegInfo);
        DeviceFeature[] GetSupportedFeatures();
        DeviceStatus RequestNoHangupToneNextTime();
        int GetSupportedDeviceEvents();
        /// <summary>
        /// Takes an int mask, the same type that GetSupportedDeviceEvents returns.
        /// </summary>
        DeviceStatus SetSubscribedDeviceEvents(int eventMask);
        /// <summary>
        /// Returns each panic as its own byte array.
        /// </summary>
        List<byte[]> GetPanics();
        DeviceStatus PlayRingtone(byte level, byte type);
        DeviceStatus WriteHIDCommand(ushort usagePage, ushort usage, bool value);
        INamedAsset GetNamedAsset(string name);
    }
}

namespace ObmeVia
{
    /// <summary>
    /// Holds the same catalogue settings as DeviceCatalogueParams, with OnDeviceDataUpdated where
    /// that struct has a function pointer. DelayInSecondsBeforeStartingRefresh is unsigned, so it
    /// cannot be negative.
    /// </summary>
    public interface IDeviceCatalogue
    {
        string PreloadZipFile { get; set; }
        UInt32 DelayInSecondsBeforeStartingRefresh { get; set; }
        bool RefreshAtConnect { get; set; }
        bool RefreshAtStartup { get; set; }
        int RefreshScope { get; set; }
        bool FetchDataForUnknownDevicesInTheBackground { get; set; }
        event EventHandler<DeviceDataUpdatedEventArgs> OnDeviceDataUpdated;
    }
}
