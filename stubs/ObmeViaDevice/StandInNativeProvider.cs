// Stand-in for the headset SDK's native library (libjabra, a device driver), behind the INativeProvider
// seam ObmeVia's internal ServiceFactory(INativeProvider) constructor takes. It is a plain device: it
// can be attached and detached and its buttons pressed, which arrive through the callbacks the SDK
// registered at InitializeV2; every other feature reports NotSupported, false or nothing.
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Text;

namespace ObmeVia.DeviceStandIn;

public class StandInNativeProvider : INativeProvider
{
    private record Attached(ushort Id, string Name, string Serial);

    private readonly ConcurrentDictionary<ushort, Attached> devices = new();
    private FirstScanForDevicesDoneFunc firstScanDone;
    private DeviceAttachedFunc deviceAttached;
    private DeviceRemovedFunc deviceRemoved;
    private ButtonInDataTranslatedFunc translatedButton;
    private bool initialized, firstScanCompleted;

    public string AppId { get; private set; }

    /// <summary>A service factory whose services talk to this device.</summary>
    public IServiceFactory CreateServiceFactory() => new ServiceFactory(this);

    /// <summary>Plugs a headset in; the SDK hears of it through its attach callback.</summary>
    public void Attach(ushort deviceId, string name, string serial = "")
    {
        Check();
        devices[deviceId] = new Attached(deviceId, name, serial);
        deviceAttached(new FenlarioDeviceInfo
        {
            DeviceId = deviceId,
            DeviceName = Marshal.StringToHGlobalAnsi(name),
            ElectronicSerialNumber = Marshal.StringToHGlobalAnsi(serial),
            DeviceConnectionType = DeviceConnectionType.Usb,
        });
    }

    public void Detach(ushort deviceId)
    {
        Check();
        if (devices.TryRemove(deviceId, out _))
            deviceRemoved(deviceId);
    }

    /// <summary>Reports that the first scan for devices has ended.</summary>
    public void CompleteFirstScan()
    {
        Check();
        firstScanCompleted = true;
        firstScanDone();
    }

    public void PressButton(ushort deviceId, ButtonId buttonId, bool value)
    {
        CheckAttached(deviceId);
        translatedButton(deviceId, buttonId, value);
    }

    private void Check()
    {
        if (!initialized)
            throw new InvalidOperationException("The SDK has not initialized the device library.");
    }

    private void CheckAttached(ushort deviceId)
    {
        Check();
        if (!devices.ContainsKey(deviceId))
            throw new InvalidOperationException($"No device {deviceId} attached.");
    }

    private static DeviceStatus Write(StringBuilder target, int count, string value)
    {
        target.Clear().Append(value.Length < count ? value : value.Substring(0, count - 1));
        return DeviceStatus.ReturnOk;
    }

    bool INativeProvider.Initialize(FirstScanForDevicesDoneFunc firstscanDoneCallbackPointer, DeviceAttachedFunc deviceAttachedCallbackPointer, DeviceRemovedFunc deviceDetachedCallbackPointer, ButtonInDataRawHidFunc buttonInDataRawHidCallbackpointer, ButtonInDataTranslatedFunc buttonInDataTranslatedCallbackpointer, uint instance, IntPtr configParams)
        => ((INativeProvider)this).InitializeV2(firstscanDoneCallbackPointer, deviceAttachedCallbackPointer, deviceDetachedCallbackPointer, buttonInDataRawHidCallbackpointer, buttonInDataTranslatedCallbackpointer, false, configParams);

    bool INativeProvider.InitializeV2(FirstScanForDevicesDoneFunc firstscanDoneCallbackPointer, DeviceAttachedFunc deviceAttachedCallbackPointer, DeviceRemovedFunc deviceDetachedCallbackPointer, ButtonInDataRawHidFunc buttonInDataRawHidCallbackpointer, ButtonInDataTranslatedFunc buttonInDataTranslatedCallbackpointer, bool nonFenlarioDeviceDectection, IntPtr configParams)
    {
        if (initialized)
            return false;
        firstScanDone = firstscanDoneCallbackPointer;
        deviceAttached = deviceAttachedCallbackPointer;
        deviceRemoved = deviceDetachedCallbackPointer;
        translatedButton = buttonInDataTranslatedCallbackpointer;
        initialized = true;
        return true;
    }

    bool INativeProvider.Uninitialize()
    {
        bool was = initialized;
        initialized = false;
        devices.Clear();
        return was;
    }

    bool INativeProvider.IsFirstScanForDevicesDone() => firstScanCompleted;
    bool INativeProvider.IsDeviceAttached(ushort deviceId) => devices.ContainsKey(deviceId);
    void INativeProvider.SetAppId(string appId) => AppId = appId;
    DeviceStatus INativeProvider.GetVersion(StringBuilder firmwareVersion, int count) => Write(firmwareVersion, count, "stand-in 1.0");
    DeviceStatus INativeProvider.GetFirmwareVersion(ushort deviceId, StringBuilder firmwareVersion, int count)
        => devices.ContainsKey(deviceId) ? Write(firmwareVersion, count, "1.0") : DeviceStatus.DeviceUnknown;
    DeviceStatus INativeProvider.GetESN(ushort deviceId, StringBuilder esn, int count)
        => devices.TryGetValue(deviceId, out var d) ? Write(esn, count, d.Serial) : DeviceStatus.DeviceUnknown;

    void INativeProvider.FreeDeviceInfo(FenlarioDeviceInfo deviceInfo)
    {
        Marshal.FreeHGlobal(deviceInfo.DeviceName);
        Marshal.FreeHGlobal(deviceInfo.ElectronicSerialNumber);
    }

    // Features a plain device does not have.
    IntPtr INativeProvider.GetDeviceImagePath(ushort deviceId) { return IntPtr.Zero; }
    IntPtr INativeProvider.GetDeviceImageThumbnailPath(ushort deviceId) { return IntPtr.Zero; }
    DeviceStatus INativeProvider.GetBatteryStatus(ushort deviceId, out IntPtr batteryStatus) { batteryStatus = default; return DeviceStatus.NotSupported; }
    bool INativeProvider.ConnectToFenlarioApplication(string guid, string softphoneName) { return false; }
    void INativeProvider.DisconnectFromFenlarioApplication() { }
    void INativeProvider.SetSoftphoneReady(bool isReady) { }
    bool INativeProvider.IsSoftphoneInFocus() { return false; }
    DeviceStatus INativeProvider.SetBtPairing(ushort deviceId) { return DeviceStatus.NotSupported; }
    DeviceStatus INativeProvider.SearchNewDevices(ushort deviceId) { return DeviceStatus.NotSupported; }
    DeviceStatus INativeProvider.StopBtPairing(ushort deviceId) { return DeviceStatus.NotSupported; }
    DeviceStatus INativeProvider.SetAutoPairing(ushort deviceId, bool value) { return DeviceStatus.NotSupported; }
    bool INativeProvider.GetAutoPairing(ushort deviceId) { return false; }
    DeviceStatus INativeProvider.ClearPairingList(ushort deviceId) { return DeviceStatus.NotSupported; }
    DeviceStatus INativeProvider.ConnectBtDevice(ushort deviceId) { return DeviceStatus.NotSupported; }
    DeviceStatus INativeProvider.ConnectNewDevice(ushort deviceId, IntPtr pairedDevice) { return DeviceStatus.NotSupported; }
    DeviceStatus INativeProvider.DisconnectBtDevice(ushort deviceId) { return DeviceStatus.NotSupported; }
    IntPtr INativeProvider.GetConnectedBtDeviceName(ushort deviceId) { return IntPtr.Zero; }
    IntPtr INativeProvider.GetErrorString(ErrorStatus errStatus) { return IntPtr.Zero; }
    bool INativeProvider.IsBusylightSupported(ushort deviceId) { return false; }
    bool INativeProvider.GetBusylightStatus(ushort deviceId) { return false; }
    DeviceStatus INativeProvider.SetBusylightStatus(ushort deviceId, bool value) { return DeviceStatus.NotSupported; }
    void INativeProvider.RegisterBusylightEvent(BusylightFunc busyLightCallbackPointer) { }
    void INativeProvider.RegisterPairingListCallback(PairingList pairingListCallbackPointer) { }
    bool INativeProvider.IsPairingListSupported(ushort deviceId) { return false; }
    IntPtr INativeProvider.GetPairingList(ushort deviceId) { return IntPtr.Zero; }
    void INativeProvider.FreePairingList(IntPtr deviceList) { }
    DeviceStatus INativeProvider.ConnectPairedDevice(ushort deviceId, IntPtr pairedDevice) { return DeviceStatus.NotSupported; }
    DeviceStatus INativeProvider.DisConnectPairedDevice(ushort deviceId, IntPtr pairedDevice) { return DeviceStatus.NotSupported; }
    DeviceStatus INativeProvider.ClearPairedDevice(ushort deviceId, IntPtr pairedDevice) { return DeviceStatus.NotSupported; }
    bool INativeProvider.IsRemoteMmiSupported(ushort deviceId) { return false; }
    DeviceStatus INativeProvider.GetButtonFocus(ushort deviceId, IntPtr buttonTakeOverEvent) { return DeviceStatus.NotSupported; }
    DeviceStatus INativeProvider.ReleaseButtonFocus(ushort deviceId, IntPtr buttonTakeOverEvent) { return DeviceStatus.NotSupported; }
    IntPtr INativeProvider.GetSupportedButtonEvents(ushort deviceId) { return IntPtr.Zero; }
    void INativeProvider.FreeButtonEvents(IntPtr eventsSupported) { }
    void INativeProvider.RegisterForGnpButtonEvent(ButtonGnpEventFunc buttonGnpEventCallbackPointer) { }
    IntPtr INativeProvider.GetSettings(ushort deviceId) { return IntPtr.Zero; }
    DeviceStatus INativeProvider.SetSettings(ushort deviceId, IntPtr setting) { return DeviceStatus.NotSupported; }
    DeviceStatus INativeProvider.FactoryReset(ushort deviceId) { return DeviceStatus.NotSupported; }
    void INativeProvider.FreeDeviceSettings(IntPtr setting) { }
    void INativeProvider.FreeString(IntPtr stringPtr) { }
    IntPtr INativeProvider.GetFailedSettingNames(ushort deviceId) { return IntPtr.Zero; }
    IntPtr INativeProvider.FreeFailedSettings(IntPtr setting) { return IntPtr.Zero; }
    bool INativeProvider.IsFactoryResetSupported(ushort deviceId) { return false; }
    DeviceStatus INativeProvider.SetOffHook(ushort deviceId, bool offHook) { return DeviceStatus.NotSupported; }
    DeviceStatus INativeProvider.SetRinger(ushort deviceId, bool ringer) { return DeviceStatus.NotSupported; }
    bool INativeProvider.IsOffHookSupported(ushort deviceId) { return false; }
    bool INativeProvider.IsRingerSupported(ushort deviceId) { return false; }
    DeviceStatus INativeProvider.SetMute(ushort deviceId, bool mute) { return DeviceStatus.NotSupported; }
    bool INativeProvider.IsMuteSupported(ushort deviceId) { return false; }
    DeviceStatus INativeProvider.SetHold(ushort deviceId, bool hold) { return DeviceStatus.NotSupported; }
    bool INativeProvider.IsHoldSupported(ushort deviceId) { return false; }
    DeviceStatus INativeProvider.SetOnline(ushort deviceId, bool audiolink) { return DeviceStatus.NotSupported; }
    bool INativeProvider.IsOnlineSupported(ushort deviceId) { return false; }
    void INativeProvider.ConfigureLogging(Logging flag, bool enable) { }
    void INativeProvider.RegisterLoggingCallback(LoggingFunc loggingFuncEventCallbackPointer) { }
    IntPtr INativeProvider.GetSearchDeviceList(ushort deviceId) { return IntPtr.Zero; }
    DeviceStatus INativeProvider.CheckForFirmwareUpdate(ushort deviceId, string authorizationKey) { return DeviceStatus.NotSupported; }
    IntPtr INativeProvider.GetLatestFirmwareInformation(ushort deviceId, string authorizationKey) { return IntPtr.Zero; }
    IntPtr INativeProvider.GetAllFirmwareInformation(ushort deviceId, string authorizationKey) { return IntPtr.Zero; }
    void INativeProvider.FreeFirmwareInfo(IntPtr firmwareInfo) { }
    void INativeProvider.FreeFirmwareInfoList(IntPtr firmwareInfoList) { }
    IntPtr INativeProvider.GetFirmwareFilePath(ushort deviceId, string version) { return IntPtr.Zero; }
    DeviceStatus INativeProvider.DownloadFirmware(ushort deviceId, string version, string authorizationKey) { return DeviceStatus.NotSupported; }
    DeviceStatus INativeProvider.UpdateFirmware(ushort deviceId, string filepath) { return DeviceStatus.NotSupported; }
    DeviceStatus INativeProvider.CancelFirmwareDownload(ushort deviceId) { return DeviceStatus.NotSupported; }
    void INativeProvider.RegisterFirmwareProgressCallBack(RegisterFirmwareUpdateProgressFunc registerFirmwareProgressCallbackPointer) { }
    bool INativeProvider.IsUploadRingtoneSupported(ushort deviceId) { return false; }
    DeviceStatus INativeProvider.UploadRingtone(ushort deviceId, string fileName) { return DeviceStatus.NotSupported; }
    IAudioFile INativeProvider.GetAudioFileParametersForUpload(ushort deviceId) { return null; }
    DeviceStatus INativeProvider.UploadWavRingtone(ushort deviceID, string fileName) { return DeviceStatus.NotSupported; }
    bool INativeProvider.IsUploadImageSupported(ushort deviceId) { return false; }
    DeviceStatus INativeProvider.UploadImage(ushort deviceId, string fileName) { return DeviceStatus.NotSupported; }
    void INativeProvider.RegisterFileUploadProgress( RegisterFileUploadProgressFunc registerFileUploadProgressCallbackPointer) { }
    DeviceStatus INativeProvider.SetWizardMode(ushort deviceId, IntPtr wizardMode) { return DeviceStatus.NotSupported; }
    DeviceStatus INativeProvider.GetWizardMode(ushort deviceId, out IntPtr wizardMode) { wizardMode = default; return DeviceStatus.NotSupported; }
    DeviceStatus INativeProvider.GetSecureConnectionMode(ushort deviceId, out IntPtr secureConnectionMode) { secureConnectionMode = default; return DeviceStatus.NotSupported; }
    bool INativeProvider.IsSetDateTimeSupported(ushort deviceId) { return false; }
    DeviceStatus INativeProvider.SetDateTime(ushort deviceId, IntPtr dateTime) { return DeviceStatus.NotSupported; }
    DeviceStatus INativeProvider.SetTimestamp(ushort deviceId, IntPtr time) { return DeviceStatus.NotSupported; }
    DeviceStatus INativeProvider.GetTimestamp(ushort deviceId, out IntPtr result) { result = default; return DeviceStatus.NotSupported; }
    DeviceStatus INativeProvider.ConfigureDeviceLogging(ushort deviceId, bool enable) { return DeviceStatus.NotSupported; }
    bool INativeProvider.IsDeviceLogEnabled(ushort deviceId) { return false; }
    void INativeProvider.RegisterDeviceLogCallback(DeviceLoggingFunc deviceGnpEventCallbackPointer) { }
    void INativeProvider.RegisterBatteryStatusUpdateCallBack(RegisterBatteryStatusUpdateFunc registerBatteryStatusUpdateCallbackPointer) { }
    IntPtr INativeProvider.GetMultiESN(ushort deviceId) { return IntPtr.Zero; }
    void INativeProvider.FreeMap(IntPtr map) { }
    DeviceStatus INativeProvider.GetCurrentLanguageCode(ushort deviceId, out ushort languageCode) { languageCode = default; return DeviceStatus.NotSupported; }
    DeviceStatus INativeProvider.RegisterLeftEarbudStatus(ushort deviceId, LeftEarbudFunc leftEarbudFuncEventCallbackPointer) { return DeviceStatus.NotSupported; }
    DeviceStatus INativeProvider.RegisterHearThroughSettingChangeHandler( HearThroughSettingChangeFunc hearThroughSettingChangeFuncEventCallbackPointer) { return DeviceStatus.NotSupported; }
    bool INativeProvider.IsLeftEarbudStatusSupported(ushort deviceId) { return false; }
    bool INativeProvider.GetLeftEarbudStatus(ushort deviceId) { return false; }
    bool INativeProvider.IsEqualizerSupported(ushort deviceId) { return false; }
    bool INativeProvider.IsEqualizerEnabled(ushort deviceId) { return false; }
    DeviceStatus INativeProvider.EnableEqualizer(ushort deviceId, bool value) { return DeviceStatus.NotSupported; }
    DeviceStatus INativeProvider.GetEqualizerParameters(ushort deviceId, out IntPtr bands, ref int nbands) { bands = default; return DeviceStatus.NotSupported; }
    DeviceStatus INativeProvider.SetEqualizerParameters(ushort deviceId, IntPtr bands, int nbands) { return DeviceStatus.NotSupported; }
    bool INativeProvider.IsSettingProtectionEnabled(ushort deviceId) { return false; }
    IntPtr INativeProvider.GetSettingDetails(ushort deviceId, string guid) { return IntPtr.Zero; }
    bool INativeProvider.IsCertifiedForSkypeForBusiness(ushort deviceId) { return false; }
    bool INativeProvider.IsGnHidStdHidSupported(ushort deviceID) { return false; }
    DeviceStatus INativeProvider.GetHidWorkingState(ushort deviceId, out HidState state) { state = default; return DeviceStatus.NotSupported; }
    DeviceStatus INativeProvider.SetHidWorkingState(ushort deviceId, HidState state) { return DeviceStatus.NotSupported; }
    bool INativeProvider.IsFeatureSupported(ushort deviceId, DeviceFeature feature) { return false; }
    IntPtr INativeProvider.GetReturnCodeMessage(DeviceStatus code) { return IntPtr.Zero; }
    bool INativeProvider.IsFirmwareLockEnabled(ushort deviceId) { return false; }
    IntPtr INativeProvider.GetNpsUrlForApplication(string appName, string appVersion) { return IntPtr.Zero; }
    IntPtr INativeProvider.GetNpsUrl(ushort deviceId, string appName, string appVersion) { return IntPtr.Zero; }
    DeviceStatus INativeProvider.ProductRegistration(ushort deviceId, IntPtr prodRegInfo) { return DeviceStatus.NotSupported; }
    DeviceStatus INativeProvider.DownloadFirmwareUpdater(ushort deviceId, string authorizationId) { return DeviceStatus.NotSupported; }
    void INativeProvider.Reconnect() { }
    IntPtr INativeProvider.GetSupportedFeatures(ushort deviceID, out int count) { count = default; return IntPtr.Zero; }
    void INativeProvider.FreeSupportedFeatures(IntPtr features) { }
    DeviceStatus INativeProvider.RequestNoHangupToneNextTime(ushort deviceId) { return DeviceStatus.NotSupported; }
    void INativeProvider.FreeCharArray(IntPtr array) { }
    int INativeProvider.GetSupportedDeviceEvents(ushort deviceId) { return 0; }
    DeviceStatus INativeProvider.SetSubscribedDeviceEvents(ushort deviceId, int eventMask) { return DeviceStatus.NotSupported; }
    DeviceStatus INativeProvider.IsRemoteMmiv2InFocus(ushort deviceId, RemoteMmiType type, out bool isInFocus) { isInFocus = default; return DeviceStatus.NotSupported; }
    DeviceStatus INativeProvider.GetRemoteMmiv2Focus(ushort deviceId, RemoteMmiType type, RemoteMmiInput action, RemoteMmiPriority priority) { return DeviceStatus.NotSupported; }
    DeviceStatus INativeProvider.ReleaseRemoteMmiv2Focus(ushort deviceId, RemoteMmiType type) { return DeviceStatus.NotSupported; }
    DeviceStatus INativeProvider.SetRemoteMmiv2Action(ushort deviceId, RemoteMmiType type, RemoteMmiActionOutput outputAction) { return DeviceStatus.NotSupported; }
    void INativeProvider.RegisterRemoteMmiv2Callback(RemoteMmiFunc remoteMmiCallbackPointer) { }
    bool INativeProvider.PreloadDeviceInfo(string zipFileName) { return false; }
    DeviceStatus INativeProvider.PlayRingtone(ushort deviceId, byte level, byte type) { return DeviceStatus.NotSupported; }
    DeviceStatus INativeProvider.WriteHIDCommand(ushort deviceId, ushort HID_UsagePage, ushort HID_Usage, bool value) { return DeviceStatus.NotSupported; }
    void INativeProvider.GetAttachedFenlarioDevices(ref int count, IntPtr deviceInfoList) { }
    DeviceStatus INativeProvider.GetNamedAsset(ushort deviceId, string name, out IntPtr asset) { asset = default; return DeviceStatus.NotSupported; }
    void INativeProvider.FreeAsset(IntPtr asset) { }
    IntPtr INativeProvider.GetPanics(ushort deviceId) { return IntPtr.Zero; }
    void INativeProvider.FreePanicListType(IntPtr panicList) { }
    DeviceStatus INativeProvider.GetRemoteMmiv2Types(ushort deviceId, out IntPtr types, out int count) { types = default; count = default; return DeviceStatus.NotSupported; }
    void INativeProvider.FreeRemoteMmiTypes(IntPtr types) { }
    bool INativeProvider.IsHIDEventsFromNonFenlarioDevicesEnabled() { return false; }
    DeviceStatus INativeProvider.SetHIDEventsFromNonFenlarioDevices( bool hidEvents) { return DeviceStatus.NotSupported; }
    bool INativeProvider.IsStdHIDEventsFromFenlarioDevicesEnabled() { return false; }
    void INativeProvider.SetStdHIDEventsFromFenlarioDevices( bool hidEvents) { }
    void INativeProvider.RegisterDectInfoHandler( DectInformationFunc dectInfoCallbackPointer) { }
    void INativeProvider.FreeDectInfoStr(IntPtr dectInfo) { }
    void INativeProvider.FreeBatteryStatus(IntPtr batteryStatus) { }
}
