/*
 * Wraps a native device library and exposes its callbacks as .NET events. The constructor marshals
 * the optional configuration into unmanaged memory, calls InitializeV2 with the first set of
 * callbacks, and registers the rest only if that succeeds. Most callbacks copy native strings,
 * structs or arrays into managed objects, free the native memory through NativeProvider, then
 * raise the event on a thread-pool task so the native thread returns without waiting on
 * subscribers. Attach and detach callbacks maintain _availableDevices under deviceLock, while the
 * AvailableDevices property asks the native library afresh on every read. Dispose clears the list
 * and uninitializes the library.
 */
using static ObmeVia.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;

namespace ObmeVia
{
    /// <summary>
    /// Service for retrieving information about and interacting with devices.
    /// </summary>
    public class DeviceService : IDeviceService, IDisposable
    {
        #region Native callback functions
        /// <summary>
        /// Shared lock taken by the attach, detach, logging, progress, pairing-list and DECT
        /// callbacks, so their managed processing runs one at a time even when native code calls
        /// them from different threads.
        /// </summary>
        object deviceLock = new object();
        /// <summary>
        /// Raised when the native library reports that its first scan for devices is done; handlers
        /// run on a thread-pool task.
        /// </summary>
        public event EventHandler<EventArgs> FirstScanDone;
        /// <summary>
        /// These fields hold the delegates passed to native code. As instance fields they stay
        /// referenced as long as this service does; a delegate held only in a local could be
        /// collected while native code still holds its function pointer.
        /// </summary>
        private FirstScanForDevicesDoneFunc _firstScanDoneDelegate;
        private DeviceAttachedFunc _deviceAttachedDelegate;
        private DeviceRemovedFunc _deviceDetachedDelegate;
        private ButtonInDataRawHidFunc _buttonInDataRawHidDelegate;
        private ButtonInDataTranslatedFunc _buttonInDataTranslatedDelegate;
        private BusylightFunc _busyLightDelegate;
        private ButtonGnpEventFunc _buttonGnpRemoteMmiEventDelegate;
        private PairingList _pairingListDelegate;
        private LoggingFunc _loggingDelegate;
        private RegisterFirmwareUpdateProgressFunc _registerFirmwareUpdateProgressDelegate;
        private RegisterFileUploadProgressFunc _registerFileUploadProgressDelegate;
        private DeviceLoggingFunc _deviceLoggingDelegate;
        private RemoteMmiFunc _registerRemoteMmiDelegate;
        private RegisterBatteryStatusUpdateFunc _batteryStatusUpdatedelegate;
        private HearThroughSettingChangeFunc _hearThroughSettingChangeHandlerDelegate;
        private DectInformationFunc _dectInfoDelegate;

        /// <summary>
        /// Buffer for SdkVersion: its capacity of 50 is passed to GetVersion as the buffer length,
        /// and the same builder is reused on every read.
        /// </summary>
        public StringBuilder _version = new StringBuilder(50);

        /// <summary>
        /// Devices announced by the attach callback. Entries are added in DeviceAttachedEvent,
        /// removed in DeviceDetachedEvent and cleared by Dispose; AvailableDevices does not read
        /// this list.
        /// </summary>
        private readonly List<IDevice> _availableDevices;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceService"/> class.
        /// </summary>
        /// <param name="clientId">
        /// The client's identification.
        /// </param>
        /// <param name="detectNonFenlarioDevice">
        /// A value indicating whether devices from other manufacturers should be shown too.
        /// </param>
        internal DeviceService(string clientId, IConfigurationParams configurationParams, bool detectNonFenlarioDevice)
        {
            _availableDevices = new List<IDevice>();

            // The client id is set on the native side before InitializeV2 runs.
            SetClientId(clientId);
            // Every delegate is stored in a field before any of them is handed to native code.
            _firstScanDoneDelegate = FirstScanDoneEvent;
            _deviceDetachedDelegate = DeviceDetachedEvent;
            _deviceAttachedDelegate = DeviceAttachedEvent;
            _buttonInDataRawHidDelegate = ButtonCallbackRawEvent;
            _buttonInDataTranslatedDelegate = ButtonCallbackTranslatedEvent;
            _busyLightDelegate = BusyLightEvent;
            _buttonGnpRemoteMmiEventDelegate = ButtonRemoteMmiGnpEvent;
            _pairingListDelegate = PairingListEvent;
            _loggingDelegate = LoggingEvent;
            _registerFirmwareUpdateProgressDelegate = FirmwareUpdateProgressEvent;
            _registerFileUploadProgressDelegate = FileUploadProgressEvent;
            _deviceLoggingDelegate = DeviceLoggingEvent;
            _registerRemoteMmiDelegate = RemoteMmiv2Event;
            _batteryStatusUpdatedelegate = BatteryStatusUpdateEvent;
            _hearThroughSettingChangeHandlerDelegate = HearThroughSettingChangeHandlerEvent;
            _dectInfoDelegate = DectInfoEvent;

            // Stays IntPtr.Zero when no configuration is given, and that zero pointer is what
            // InitializeV2 then receives.
            var configParamsPtr = IntPtr.Zero;
            if (configurationParams != null)
            {
                var configParams = new ConfigParams();
                if (configurationParams.DeviceCatalogue != null)
                {
                    // The cast requires the concrete DeviceCatalogue, because only that class has
                    // the internal DeviceDataUpdatedDelegate. Any other IDeviceCatalogue
                    // implementation throws InvalidCastException here.
                    DeviceCatalogue deviceCatalogue = (DeviceCatalogue)configurationParams.DeviceCatalogue;
                    var deviceCatalogueParams = new DeviceCatalogueParams()
                    {
                        PreloadZipFile = configurationParams.DeviceCatalogue.PreloadZipFile,
                        DelayInSecondsBeforeStartingRefresh = configurationParams.DeviceCatalogue.DelayInSecondsBeforeStartingRefresh,
                        RefreshAtConnect = configurationParams.DeviceCatalogue.RefreshAtConnect,
                        RefreshAtStartup = configurationParams.DeviceCatalogue.RefreshAtStartup,
                        RefreshScope = configurationParams.DeviceCatalogue.RefreshScope,
                        FetchDataForUnknownDevicesInTheBackground = configurationParams.DeviceCatalogue.FetchDataForUnknownDevicesInTheBackground,
                        DeviceDataUpdatedCallbackPointer = deviceCatalogue.DeviceDataUpdatedDelegate
                    };
                    // Unmanaged block sized to the struct layout. Only its pointer goes into
                    // ConfigParams, so the native side reads the catalogue settings through this
                    // memory.
                    var deviceCatalogueParamsPtr = Marshal.AllocHGlobal(Marshal.SizeOf<DeviceCatalogueParams>());
                    // fDeleteOld is false because the freshly allocated block holds no earlier
                    // structure whose contents would need releasing.
                    Marshal.StructureToPtr(deviceCatalogueParams, deviceCatalogueParamsPtr, false);
                    configParams.DeviceCatalogueParams = deviceCatalogueParamsPtr;
                }

                if (configurationParams.CloudConfig != null)
                {
                    var configParamsCloud = new ConfigParamsCloud
                    {
                        BlockAllNetworkAccess = configurationParams.CloudConfig.BlockAllNetworkAccess,
                        BaseUrlCapabilities = configurationParams.CloudConfig.BaseUrlCapabilities,
                        BaseUrlFw = configurationParams.CloudConfig.BaseUrlFirmware,
                        Proxy = configurationParams.CloudConfig.Proxy
                    };
                    // Same pattern as the catalogue block: allocate to the struct size, copy the
                    // values in, and store only the pointer in ConfigParams.
                    var configParamsCloudPtr = Marshal.AllocHGlobal(Marshal.SizeOf<ConfigParamsCloud>());
                    Marshal.StructureToPtr(configParamsCloud, configParamsCloudPtr, false);
                    configParams.CloudConfigParams = configParamsCloudPtr;
                }

                // Reserved2 is copied into unmanaged ANSI memory. A null string yields
                // IntPtr.Zero.
                configParams.Reserved2 = Marshal.StringToHGlobalAnsi(configurationParams.Reserved2);

                // The outer struct is marshalled last because StructureToPtr copies the field
                // values at the time of the call. The pointer fields set above must already be
                // filled in.
                configParamsPtr = Marshal.AllocHGlobal(Marshal.SizeOf<ConfigParams>());
                Marshal.StructureToPtr(configParams, configParamsPtr, false);
            }            

            // InitializeV2 receives the first-scan, attach, detach and both button callbacks, the
            // non-Fenlario flag and the configuration pointer. The other callbacks are registered
            // only when it returns true.
            if (NativeProvider.InitializeV2(
                _firstScanDoneDelegate,
                _deviceAttachedDelegate,
                _deviceDetachedDelegate,
                _buttonInDataRawHidDelegate,
                _buttonInDataTranslatedDelegate,
                detectNonFenlarioDevice,
                configParamsPtr))
            {
                // These registrations come after a successful initialization. Each passes a
                // delegate stored in a field so it remains callable later.
                NativeProvider.RegisterBusylightEvent(_busyLightDelegate);
                NativeProvider.RegisterForGnpButtonEvent(_buttonGnpRemoteMmiEventDelegate);
                NativeProvider.RegisterPairingListCallback(_pairingListDelegate);
                NativeProvider.RegisterLoggingCallback(_loggingDelegate);
                NativeProvider.RegisterFirmwareProgressCallBack(_registerFirmwareUpdateProgressDelegate);
                NativeProvider.RegisterFileUploadProgress(_registerFileUploadProgressDelegate);
                NativeProvider.RegisterDeviceLogCallback(_deviceLoggingDelegate);
                NativeProvider.RegisterRemoteMmiv2Callback(_registerRemoteMmiDelegate);
                NativeProvider.RegisterBatteryStatusUpdateCallBack(_batteryStatusUpdatedelegate);
                NativeProvider.RegisterHearThroughSettingChangeHandler(_hearThroughSettingChangeHandlerDelegate);
                NativeProvider.RegisterDectInfoHandler(_dectInfoDelegate);
            }
            else
            {
                // On a failed initialization the list is cleared and Uninitialize is called. The
                // constructor still completes, and the returned object has none of the later
                // callbacks registered.
                Dispose();
            }
        }

        /// <summary>
        /// Maps the firmware status to a fixed message and forwards the id, type, status and
        /// percentage unchanged. For example, status Completed with percentage 100 raises args
        /// carrying "File download completed." and 100.
        /// </summary>
        private void FirmwareUpdateProgressEvent(ushort deviceId, FirmwareEventType type, FirmwareEventStatus status, ushort percentage)
        {
            // Default text kept for any status value the switch does not list.
            string message = "File download in Progress...";
            lock (deviceLock)
            {
                switch (status)
                {
                    case FirmwareEventStatus.InProgress:
                        message = "File download in progress...";
                        break;
                    case FirmwareEventStatus.Initiating:
                        message = "File download initiating...";
                        break;
                    case FirmwareEventStatus.Completed:
                        message = "File download completed.";
                        break;
                    case FirmwareEventStatus.FileDownloadInProgress:
                        message = "File download is already in progress";
                        break;
                    case FirmwareEventStatus.Cancelled:
                        message = "File download cancelled.";
                        break;
                    case FirmwareEventStatus.FileNotAvailable:
                        message = "File not available for the selected Version.";
                        break;
                    case FirmwareEventStatus.FileNotAccessible:
                        message = "Incorrect File path for the selected Version.";
                        break;
                    case FirmwareEventStatus.FileAlreadyPresent:
                        message = "File already present in the downloaded path.";
                        break;
                    case FirmwareEventStatus.NotAllowed:
                        message = "Operation not allowed";
                        break;
                    case FirmwareEventStatus.NetworkError:
                        message = "Network Error while File download.";
                        break;
                    case FirmwareEventStatus.SslError:
                        message = "Secure Certificate Error while File download.";
                        break;
                    case FirmwareEventStatus.DownloadError:
                        message = "File download failed.";
                        break;
                    case FirmwareEventStatus.UpdateError:
                        message = "Error during Firmware update.";
                        break;
                    case FirmwareEventStatus.InvalidAuthorization:
                        message = "Invalid Authorization. Please contact your adminstrator.";
                        break;
                }
                // Only the message choice and the task start run inside the lock. Handlers execute
                // later on a pool thread, so slow subscribers do not hold deviceLock.
                Task.Run(() => FirmwareUpdateProgressInput?.Invoke(this, new FirmwareUpdateProgressEventArgs { DeviceId = deviceId, Type = type, Status = status, Percentage = percentage, Message = message }));
            }
        }

        /// <summary>
        /// Same scheme as firmware progress, with three mapped statuses. Any other status keeps the
        /// default in-progress text.
        /// </summary>
        private void FileUploadProgressEvent(ushort deviceId, UploadEventStatus status, ushort percentage)
        {
            string message = "File upload in progress...";
            lock (deviceLock)
            {
                switch (status)
                {
                    case UploadEventStatus.InProgress:
                        message = "File upload in progress...";
                        break;
                    case UploadEventStatus.Completed:
                        message = "File upload completed.";
                        break;
                    case UploadEventStatus.Error:
                        message = "File upload failed.";
                        break;
                }
                Task.Run(() => FileUploadProgressInput?.Invoke(this, new FileUploadProgressEventArgs { DeviceId = deviceId, Status = status, Percentage = percentage, Message = message }));
            }
        }

        /// <summary>
        /// Returns to native code at once and leaves the pointer to be read and freed later on a
        /// pool thread. The string must stay valid in native memory until FreeString runs.
        /// </summary>
        private void LoggingEvent(IntPtr message)
        {
            ProcessLoggingInputAsync(message);
        }

        /// <summary>
        /// As an async void method it returns to LoggingEvent at the first await, and nothing waits
        /// for or observes its completion.
        /// </summary>
        private async void ProcessLoggingInputAsync(IntPtr message)
        {
            await Task.Run(() =>
            {
                lock (deviceLock)
                {
                    // The text is copied into a managed string first. The handler task captures
                    // only this copy, and the pointer is freed below.
                    string data = Marshal.PtrToStringAnsi(message);
                    Task.Run(() => LoggingInput?.Invoke(this, new LoggingEventArgs()
                    {
                        Data = data
                    }));
                    NativeProvider.FreeString(message);
                }
            });
        }

        /// <summary>
        /// Same hand-off as LoggingEvent, with the device id carried along to the event args.
        /// </summary>
        private void DeviceLoggingEvent(ushort deviceId, IntPtr message)
        {
            ProcessDeviceEventLoggingInputAsync(deviceId, message);
        }

        private async void ProcessDeviceEventLoggingInputAsync(ushort deviceId, IntPtr message)
        {
            await Task.Run(() =>
            {
                lock (deviceLock)
                {
                    // Copied and then freed straight away, still inside the lock, so the event
                    // task never touches native memory.
                    var payload = Marshal.PtrToStringAnsi(message);
                    NativeProvider.FreeString(message);
                    Task.Run(() => DeviceLoggingInput?.Invoke(this, new DeviceLoggingEventArgs()
                    {
                        DeviceId = deviceId,
                        Data = payload
                    }));
                }
            });
        }

        public event EventHandler<DeviceAddedEventArgs> DeviceAdded;

        public event EventHandler<DeviceRemovedEventArgs> DeviceRemoved;

        public event EventHandler<TranslatedButtonInputEventArgs> TranslatedButtonInput;

        public event EventHandler<RawButtonInputEventArgs> RawButtonInput;

        public event EventHandler<ButtonConfigurationEventArgs> ButtonConfigurationInput;

        public event EventHandler<BluetoothPairingListEventArgs> BluetoothPairingList;

        public event EventHandler<LoggingEventArgs> LoggingInput;

        public event EventHandler<FirmwareUpdateProgressEventArgs> FirmwareUpdateProgressInput;

        public event EventHandler<FileUploadProgressEventArgs> FileUploadProgressInput;

        public event EventHandler<DeviceLoggingEventArgs> DeviceLoggingInput;

        public event EventHandler<RemoteMmiv2EventArgs> RemoteMmiv2Input;

        public event EventHandler<BatteryStatusUpdateEventArgs> BatteryStatusUpdateInput;

        public event EventHandler<HearThroughSettingChangeHandlerEventArgs> HearThroughSettingChangeHandlerInput;

        public event EventHandler<DectInformationEventArgs> DectInformationInput;

        /// <summary>
        /// Takes no lock and touches no native data; it only forwards the notification to a pool
        /// thread.
        /// </summary>
        private void FirstScanDoneEvent()
        {
            Task.Run(() => FirstScanDone?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>
        /// Builds a managed Device from the native struct. Every string pointer is copied with
        /// PtrToStringAnsi before FreeDeviceInfo releases them, then the device is recorded and
        /// announced.
        /// </summary>
        private void DeviceAttachedEvent(FenlarioDeviceInfo deviceInfo)
        {
            Device device;
            lock (deviceLock)
            {
                device = new Device
                {
                    DeviceId = deviceInfo.DeviceId,
                    ProductId = deviceInfo.ProductId,
                    VendorId = deviceInfo.VendorId,
                    Name = Marshal.PtrToStringAnsi(deviceInfo.DeviceName),
                    ParentInstanceId = Marshal.PtrToStringAnsi(deviceInfo.ParentInstanceId),
                    UsbDevicePath = Marshal.PtrToStringAnsi(deviceInfo.UsbDevicePath),
                    ErrorStatus = deviceInfo.ErrorStatus,
                    IsDongleDevice = deviceInfo.IsDongleDevice,
                    DongleName = Marshal.PtrToStringAnsi(deviceInfo.DongleName),
                    VariantType = Marshal.PtrToStringAnsi(deviceInfo.VariantType),
                    ElectronicSerialNumber = Marshal.PtrToStringAnsi(deviceInfo.ElectronicSerialNumber),
                    IsInFirmwareUpdateMode = deviceInfo.IsInFirmwareUpdateMode,
                    DeviceConnectionType = deviceInfo.DeviceConnectionType
                };
                // From here on the pointer fields of deviceInfo must not be read. Everything
                // needed was copied above.
                NativeProvider.FreeDeviceInfo(deviceInfo);

                // A device already present by Equals is neither added again nor announced, so
                // DeviceAdded fires only for entries that actually enter the list.
                lock (_availableDevices)
                {
                    if (_availableDevices.Contains(device) == false)
                    {
                        _availableDevices.Add(device);
                        // Starts a fire-and-forget read of IsBatteryStatusSupported on a pool
                        // thread. Any work that getter does stays off the native callback thread.
                        GetBatteryStatusAsync(device);
                        Task.Run(() => DeviceAdded?.Invoke(this, new DeviceAddedEventArgs() { Device = device }));
                    }
                }
                // Force a GC to ensure that functions being called in a var managed thread are still accessible.
                System.GC.Collect();
            }
        }

        /// <summary>
        /// Awaits the property read and discards the value. Being async void, callers cannot await
        /// it.
        /// </summary>
        private static async void GetBatteryStatusAsync(Device device)
        {
            await Task.Run(() => device.IsBatteryStatusSupported);
        }

        /// <summary>
        /// Removes the first listed device whose DeviceId matches and raises DeviceRemoved with
        /// that object. An unknown id or an empty list raises nothing.
        /// </summary>
        private void DeviceDetachedEvent(ushort deviceId)
        {
            lock (deviceLock)
            {
                if (_availableDevices.Count <= 0) return;

                // If two entries share an id, only the first is removed on this call.
                var detachedDevice = _availableDevices.FirstOrDefault(s => s.DeviceId == deviceId);
                if (detachedDevice != null)
                {
                    try
                    {
                        // A failure while removing is ignored, and DeviceRemoved is still raised
                        // for the device.
                        _availableDevices.Remove(detachedDevice);
                    }
                    catch { /* ignore error */ }

                    Task.Run(() => DeviceRemoved?.Invoke(this, new DeviceRemovedEventArgs() { Device = detachedDevice }));
                }
            }            
        }

        /// <summary>
        /// Usage page and usage are passed through as raw HID values, without translation to a
        /// ButtonId.
        /// </summary>
        private void ButtonCallbackRawEvent(ushort deviceId, ushort usagePage, ushort usage, bool buttonInData)
        {
            Task.Run(() => RawButtonInput?.Invoke(this, new RawButtonInputEventArgs
            {
                DeviceId = deviceId,
                UsagePage = usagePage,
                Usage = usage,
                Value = buttonInData
            }));
        }

        private void ButtonCallbackTranslatedEvent(ushort deviceId, ButtonId buttonId, bool buttonInData)
        {
            Task.Run(() => TranslatedButtonInput?.Invoke(this, new TranslatedButtonInputEventArgs
            {
                DeviceId = deviceId,
                ButtonId = buttonId,
                Value = buttonInData
            }));
        }

        /// <summary>
        /// Busylight changes are reported through TranslatedButtonInput with ButtonId.BusyLight
        /// rather than through their own event, so subscribers tell them apart by ButtonId.
        /// </summary>
        private void BusyLightEvent(ushort deviceId, bool busyLight)
        {
            Task.Run(() => TranslatedButtonInput?.Invoke(this, new TranslatedButtonInputEventArgs
            {
                DeviceId = deviceId,
                ButtonId = ButtonId.BusyLight,
                Value = busyLight
            }));
        }

        /// <summary>
        /// Follows a three-level pointer chain: event struct, then its info struct, then the
        /// event-type struct. Each level is copied with PtrToStructure.
        /// </summary>
        private void ButtonRemoteMmiGnpEvent(ushort deviceId, IntPtr buttonTakeOverEvent)
        {
            var buttonTakeOverEventInfoPtr = (ButtonTakeOverEvent)Marshal.PtrToStructure(buttonTakeOverEvent,
                typeof(ButtonTakeOverEvent));
            var buttonTakeOverEventInfo =
                (ButtonTakeOverEventInfo)Marshal.PtrToStructure(buttonTakeOverEventInfoPtr.buttonTakeOverEventInfo,
                    typeof(ButtonTakeOverEventInfo));
            var buttonTakeOverEventType =
                (ButtonTakeOverEventType)Marshal.PtrToStructure(buttonTakeOverEventInfo.buttonTakeOverEventType,
                    typeof(ButtonTakeOverEventType));

            // The native data is freed only after all three structures have been copied. The event
            // task then reads just the managed copies.
            NativeProvider.FreeRemoteMmiTypes(buttonTakeOverEvent);

            Task.Run(() => ButtonConfigurationInput?.Invoke(this, new ButtonConfigurationEventArgs
            {
                DeviceId = deviceId,
                ButtonTypekey = buttonTakeOverEventInfo.ButtonTypeKey,
                ButtonEventTypeKey = buttonTakeOverEventType.Key
            }));
        }

        /// <summary>
        /// Reads a native pairing list into BluetoothDevice objects. A zero pointer gives an empty
        /// list with status None, and the event is raised in both cases.
        /// </summary>
        private void PairingListEvent(ushort deviceId, IntPtr pairingList)
        {
            lock (deviceLock)
            {
                var availableDevices = new List<IBluetoothDevice>();
                var deviceSearchStatus = DeviceSearchStatus.None;
                if (pairingList != IntPtr.Zero)
                {
                    var bluetoothDeviceList = (FenlarioPairingList)Marshal.PtrToStructure(pairingList, typeof(FenlarioPairingList));
                    deviceSearchStatus = bluetoothDeviceList.SearchStatus;
                    // The count comes from the native struct, so an array of count
                    // FenlarioPairedDevice values is read in sequence.
                    var pairedDevice = new FenlarioPairedDevice[bluetoothDeviceList.PairedDeviceCount];
                    // Stride between consecutive entries. With entry size N starting at address P,
                    // entries are read at P, P+N, P+2N and so on.
                    int sizeOfDevice = Marshal.SizeOf(typeof(FenlarioPairedDevice));
                    for (int i = 0; i < bluetoothDeviceList.PairedDeviceCount; i++)
                    {
                        // Reads from the current position, which the end of each iteration moves
                        // forward by one entry.
                        pairedDevice[i] = (FenlarioPairedDevice)Marshal.PtrToStructure(bluetoothDeviceList.PairedDeviceInfo, typeof(FenlarioPairedDevice));
                        // Devices are collected only while the search status is None. With any
                        // other status the entries are still stepped over, but the list stays
                        // empty.
                        if (deviceSearchStatus == DeviceSearchStatus.None)
                        {
                            try
                            {
                                // If building one device throws, for example in the MacAddress
                                // constructor, only that device is skipped and the loop continues.
                                availableDevices.Add(new BluetoothDevice
                                {
                                    BluetoothAddress = new MacAddress(pairedDevice[i].DeviceBTAddr),
                                    Name = pairedDevice[i].DeviceName,
                                    IsConnected = pairedDevice[i].IsConnected
                                });
                            }
                            catch { /* ignore error */ }
                        }
                        // Pointer arithmetic uses the width that matches the process: ToInt64 for
                        // 64-bit and ToInt32 for 32-bit, where ToInt32 on a 64-bit address could
                        // overflow.
                        if (Environment.Is64BitProcess)
                        {
                            bluetoothDeviceList.PairedDeviceInfo = (IntPtr)(bluetoothDeviceList.PairedDeviceInfo.ToInt64() + sizeOfDevice);
                        }
                        else
                        {
                            bluetoothDeviceList.PairedDeviceInfo = (IntPtr)(bluetoothDeviceList.PairedDeviceInfo.ToInt32() + sizeOfDevice);
                        }
                    }
                    // Freed through the original pairingList pointer, not the advanced entry
                    // pointer, after every entry has been read.
                    NativeProvider.FreePairingList(pairingList);
                }
                // Runs inside the lock but only queues the task. Handlers receive the list built
                // above.
                Task.Run(() => BluetoothPairingList?.Invoke(this, new BluetoothPairingListEventArgs
                {
                    DeviceId = deviceId,
                    AvailableDevices = availableDevices,
                    SearchStatus = deviceSearchStatus
                }));
            }
        }

        private void RemoteMmiv2Event(ushort deviceId, RemoteMmiType type, RemoteMmiInput action)
        {
            Task.Run(() => RemoteMmiv2Input?.Invoke(this, new RemoteMmiv2EventArgs
            {
                DeviceId = deviceId,
                Type = type,
                Action = action
            }));
        }

        /// <summary>
        /// Decoding is left to Helpers. A null result raises no event; otherwise each field is
        /// copied into the args.
        /// </summary>
        private void BatteryStatusUpdateEvent(ushort deviceId, IntPtr batteryStatusPtr)
        {
            var batteryStatus = Helpers.ExtractBatteryStatusFromNativePtr(batteryStatusPtr);
            if (batteryStatus != null)
                Task.Run(() => BatteryStatusUpdateInput?.Invoke(this, new BatteryStatusUpdateEventArgs
                {
                    DeviceId = deviceId,
                    LevelInPercent = batteryStatus.LevelInPercent,
                    Charging = batteryStatus.Charging,
                    BatteryLow = batteryStatus.BatteryLow,
                    Component = batteryStatus.Component,
                    ExtraUnits = batteryStatus.ExtraUnits
                }));
        }

        /// <summary>
        /// Reports the new hear-through setting state, with no lock or native memory involved.
        /// </summary>
        private void HearThroughSettingChangeHandlerEvent(ushort deviceId, bool value)
        {
            Task.Run(() => HearThroughSettingChangeHandlerInput?.Invoke(this, new HearThroughSettingChangeHandlerEventArgs
            {
                DeviceId = deviceId,
                Enabled = value
            }));
        }

        /// <summary>
        /// Decodes a native DECT info struct into DectInformation and raises DectInformationInput.
        /// Whatever happens, the native pointer is handed to FreeDectInfoStr.
        /// </summary>
        private void DectInfoEvent(ushort deviceId, IntPtr dectInfoPtr)
        {
            DectInformation dectInformationObject;
            lock (deviceLock)
            {
                try
                {
                    // A zero pointer raises no event, but the finally block still passes it to
                    // FreeDectInfoStr.
                    if (dectInfoPtr != IntPtr.Zero)
                    {
                        var dectInfoObject = (DectInfo)Marshal.PtrToStructure(dectInfoPtr, typeof(DectInfo));
                        dectInformationObject = new DectInformation();

                        dectInformationObject.DectInfoType = dectInfoObject.DectType;
                        // The type selects which view of the union is read: DectDensity reads the
                        // density fields, and any other type reads the error-count fields from the
                        // same storage.
                        if (dectInformationObject.DectInfoType == DectInfoType.DectDensity)
                        {
                            dectInformationObject.DectInfoDensity = new DectInfoDensity
                            {
                                SumMeasuredRSSI = dectInfoObject.DectUnion.DectDensity.SumMeasuredRSSI,
                                MaximumReferenceRSSI =
                                    dectInfoObject.DectUnion.DectDensity.MaximumReferenceRSSI,
                                NumberMeasuredSlots =
                                    dectInfoObject.DectUnion.DectDensity.NumberMeasuredSlots,
                                DataAgeSeconds = dectInfoObject.DectUnion.DectDensity.DataAgeSeconds
                            };
                        }
                        else
                        {
                            dectInformationObject.DectInfoErrorCount = new DectInfoErrorCount
                            {
                                SyncError = dectInfoObject.DectUnion.DectErrorCount.SyncError,
                                AErrors = dectInfoObject.DectUnion.DectErrorCount.AErrors,
                                XErrors = dectInfoObject.DectUnion.DectErrorCount.XErrors,
                                ZErrors = dectInfoObject.DectUnion.DectErrorCount.ZErrors,
                                HUBSyncErrors =
                                    dectInfoObject.DectUnion.DectErrorCount.HUBSyncErrors,
                                HUBAFieldErrors =
                                    dectInfoObject.DectUnion.DectErrorCount.HUBAFieldErrors,
                                HandoverCount =
                                    dectInfoObject.DectUnion.DectErrorCount.HandoverCount
                            };
                        }

                        // Raw bytes are copied only when the length is positive. With length zero,
                        // RawData keeps whatever value DectInformation gives it.
                        if (dectInfoObject.RawDataLen > 0)
                        {
                            dectInformationObject.RawData = new byte[dectInfoObject.RawDataLen];
                            // Copies exactly RawDataLen bytes. If that exceeds the source array
                            // length, Array.Copy throws, the catch below swallows it, and no event
                            // is raised.
                            Array.Copy(dectInfoObject.RawData, dectInformationObject.RawData,
                                dectInfoObject.RawDataLen);
                        }

                        Task.Run(() => DectInformationInput?.Invoke(this, new DectInformationEventArgs
                        {
                            DeviceId = deviceId,
                            DectInformation = dectInformationObject
                        }));
                    }
                }
                catch
                {
                    /* ignore error */
                }
                finally
                {
                    // Runs after success, after an exception, and also for the zero-pointer case.
                    NativeProvider.FreeDectInfoStr(dectInfoPtr);
                }
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the collection of currently available devices.
        /// </summary>
        public ReadOnlyCollection<IDevice> AvailableDevices
        {
            // Queries the native library on each read, so the result can differ from
            // _availableDevices. It fills a caller-allocated buffer, converts each entry, frees
            // that entry's native strings and steps to the next.
            get
            {
                var devices = new List<IDevice>();
                // Passed in as the capacity of the buffer in entries and updated by the native
                // call to the number written. For example, with 2 devices attached the loop runs
                // twice.
                var numOfDevicesRef = 65535;
                var devicePtr = Marshal.AllocHGlobal(Marshal.SizeOf<FenlarioDeviceInfo>() * numOfDevicesRef);
                try
                {
                    NativeProvider.GetAttachedFenlarioDevices(ref numOfDevicesRef, devicePtr);
                    // A count of zero gives an empty collection.
                    if (devicePtr != IntPtr.Zero && numOfDevicesRef > 0)
                    {
                        var unmanagedPointer = devicePtr;
                        int sizeOfDevice = Marshal.SizeOf<FenlarioDeviceInfo>();
                        for (int i = 0; i < numOfDevicesRef; i++)
                        {
                            var availableDevice = Marshal.PtrToStructure<FenlarioDeviceInfo>(unmanagedPointer);
                            var device1 = new Device
                            {
                                DeviceId = availableDevice.DeviceId,
                                ProductId = availableDevice.ProductId,
                                VendorId = availableDevice.VendorId,
                                Name = Marshal.PtrToStringAnsi(availableDevice.DeviceName),
                                ParentInstanceId = Marshal.PtrToStringAnsi(availableDevice.ParentInstanceId),
                                UsbDevicePath = Marshal.PtrToStringAnsi(availableDevice.UsbDevicePath),
                                ErrorStatus = availableDevice.ErrorStatus,
                                IsDongleDevice = availableDevice.IsDongleDevice,
                                DongleName = Marshal.PtrToStringAnsi(availableDevice.DongleName),
                                VariantType = Marshal.PtrToStringAnsi(availableDevice.VariantType),
                                ElectronicSerialNumber =
                                    Marshal.PtrToStringAnsi(availableDevice.ElectronicSerialNumber),
                                IsInFirmwareUpdateMode = availableDevice.IsInFirmwareUpdateMode,
                                DeviceConnectionType = availableDevice.DeviceConnectionType
                            };
                            devices.Add(device1);
                            // Freed only after every string pointer of this entry has been copied
                            // into device1.
                            NativeProvider.FreeDeviceInfo(availableDevice);
                            // Advances by one struct size, using the pointer width of the process,
                            // the same way the pairing-list loop does.
                            if (Environment.Is64BitProcess) { unmanagedPointer = (IntPtr)(unmanagedPointer.ToInt64() + sizeOfDevice); }
                            else { unmanagedPointer = (IntPtr)(unmanagedPointer.ToInt32() + sizeOfDevice); }
                        }
                    }
                }
                /* This catch is intentionally left empty to disable pop up messages from __chkstk */
                catch { }
                finally
                {
                    // The buffer is released even when the native call or the conversion throws.
                    // The devices converted before the failure are still returned.
                    Marshal.FreeHGlobal(devicePtr);
                }
                // A read-only wrapper over a list created for this call, so later reads do not
                // change it.
                return devices.AsReadOnly();
            }
        }

        /// <summary>
        /// Gets the SDKs version.
        /// </summary>
        public string SdkVersion
        {
            get
            {
                // The native call writes into the shared builder up to its capacity. Every read
                // reuses the same instance and returns its current content.
                NativeProvider.GetVersion(_version, _version.Capacity);
                return _version.ToString();
            }
        }

        /// <summary>
        /// Gets a value indicating whether HID events are provided from devices not made by Fenlario.
        /// </summary>
        public bool IsHIDEventsFromNonFenlarioDevicesEnabled
        {
            get
            {
                return NativeProvider.IsHIDEventsFromNonFenlarioDevicesEnabled();
            }
        }

        /// <summary>
        /// Gets a value indicating whether HID events are parsed according to HID API standard.
        /// </summary>
        public bool IsStdHIDEventsFromFenlarioDevicesEnabled
        {
            get
            {
                return NativeProvider.IsStdHIDEventsFromFenlarioDevicesEnabled();
            }
        }

        /// <summary>
        /// Sets the client's identification.
        /// </summary>
        /// <param name="clientId">The client's identification.</param>
        public void SetClientId(string clientId)
        {
            NativeProvider.SetAppId(clientId);
        }

        public void LoggingConfiguration(Logging flag, bool enable)
        {
            NativeProvider.ConfigureLogging(flag, enable);
        }

        public string GetReturnCodeMessage(DeviceStatus code)
        {
            // Converts the native message pointer for the given status code into a managed string.
            return Marshal.PtrToStringAnsi(NativeProvider.GetReturnCodeMessage(code));
        }

        public string GetNpsUrlForApplication(string appName, string appVersion)
        {
            // The returned native string is copied first and then released with FreeString, so the
            // URL returned is independent of native memory.
            var ret = NativeProvider.GetNpsUrlForApplication(appName, appVersion);
            var npsUrl = Marshal.PtrToStringAnsi(ret);
            NativeProvider.FreeString(ret);
            return npsUrl;
        }

        /// <summary>
        /// Reconnecting is not supported; the status check reports this.
        /// </summary>
        public void Reconnect()
        {
            // No native call is made. The outcome depends entirely on how
            // CheckDeviceStatusForExceptions treats NotSupported.
            Helpers.CheckDeviceStatusForExceptions(DeviceStatus.NotSupported);
        }

        public bool PreloadDeviceInfo(string zipFileName)
        {
            return NativeProvider.PreloadDeviceInfo(zipFileName);
        }

        public DeviceStatus SetHIDEventsFromNonFenlarioDevices(bool hidEvents)
        {
            // The status is checked first and returned only if the check does not throw.
            var status = NativeProvider.SetHIDEventsFromNonFenlarioDevices(hidEvents);
            Helpers.CheckDeviceStatusForExceptions(status);
            return status;
        }


        public void SetStdHIDEventsFromFenlarioDevices(bool hidEvents)
        {
            NativeProvider.SetStdHIDEventsFromFenlarioDevices(hidEvents);
        }
        #endregion

        #region default Dispose method
        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or
        /// resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Also called by the constructor after a failed initialization. The list is cleared
            // before the native library is uninitialized.
            _availableDevices.Clear();
            NativeProvider.Uninitialize();
        }
        #endregion
    }
}
