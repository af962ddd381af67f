/*
 * Declares the calls into the native device engine, most of them keyed by a ushort device id.
 * Initialize or InitializeV2 wires the first-scan, attach, detach and button callbacks, and the
 * Register members add further event callbacks. Each callback is a delegate marshalled as a
 * function pointer, so the caller must keep it referenced for as long as native code may call it.
 * Queries that return an IntPtr hand back unmanaged memory or strings, and the matching Free
 * members take that memory back. Many commands report their outcome as a DeviceStatus value.
 */
namespace ObmeVia
{
  using System;
  using System.Runtime.InteropServices;
  using System.Text;

  internal interface INativeProvider
  {
    /// <summary>
    /// The caller supplies the StringBuilder and passes its capacity as count, so native code knows
    /// how many characters it may write.
    /// </summary>
    DeviceStatus GetVersion(StringBuilder firmwareVersion, int count);

    /// <summary>
    /// Wires the five startup callbacks in one call, and the delegates must stay alive until
    /// Uninitialize. InitializeV2 has the same shape but takes a bool flag in place of instance.
    /// </summary>
    bool Initialize(
          [MarshalAs(UnmanagedType.FunctionPtr)] FirstScanForDevicesDoneFunc firstscanDoneCallbackPointer,
          [MarshalAs(UnmanagedType.FunctionPtr)] DeviceAttachedFunc deviceAttachedCallbackPointer,
          [MarshalAs(UnmanagedType.FunctionPtr)] DeviceRemovedFunc deviceDetachedCallbackPointer,
          [MarshalAs(UnmanagedType.FunctionPtr)] ButtonInDataRawHidFunc buttonInDataRawHidCallbackpointer,
          [MarshalAs(UnmanagedType.FunctionPtr)] ButtonInDataTranslatedFunc buttonInDataTranslatedCallbackpointer,
          uint instance,
          IntPtr configParams);

    /// <summary>
    /// Same as Initialize but takes the non-Fenlario detection flag instead of an instance number.
    /// </summary>
    bool InitializeV2(
        [MarshalAs(UnmanagedType.FunctionPtr)] FirstScanForDevicesDoneFunc firstscanDoneCallbackPointer,
        [MarshalAs(UnmanagedType.FunctionPtr)] DeviceAttachedFunc deviceAttachedCallbackPointer,
        [MarshalAs(UnmanagedType.FunctionPtr)] DeviceRemovedFunc deviceDetachedCallbackPointer,
        [MarshalAs(UnmanagedType.FunctionPtr)] ButtonInDataRawHidFunc buttonInDataRawHidCallbackpointer,
        [MarshalAs(UnmanagedType.FunctionPtr)] ButtonInDataTranslatedFunc buttonInDataTranslatedCallbackpointer,
        bool nonFenlarioDeviceDectection,
        IntPtr configParams);

    bool Uninitialize();

    bool IsFirstScanForDevicesDone();

    bool IsDeviceAttached(ushort deviceId);

    /// <summary>
    /// Uses the same buffer contract as GetVersion, scoped to one device.
    /// </summary>
    DeviceStatus GetFirmwareVersion(ushort deviceId, StringBuilder firmwareVersion, int count);

    /// <summary>
    /// Returns an unmanaged string pointer rather than a managed string, so the caller must convert
    /// it before use.
    /// </summary>
    IntPtr GetDeviceImagePath(ushort deviceId);

    IntPtr GetDeviceImageThumbnailPath(ushort deviceId);

    void SetAppId(string appId);

    /// <summary>
    /// Releases strings owned by a FenlarioDeviceInfo; use once per struct.
    /// </summary>
    void FreeDeviceInfo(FenlarioDeviceInfo deviceInfo);

    /// <summary>
    /// The status comes back as unmanaged memory through the out pointer, and FreeBatteryStatus is
    /// the member that releases it.
    /// </summary>
    DeviceStatus GetBatteryStatus(ushort deviceId, out IntPtr batteryStatus);

    bool ConnectToFenlarioApplication(string guid, string softphoneName);

    void DisconnectFromFenlarioApplication();

    /// <summary>
    /// The I1 attribute sends the flag as one byte to match a native one-byte bool. The same holds
    /// for every I1 parameter in this interface.
    /// </summary>
    void SetSoftphoneReady([MarshalAs(UnmanagedType.I1)]bool isReady);

    bool IsSoftphoneInFocus();

    /// <summary>
    /// Starts Bluetooth pairing on the device, and StopBtPairing ends it.
    /// </summary>
    DeviceStatus SetBtPairing(ushort deviceId);

    DeviceStatus SearchNewDevices(ushort deviceId);

    DeviceStatus StopBtPairing(ushort deviceId);

    DeviceStatus SetAutoPairing(ushort deviceId, bool value);

    bool GetAutoPairing(ushort deviceId);

    DeviceStatus ClearPairingList(ushort deviceId);

    DeviceStatus ConnectBtDevice(ushort deviceId);

    /// <summary>
    /// pairedDevice is a raw pointer, so the caller must first marshal the device record into
    /// unmanaged memory and keep it valid for the whole call.
    /// </summary>
    DeviceStatus ConnectNewDevice(ushort deviceId, IntPtr pairedDevice);

    DeviceStatus DisconnectBtDevice(ushort deviceId);

    IntPtr GetConnectedBtDeviceName(ushort deviceId);

    /// <summary>
    /// Turns an ErrorStatus, such as the one carried in FenlarioDeviceInfo, into an unmanaged
    /// message string.
    /// </summary>
    IntPtr GetErrorString(ErrorStatus errStatus);

    bool IsBusylightSupported(ushort deviceId);

    bool GetBusylightStatus(ushort deviceId);

    DeviceStatus SetBusylightStatus(ushort deviceId, [MarshalAs(UnmanagedType.I1)]bool value);

    void RegisterBusylightEvent([MarshalAs(UnmanagedType.FunctionPtr)]BusylightFunc busyLightCallbackPointer);

    void RegisterPairingListCallback([MarshalAs(UnmanagedType.FunctionPtr)]PairingList pairingListCallbackPointer);

    bool IsPairingListSupported(ushort deviceId);

    /// <summary>
    /// Returns an unmanaged list pointer, which the caller must pass to FreePairingList once it has
    /// read the list.
    /// </summary>
    IntPtr GetPairingList(ushort deviceId);

    void FreePairingList(IntPtr deviceList);

    DeviceStatus ConnectPairedDevice(ushort deviceId, IntPtr pairedDevice);

    DeviceStatus DisConnectPairedDevice(ushort deviceId, IntPtr pairedDevice);

    DeviceStatus ClearPairedDevice(ushort deviceId, IntPtr pairedDevice);

    bool IsRemoteMmiSupported(ushort deviceId);

    /// <summary>
    /// Takes button focus with an event pointer, and ReleaseButtonFocus gives it back using the
    /// same kind of pointer.
    /// </summary>
    DeviceStatus GetButtonFocus(ushort deviceId, IntPtr buttonTakeOverEvent);

    DeviceStatus ReleaseButtonFocus(ushort deviceId, IntPtr buttonTakeOverEvent);

    IntPtr GetSupportedButtonEvents(ushort deviceId);

    void FreeButtonEvents(IntPtr eventsSupported);

    void RegisterForGnpButtonEvent([MarshalAs(UnmanagedType.FunctionPtr)]ButtonGnpEventFunc buttonGnpEventCallbackPointer);

    /// <summary>
    /// Returns unmanaged settings memory that FreeDeviceSettings releases. SetSettings takes a
    /// settings pointer of the caller's own in the other direction.
    /// </summary>
    IntPtr GetSettings(ushort deviceId);

    DeviceStatus SetSettings(ushort deviceId, IntPtr setting);

    DeviceStatus FactoryReset(ushort deviceId);

    void FreeDeviceSettings(IntPtr setting);

    void FreeString(IntPtr stringPtr);

    IntPtr GetFailedSettingNames(ushort deviceId);

    IntPtr FreeFailedSettings(IntPtr setting);

    bool IsFactoryResetSupported(ushort deviceId);

    DeviceStatus SetOffHook(ushort deviceId, [MarshalAs(UnmanagedType.I1)]bool offHook);

    DeviceStatus SetRinger(ushort deviceId, [MarshalAs(UnmanagedType.I1)]bool ringer);

    bool IsOffHookSupported(ushort deviceId);

    bool IsRingerSupported(ushort deviceId);

    DeviceStatus SetMute(ushort deviceId, [MarshalAs(UnmanagedType.I1)]bool mute);

    bool IsMuteSupported(ushort deviceId);

    DeviceStatus SetHold(ushort deviceId, [MarshalAs(UnmanagedType.I1)]bool hold);

    bool IsHoldSupported(ushort deviceId);

    DeviceStatus SetOnline(ushort deviceId, [MarshalAs(UnmanagedType.I1)]bool audiolink);

    bool IsOnlineSupported(ushort deviceId);

    void ConfigureLogging(Logging flag, bool enable);

    void RegisterLoggingCallback([MarshalAs(UnmanagedType.FunctionPtr)]LoggingFunc loggingFuncEventCallbackPointer);

    IntPtr GetSearchDeviceList(ushort deviceId);

    DeviceStatus CheckForFirmwareUpdate(ushort deviceId, string authorizationKey);

    IntPtr GetLatestFirmwareInformation(ushort deviceId, string authorizationKey);

    IntPtr GetAllFirmwareInformation(ushort deviceId, string authorizationKey);

    void FreeFirmwareInfo(IntPtr firmwareInfo);

    void FreeFirmwareInfoList(IntPtr firmwareInfoList);

    IntPtr GetFirmwareFilePath(ushort deviceId, string version);

    DeviceStatus DownloadFirmware(ushort deviceId, string version, string authorizationKey);

    DeviceStatus UpdateFirmware(ushort deviceId, string filepath);

    DeviceStatus CancelFirmwareDownload(ushort deviceId);

    void RegisterFirmwareProgressCallBack([MarshalAs(UnmanagedType.FunctionPtr)]RegisterFirmwareUpdateProgressFunc registerFirmwareProgressCallbackPointer);

    bool IsUploadRingtoneSupported(ushort deviceId);

    DeviceStatus UploadRingtone(ushort deviceId, string fileName);

    IAudioFile GetAudioFileParametersForUpload(ushort deviceId);

    DeviceStatus UploadWavRingtone(ushort deviceID, string fileName);

    bool IsUploadImageSupported(ushort deviceId);

    DeviceStatus UploadImage(ushort deviceId, string fileName);

    void RegisterFileUploadProgress([MarshalAs(UnmanagedType.FunctionPtr)] RegisterFileUploadProgressFunc registerFileUploadProgressCallbackPointer);

    DeviceStatus SetWizardMode(ushort deviceId, IntPtr wizardMode);

    DeviceStatus GetWizardMode(ushort deviceId, out IntPtr wizardMode);

    DeviceStatus GetSecureConnectionMode(ushort deviceId, out IntPtr secureConnectionMode);

    bool IsSetDateTimeSupported(ushort deviceId);

    DeviceStatus SetDateTime(ushort deviceId, IntPtr dateTime);

    DeviceStatus SetTimestamp(ushort deviceId, IntPtr time);

    DeviceStatus GetTimestamp(ushort deviceId, out IntPtr result);

    DeviceStatus ConfigureDeviceLogging(ushort deviceId, bool enable);

    bool IsDeviceLogEnabled(ushort deviceId);

    void RegisterDeviceLogCallback([MarshalAs(UnmanagedType.FunctionPtr)]DeviceLoggingFunc deviceGnpEventCallbackPointer);

    void RegisterBatteryStatusUpdateCallBack([MarshalAs(UnmanagedType.FunctionPtr)]RegisterBatteryStatusUpdateFunc registerBatteryStatusUpdateCallbackPointer);

    /// <summary>
    /// Fills a caller-owned StringBuilder of capacity count, the same pattern as GetVersion.
    /// </summary>
    DeviceStatus GetESN(ushort deviceId, StringBuilder esn, int count);

    /// <summary>
    /// The returned map lives in unmanaged memory, and the caller must release it with FreeMap.
    /// </summary>
    IntPtr GetMultiESN(ushort deviceId);

    void FreeMap(IntPtr map);

    DeviceStatus GetCurrentLanguageCode(ushort deviceId, out ushort languageCode);

    DeviceStatus RegisterLeftEarbudStatus(ushort deviceId, [MarshalAs(UnmanagedType.FunctionPtr)] LeftEarbudFunc leftEarbudFuncEventCallbackPointer);

    DeviceStatus RegisterHearThroughSettingChangeHandler([MarshalAs(UnmanagedType.FunctionPtr)] HearThroughSettingChangeFunc hearThroughSettingChangeFuncEventCallbackPointer);

    bool IsLeftEarbudStatusSupported(ushort deviceId);

    bool GetLeftEarbudStatus(ushort deviceId);

    bool IsEqualizerSupported(ushort deviceId);

    bool IsEqualizerEnabled(ushort deviceId);

    DeviceStatus EnableEqualizer(ushort deviceId, [MarshalAs(UnmanagedType.I1)] bool value);

    /// <summary>
    /// bands receives an unmanaged array. nbands is passed by ref, so the call can report the band
    /// count back through it.
    /// </summary>
    DeviceStatus GetEqualizerParameters(ushort deviceId, out IntPtr bands, ref int nbands);

    /// <summary>
    /// bands must point to nbands consecutive band records in unmanaged memory.
    /// </summary>
    DeviceStatus SetEqualizerParameters(ushort deviceId, IntPtr bands, int nbands);

    bool IsSettingProtectionEnabled(ushort deviceId);

    IntPtr GetSettingDetails(ushort deviceId, string guid);

    bool IsCertifiedForSkypeForBusiness(ushort deviceId);

    bool IsGnHidStdHidSupported(ushort deviceID);

    DeviceStatus GetHidWorkingState(ushort deviceId, out HidState state);

    DeviceStatus SetHidWorkingState(ushort deviceId, HidState state);

    bool IsFeatureSupported(ushort deviceId, DeviceFeature feature);

    IntPtr GetReturnCodeMessage(DeviceStatus code);

    bool IsFirmwareLockEnabled(ushort deviceId);

    IntPtr GetNpsUrlForApplication(string appName, string appVersion);

    IntPtr GetNpsUrl(ushort deviceId, string appName, string appVersion);

    DeviceStatus ProductRegistration(ushort deviceId, IntPtr prodRegInfo);

    DeviceStatus DownloadFirmwareUpdater(ushort deviceId, string authorizationId);

    void Reconnect();

    /// <summary>
    /// count reports how many entries lie behind the returned pointer, and the caller releases that
    /// pointer with FreeSupportedFeatures.
    /// </summary>
    IntPtr GetSupportedFeatures(ushort deviceID, out int count);

    void FreeSupportedFeatures(IntPtr features);

    DeviceStatus RequestNoHangupToneNextTime(ushort deviceId);

    void FreeCharArray(IntPtr array);

    /// <summary>
    /// Returns the supported events packed into an int, the same form as the eventMask that
    /// SetSubscribedDeviceEvents takes.
    /// </summary>
    int GetSupportedDeviceEvents(ushort deviceId);

    DeviceStatus SetSubscribedDeviceEvents(ushort deviceId, int eventMask);

    /// <summary>
    /// The answer arrives through isInFocus, while the returned DeviceStatus only says whether the
    /// query itself succeeded.
    /// </summary>
    DeviceStatus IsRemoteMmiv2InFocus(ushort deviceId, RemoteMmiType type, out bool isInFocus);

    /// <summary>
    /// RemoteMmiInput values are powers of two, so several actions fit in one value; for example,
    /// TAP | DOUBLE_TAP = 4 + 8 = 12.
    /// </summary>
    DeviceStatus GetRemoteMmiv2Focus(ushort deviceId, RemoteMmiType type, RemoteMmiInput action, RemoteMmiPriority priority);

    DeviceStatus ReleaseRemoteMmiv2Focus(ushort deviceId, RemoteMmiType type);

    /// <summary>
    /// outputAction is passed by value as three colour bytes followed by a RemoteMmiSequence.
    /// </summary>
    DeviceStatus SetRemoteMmiv2Action(ushort deviceId, RemoteMmiType type, RemoteMmiActionOutput outputAction);

    void RegisterRemoteMmiv2Callback([MarshalAs(UnmanagedType.FunctionPtr)]RemoteMmiFunc remoteMmiCallbackPointer);

    bool PreloadDeviceInfo(string zipFileName);

    DeviceStatus PlayRingtone(ushort deviceId, byte level, byte type);

    DeviceStatus WriteHIDCommand(ushort deviceId, ushort HID_UsagePage, ushort HID_Usage, [MarshalAs(UnmanagedType.I1)]bool value);

    /// <summary>
    /// Because count is ref and the list is a plain pointer, the caller supplies the buffer, and
    /// count can carry a size in and a result back out.
    /// </summary>
    void GetAttachedFenlarioDevices(ref int count, IntPtr deviceInfoList);

    DeviceStatus GetNamedAsset(ushort deviceId, string name, out IntPtr asset);

    void FreeAsset(IntPtr asset);

    /// <summary>
    /// Returns unmanaged panic data, which the caller releases with FreePanicListType.
    /// </summary>
    IntPtr GetPanics(ushort deviceId);

    void FreePanicListType(IntPtr panicList);

    /// <summary>
    /// types points to count entries, and the caller must release them with FreeRemoteMmiTypes.
    /// </summary>
    DeviceStatus GetRemoteMmiv2Types(ushort deviceId, out IntPtr types, out int count);

    void FreeRemoteMmiTypes(IntPtr types);

    bool IsHIDEventsFromNonFenlarioDevicesEnabled();

    /// <summary>
    /// IsHIDEventsFromNonFenlarioDevicesEnabled reads back the switch that this call sets.
    /// </summary>
    DeviceStatus SetHIDEventsFromNonFenlarioDevices([MarshalAs(UnmanagedType.I1)] bool hidEvents);

    bool IsStdHIDEventsFromFenlarioDevicesEnabled();

    void SetStdHIDEventsFromFenlarioDevices([MarshalAs(UnmanagedType.I1)] bool hidEvents);

    void RegisterDectInfoHandler([MarshalAs(UnmanagedType.FunctionPtr)] DectInformationFunc dectInfoCallbackPointer);

    void FreeDectInfoStr(IntPtr dectInfo);

    void FreeBatteryStatus(IntPtr batteryStatus);
  }
}
