/*
 * Converts between the managed setting, button, pairing, firmware, serial-number, equalizer and
 * remote-MMI models and the native structures returned or consumed by Helpers.NativeProvider. The
 * read methods take a pointer from a native call and marshal a header struct holding a count and
 * an element pointer. They then walk that contiguous element array by adding Marshal.SizeOf of the
 * element type to a copied cursor on each pass, building one managed object per element, and hand
 * the original pointer back to the matching native Free call. The write methods reverse this:
 * allocate unmanaged memory with AllocHGlobal, write element i at base + i * size with
 * StructureToPtr, point a header at it, call the native setter and release the memory afterwards.
 * The methods are static and share no state, so calls may come in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace ObmeVia
{
    /// <summary>
    /// Static conversion helpers only; nothing here is cached between calls, so each method gets
    /// fresh native data or builds fresh native buffers per call.
    /// </summary>
    class DeviceSettings
    {
        /// <summary>
        /// Read settings from the device
        /// </summary>
        /// <param name="deviceId">device Id of the device</param>
        /// <param name="guid">Reference to the guid</param>
        /// <param name="error">error for logging purposes</param>
        /// <returns>returns list of ISetting instances</returns>
        internal static List<ISetting> ReadSettingsFromDevice(ushort deviceId, string guid, ref ErrorStatus error)
        {
            // Stays empty, not null, when the native call returns a zero pointer, so callers get
            // an empty list for a device with nothing to report.
            List<ISetting> listSettings = new List<ISetting>();
            // Starts at zero so the finally block has a defined value to free even if the native
            // call itself throws.
            var ptr = IntPtr.Zero;
            try
            {
                // A non-null guid requests the details of that one setting, a null guid requests
                // every setting of the device; both return the same DeviceSettingss layout, so the
                // walk below serves either case.
                ptr = guid != null ? Helpers.NativeProvider.GetSettingDetails(deviceId, guid)
                        : Helpers.NativeProvider.GetSettings(deviceId);

                if (ptr != IntPtr.Zero)
                {
                    // Works on a marshalled copy of the header: advancing its SettingInfos field
                    // later moves only the copy, leaving ptr at the start address that
                    // FreeDeviceSettings receives.
                    var deviceSettings = Marshal.PtrToStructure<DeviceSettingss>(ptr);
                    // The native status is copied out to the caller before any element is read, so
                    // it reaches the caller even if parsing later fails.
                    error = deviceSettings.errorStatus;
                    // Holds, per setting, the marshalled SettingInfo plus the derived current
                    // value and validation rule; it is only used inside this method.
                    SettingDetails[] settingDetails = new SettingDetails[deviceSettings.SettingCount];
                    // Strides for the three native arrays walked below: the settings, each
                    // setting's key/value list and each entry's dependency list.
                    var settingSize = Marshal.SizeOf<SettingInfo>();
                    var listKeyValueSize = Marshal.SizeOf<ListKeyValue>();
                    var dependentSettingSize = Marshal.SizeOf<DependencySettingss>();
                    // Example: SettingCount 3 with SettingInfos at address B reads structs at B, B
                    // + settingSize and B + 2 * settingSize, in that order.
                    for (int i = 0; i < deviceSettings.SettingCount; i++)
                    {
                        Setting settings = new Setting();
                        // Reads the struct at the current cursor; the cursor only advances at the
                        // end of this iteration, so everything between here and the advance refers
                        // to setting i.
                        settingDetails[i].SettingInfo = Marshal.PtrToStructure<SettingInfo>(deviceSettings.SettingInfos);
                        settings.Guid = settingDetails[i].SettingInfo.Guid;
                        // Native text fields arrive as UTF-8 pointers and are converted to managed
                        // UTF-16 strings one by one.
                        settings.SettingName = Helpers.Utf8ToUtf16String(settingDetails[i].SettingInfo.SettingName);
                        settings.HelpText = Helpers.Utf8ToUtf16String(settingDetails[i].SettingInfo.HelpText);
                        settings.ControlType = settingDetails[i].SettingInfo.CntrlType;
                        settings.SettingDataType = settingDetails[i].SettingInfo.SettingDataType;
                        settings.GroupName = Helpers.Utf8ToUtf16String(settingDetails[i].SettingInfo.GroupName);
                        settings.GroupHelpText = Helpers.Utf8ToUtf16String(settingDetails[i].SettingInfo.GroupHelpText);
                        settings.IsDeviceRestartRequired = settingDetails[i].SettingInfo.IsDeviceRestart;
                        settings.IsWirelessConnected = settingDetails[i].SettingInfo.IsWirelessConnect;
                        settings.IsDepedentSettingSupported = settingDetails[i].SettingInfo.IsDepedentsetting;
                        settings.IsValidationSupported = settingDetails[i].SettingInfo.IsValidationSupport;
                        settings.IsSettingProtected = settingDetails[i].SettingInfo.IsSettingProtected;
                        settings.IsSettingProtectionEnabled = settingDetails[i].SettingInfo.IsSettingProtectionEnabled;
                        // A ListSize of zero leaves SettingValues null rather than an empty list,
                        // which callers must allow for.
                        if (settingDetails[i].SettingInfo.ListSize > 0)
                        {
                            settings.SettingValues = new List<ISettingValues>();
                            for (int j = 0; j < settingDetails[i].SettingInfo.ListSize; j++)
                            {
                                SettingValues settingValues = new SettingValues();
                                // Reads the entry at the list cursor held in
                                // settingDetails[i].SettingInfo, then moves that cursor one
                                // ListKeyValue forward at once so the next j reads the following
                                // entry.
                                ListKeyValue listKeyValue = Marshal.PtrToStructure<ListKeyValue>(settingDetails[i].SettingInfo.ListKeyValues);
                                if (Environment.Is64BitProcess)
                                {
                                    // Need Int64() for 64 bit build
                                    settingDetails[i].SettingInfo.ListKeyValues = (IntPtr)(settingDetails[i].SettingInfo.ListKeyValues.ToInt64() + listKeyValueSize);
                                }
                                else
                                {
                                    settingDetails[i].SettingInfo.ListKeyValues = settingDetails[i].SettingInfo.ListKeyValues.ToInt32() + listKeyValueSize;
                                }

                                // Key is always copied; Value stays null when the native string
                                // pointer is zero.
                                settingValues.Key = listKeyValue.Key;
                                if (listKeyValue.Value != IntPtr.Zero)
                                {
                                    settingValues.Value = Helpers.Utf8ToUtf16String(listKeyValue.Value);
                                }
                                // DependentCount is copied even when the dependency pointer is
                                // zero, so a value can report a count while DependencySettings
                                // stays null.
                                settingValues.DependentCount = listKeyValue.DependentCount;
                                if (listKeyValue.DependencySeting != IntPtr.Zero)
                                {
                                    // The list is only created when the native dependency array
                                    // pointer is set; its length comes from DependentCount.
                                    settingValues.DependencySettings = new List<IDependencySetting>();
                                    for (int k = 0; k < settingValues.DependentCount; k++)
                                    {
                                        DependencySetting dependencySetting = new DependencySetting();
                                        // Each pass reads one DependencySettingss from the local
                                        // listKeyValue copy and then advances that copy by one
                                        // struct size.
                                        DependencySettingss dependencySettings = Marshal.PtrToStructure<DependencySettingss>(listKeyValue.DependencySeting);
                                        // Uses IntPtr + int addition, which works for both process
                                        // bitnesses without the explicit 64/32-bit branches used
                                        // elsewhere.
                                        listKeyValue.DependencySeting += dependentSettingSize;
                                        dependencySetting.EnableFlag = dependencySettings.EnableFlag;
                                        dependencySetting.Guid = dependencySettings.Guid;
                                        settingValues.DependencySettings.Add(dependencySetting);
                                    }
                                }
                                settings.SettingValues.Add(settingValues);
                            }
                        }
                        // A zero CurrentValue pointer leaves settings.CurrentValue null; data
                        // types other than Bool and String also leave it null, because neither
                        // branch below sets settingDetails[i].CurrentValue.
                        if (settingDetails[i].SettingInfo.CurrentValue != IntPtr.Zero)
                        {
                            // Bool values are a single native byte turned into its decimal text:
                            // byte 1 becomes "1", byte 0 becomes "0".
                            if (settingDetails[i].SettingInfo.SettingDataType == DataType.Bool)
                            {
                                byte[] value = new byte[1];
                                Marshal.Copy(settingDetails[i].SettingInfo.CurrentValue, value, 0, 1);
                                settingDetails[i].CurrentValue = Convert.ToString(value[0]);
                            }
                            else if (settingDetails[i].SettingInfo.SettingDataType == DataType.String)
                            {
                                settingDetails[i].CurrentValue = Helpers.Utf8ToUtf16String(settingDetails[i].SettingInfo.CurrentValue);
                            }
                            settings.CurrentValue = settingDetails[i].CurrentValue;
                        }
                        // The rule pointer is dereferenced only when the setting says validation
                        // is supported; otherwise ValidationRules stays null.
                        if (settingDetails[i].SettingInfo.IsValidationSupport)
                        {
                            var setting = Marshal.PtrToStructure<ValidationRule>(settingDetails[i].SettingInfo.ValidationRules);
                            settingDetails[i].ValidationRule = setting;
                            // Only these four rule fields are carried into the managed Validations
                            // object.
                            settings.ValidationRules = new Validations { MinLength = setting.MinLength, MaxLength = setting.MaxLength, RegexExp = setting.RegexExp, ErrorMessage = setting.ErrorMessage };
                        }
                        // Advances to the next SettingInfo; this must stay after every read of
                        // settingDetails[i] above, or later fields would come from the following
                        // setting.
                        if (Environment.Is64BitProcess)
                        {
                            // Need Int64() for 64 bit build
                            deviceSettings.SettingInfos = (IntPtr)(deviceSettings.SettingInfos.ToInt64() + settingSize);
                        }
                        else
                        {
                            deviceSettings.SettingInfos = deviceSettings.SettingInfos.ToInt32() + settingSize;
                        }


                        // Settings are appended in native array order, so list index i matches
                        // native element i.
                        listSettings.Add(settings);
                    }
                }
            }
            catch (Exception ex)
            {
                listSettings = null;
                // The rethrown exception keeps only the original message; the original type and
                // stack trace are not carried along.
                throw new Exception("Exception while reading settings from device: " + ex.Message);
            }
            finally
            {
                // Runs on success and on failure, returning the native buffer; ptr is still zero
                // here if the native call threw.
                Helpers.NativeProvider.FreeDeviceSettings(ptr);
            }
            return listSettings;
        }

        /// <summary>
        /// Update settings to the device
        /// </summary>
        /// <param name="deviceId">device Id of the device</param>
        /// <param name="settings">list of settings to be applied</param>
        /// <returns>returns the device status if the update settings is successfully/failed</returns>
        internal static DeviceStatus UpdateSettingsToDevice(ushort deviceId, List<ISetting> settings)
        {
            // The header is filled on the managed side and copied into ptrDeviceSettins once every
            // element is written.
            DeviceSettingss deviceSettings = new DeviceSettingss();
            int settingInfoSize = Marshal.SizeOf<SettingInfo>();
            // Unmanaged block for the header; released in finally after the native call.
            var ptrDeviceSettins = Marshal.AllocHGlobal(Marshal.SizeOf<DeviceSettingss>());
            SettingInfo[] settingInfos = new SettingInfo[settings.Count];
            // One contiguous block of settings.Count SettingInfo structs; an empty list gives a
            // zero-byte block and a SettingCount of 0.
            var pntrSettingInfos = Marshal.AllocHGlobal(Marshal.SizeOf<SettingInfo>() * settings.Count);
            // Counts elements written, giving both the managed array index and the byte offset
            // into pntrSettingInfos.
            int i = 0;
            try
            {
                foreach (var setting in settings)
                {
                    // Only Guid, data type and current value are filled; every other SettingInfo
                    // field keeps its default.
                    settingInfos[i] = new SettingInfo();
                    settingInfos[i].Guid = setting.Guid;
                    settingInfos[i].SettingDataType = setting.SettingDataType;
                    // Writes an empty string back into the caller's ISetting object, so this call
                    // changes a null CurrentValue visible to the caller.
                    if (setting.CurrentValue == null)
                    {
                        setting.CurrentValue = String.Empty;
                    }
                    if (setting.SettingDataType == DataType.Bool)
                    {
                        // A Bool read without a value (a zero pointer) is sent back without one.
                        if (setting.CurrentValue.Length > 0)
                        {
                            // This block belongs to settingInfos[i] and is released by
                            // FreeSettingsCurrentValue in the finally block.
                            settingInfos[i].CurrentValue = Marshal.AllocHGlobal(Marshal.SizeOf<int>(setting.CurrentValue.Length));
                            Marshal.WriteInt32(settingInfos[i].CurrentValue, Convert.ToInt16(setting.CurrentValue + '\0'));
                        }
                    }
                    else
                    {
                        // Every non-Bool type, String included, is sent as a terminated UTF-8
                        // buffer pointed to by CurrentValue.
                        settingInfos[i].CurrentValue = Helpers.Utf16ToUtf8String(setting.CurrentValue + '\0');
                    }
                    // Example: with i = 2 the struct lands at pntrSettingInfos + 2 *
                    // settingInfoSize; false is passed because the target memory holds no prior
                    // structure to release.
                    Marshal.StructureToPtr(settingInfos[i], pntrSettingInfos + (i * settingInfoSize), false);
                    i++;
                }
                // The count comes from settings.Count, matching the number of structs written by
                // the loop.
                deviceSettings.SettingCount = (uint)settings.Count;
                deviceSettings.SettingInfos = pntrSettingInfos;
                Marshal.StructureToPtr(deviceSettings, ptrDeviceSettins, false);
                // The native setter reads the header and element array during the call; all
                // unmanaged buffers are released in finally right after it returns.
                DeviceStatus status = Helpers.NativeProvider.SetSettings(deviceId, ptrDeviceSettins);

                return status;
            }
            catch (Exception ex)
            {
                // Wraps any failure, including a failed Bool conversion, keeping only the original
                // message.
                throw new Exception("Exception while applying settings to the device: " + ex.Message);
            }
            finally
            {
                // Frees each element's CurrentValue; entries never filled, for example after an
                // exception mid-loop, are still zero, and FreeHGlobal does nothing for a zero
                // pointer.
                FreeSettingsCurrentValue(settingInfos);
                // Order matters only for readability: the element array and header are separate
                // blocks, and both are freed after the per-element buffers.
                Marshal.FreeHGlobal(pntrSettingInfos);
                Marshal.FreeHGlobal(ptrDeviceSettins);
            }
        }

        /// <summary>
        /// Read remote MMI button events supported by the device
        /// </summary>
        /// <param name="deviceId">device Id of the device</param>
        /// <returns>returns list of IConfigurableButton</returns>
        internal static List<IConfigurableButton> ReadRemoteMmiSettings(ushort deviceId)
        {
            // Empty when the device reports no button events (zero pointer).
            List<IConfigurableButton> remoteMmiSettings = new List<IConfigurableButton>();
            // Zero until the native call succeeds, so the finally block always has a value to pass
            // to FreeButtonEvents.
            var ptrButtonEvent = IntPtr.Zero;
            try
            {
                ptrButtonEvent = Helpers.NativeProvider.GetSupportedButtonEvents(deviceId);
                if (ptrButtonEvent != IntPtr.Zero)
                {
                    // Marshalled copy of the header; its buttonTakeOverEventInfo field is used as
                    // the walking cursor, leaving ptrButtonEvent at the start for the free call.
                    var buttonTakeOverEvents = Marshal.PtrToStructure<ButtonTakeOverEvent>(ptrButtonEvent);
                    ButtonTakeOverEventInfo[] buttonTakeOverEventInfos = new ButtonTakeOverEventInfo[buttonTakeOverEvents.ButtonEventCount];
                    var eventTakeOverEventInfoSize = Marshal.SizeOf<ButtonTakeOverEventInfo>();
                    var buttonTakeOverEventSize = Marshal.SizeOf<ButtonTakeOverEventType>();
                    // One ConfigurableButton per native ButtonTakeOverEventInfo, in native array
                    // order.
                    for (int i = 0; i < buttonTakeOverEvents.ButtonEventCount; i++)
                    {
                        ConfigurableButton configurableButton = new ConfigurableButton();
                        buttonTakeOverEventInfos[i] = Marshal.PtrToStructure<ButtonTakeOverEventInfo>(buttonTakeOverEvents.buttonTakeOverEventInfo);
                        // Name comes from the native value field and Id from the native key field.
                        configurableButton.Name = buttonTakeOverEventInfos[i].ButtonTypeValue;
                        configurableButton.Id = buttonTakeOverEventInfos[i].ButtonTypeKey;
                        // With a zero event-type pointer Actions stays null rather than an empty
                        // dictionary.
                        if (buttonTakeOverEventInfos[i].buttonTakeOverEventType != IntPtr.Zero)
                        {
                            configurableButton.Actions = new Dictionary<int, string>();
                            ButtonTakeOverEventType[] buttonTakeOverEventTypes = new ButtonTakeOverEventType[buttonTakeOverEventInfos[i].ButtonEventTypeSize];
                            // Walks ButtonEventTypeSize entries, moving the cursor inside the
                            // local copy buttonTakeOverEventInfos[i] one ButtonTakeOverEventType
                            // forward each pass.
                            for (int j = 0; j < buttonTakeOverEventInfos[i].ButtonEventTypeSize; j++)
                            {
                                buttonTakeOverEventTypes[j] = Marshal.PtrToStructure<ButtonTakeOverEventType>(buttonTakeOverEventInfos[i].buttonTakeOverEventType);

                                // Dictionary.Add throws on a repeated key, so two native actions
                                // with the same key abort the whole read through the catch below.
                                configurableButton.Actions.Add(buttonTakeOverEventTypes[j].Key, buttonTakeOverEventTypes[j].Value);
                                if (Environment.Is64BitProcess)
                                {
                                    buttonTakeOverEventInfos[i].buttonTakeOverEventType = (IntPtr)(buttonTakeOverEventInfos[i].buttonTakeOverEventType.ToInt64() + buttonTakeOverEventSize);
                                }
                                else
                                {
                                    buttonTakeOverEventInfos[i].buttonTakeOverEventType = buttonTakeOverEventInfos[i].buttonTakeOverEventType.ToInt32() + buttonTakeOverEventSize;
                                }
                            }
                        }
                        // The button is already complete here, so adding it before advancing the
                        // outer cursor does not affect its contents.
                        remoteMmiSettings.Add(configurableButton);
                        if (Environment.Is64BitProcess)
                        {
                            // Need Int64() for 64 bit build
                            buttonTakeOverEvents.buttonTakeOverEventInfo = (IntPtr)(buttonTakeOverEvents.buttonTakeOverEventInfo.ToInt64() + eventTakeOverEventInfoSize);
                        }
                        else
                        {
                            buttonTakeOverEvents.buttonTakeOverEventInfo = buttonTakeOverEvents.buttonTakeOverEventInfo.ToInt32() + eventTakeOverEventInfoSize;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                remoteMmiSettings = null;
                // Any failure in the walk ends the read; no partial list is returned to the
                // caller.
                throw new Exception("Exception while Read Remote MMI Settings: " + ex.Message);
            }
            finally
            {
                // Runs whether or not the read succeeded, with ptrButtonEvent still zero if the
                // native call threw.
                Helpers.NativeProvider.FreeButtonEvents(ptrButtonEvent);
            }
            return remoteMmiSettings;
        }

        /// <summary>
        /// Update or reset remote Button Focus 
        /// </summary>
        /// <param name="deviceId">device Id of the device</param>
        /// <param name="isUpdateButtonFocus"> boolean value to distinguish focus update / focus reset</param>
        /// <param name="configurableButtons">configurableButtons list</param>
        /// <returns>returns the device status if the update/clear button focus is successfully/failed</returns>
        internal static DeviceStatus UpdateOrClearButtonFocus(ushort deviceId, bool isUpdateButtonFocus, List<IConfigurableButton> configurableButtons)
        {
            DeviceStatus deviceStatus = DeviceStatus.DeviceUnknown;
            ButtonTakeOverEvent buttonTakeOverEvents = new ButtonTakeOverEvent();
            // Both pointers stay zero when no buttons are given, so the native call then receives
            // IntPtr.Zero and the frees in finally do nothing.
            var ptrButtonEvents = IntPtr.Zero;
            var pntrButtonEventsInfo = IntPtr.Zero;
            try
            {
                // A null or empty list skips building any native structures.
                if (configurableButtons != null && configurableButtons.Any())
                {

                    ptrButtonEvents = Marshal.AllocHGlobal(Marshal.SizeOf<ButtonTakeOverEvent>());
                    // Managed staging copies of each native entry, starting from default values.
                    ButtonTakeOverEventInfo[] buttonTakeOverEventsInfo = new ButtonTakeOverEventInfo[configurableButtons.Count];
                    pntrButtonEventsInfo = Marshal.AllocHGlobal(Marshal.SizeOf<ButtonTakeOverEventInfo>() * configurableButtons.Count);
                    var configurableButtonSize = Marshal.SizeOf<ButtonTakeOverEventInfo>();
                    for (int i = 0; i < configurableButtons.Count; i++)
                    {
                        // The cast keeps only the low 16 bits of Id in an unchecked context, so
                        // 65537 would be sent as 1.
                        buttonTakeOverEventsInfo[i].ButtonTypeKey = (ushort)configurableButtons[i].Id;
                        // Buttons without actions keep ButtonEventTypeSize 0 and a zero event-type
                        // pointer.
                        if (configurableButtons[i].Actions != null && configurableButtons[i].Actions.Count > 0)
                        {
                            buttonTakeOverEventsInfo[i].ButtonEventTypeSize = configurableButtons[i].Actions.Count;
                            var eventTypeSize = Marshal.SizeOf<ButtonTakeOverEventType>();
                            // One block per button holding Actions.Count event-type structs,
                            // referenced from that button's entry.
                            buttonTakeOverEventsInfo[i].buttonTakeOverEventType = Marshal.AllocHGlobal(eventTypeSize * configurableButtons[i].Actions.Count);
                            for (int j = 0; j < configurableButtons[i].Actions.Count; j++)
                            {
                                ButtonTakeOverEventType buttonTakeOverEventType = new ButtonTakeOverEventType();
                                // The key of each action is written into its own native event
                                // type, so ButtonEventTypeSize matches the entries written.
                                buttonTakeOverEventType.Key = (ushort)configurableButtons[i].Actions.ElementAt(j).Key;
                                // Action j is written at offset j * eventTypeSize; ElementAt walks
                                // the dictionary in its enumeration order, so that order decides
                                // native entry order.
                                Marshal.StructureToPtr(buttonTakeOverEventType, buttonTakeOverEventsInfo[i].buttonTakeOverEventType + (j * eventTypeSize), false);
                            }
                        }
                        // The entry is copied into the contiguous array only after its event-type
                        // pointer is set, so the native copy carries it.
                        Marshal.StructureToPtr(buttonTakeOverEventsInfo[i], pntrButtonEventsInfo + (i * configurableButtonSize), false);
                    }
                    // Header count and pointer describe the array just written; the header is then
                    // copied into its own block.
                    buttonTakeOverEvents.ButtonEventCount = configurableButtons.Count;
                    buttonTakeOverEvents.buttonTakeOverEventInfo = pntrButtonEventsInfo;
                    Marshal.StructureToPtr(buttonTakeOverEvents, ptrButtonEvents, false);
                }
                // true calls GetButtonFocus and false calls ReleaseButtonFocus; both get the same
                // header pointer, or zero when no buttons were given.
                deviceStatus = isUpdateButtonFocus ? Helpers.NativeProvider.GetButtonFocus(deviceId, ptrButtonEvents)
                    : Helpers.NativeProvider.ReleaseButtonFocus(deviceId, ptrButtonEvents);
            }
            catch (Exception ex)
            {
                throw new Exception("Exception while Update / Clear ButtonFocus: " + ex.Message);
            }
            finally
            {
                // Releases the button array and header; with zero pointers from the empty-list
                // path these calls do nothing.
                Marshal.FreeHGlobal(pntrButtonEventsInfo);
                Marshal.FreeHGlobal(ptrButtonEvents);
            }
            return deviceStatus;
        }


        /// <summary>
        /// Obtains the list of paired devices from the session
        /// </summary>
        /// <param name="deviceId">device Id of the device</param>
        /// <returns>IBluetoothDevice reference that contains list of paired devices</returns>
        internal static List<IBluetoothDevice> GetPairingList(ushort deviceId)
        {
            // Stays empty when the native side returns no pairing list.
            List<IBluetoothDevice> bluetoothDevices = new List<IBluetoothDevice>();
            var pairingListPtr = IntPtr.Zero;
            try
            {
                // The returned pointer is kept unchanged for FreePairingList; only the header
                // copy's PairedDeviceInfo moves.
                pairingListPtr = Helpers.NativeProvider.GetPairingList(deviceId);
                if (pairingListPtr != IntPtr.Zero)
                {
                    // Header giving the device count and a pointer to a contiguous array of
                    // FenlarioPairedDevice structs.
                    var fenlarioPairingList = Marshal.PtrToStructure<FenlarioPairingList>(pairingListPtr);
                    FenlarioPairedDevice[] pairedDevices = new FenlarioPairedDevice[fenlarioPairingList.PairedDeviceCount];
                    var pairedDeviceSize = Marshal.SizeOf<FenlarioPairedDevice>();
                    // Each FenlarioPairedDevice is read, then the cursor moves one struct forward
                    // before the managed object is built.
                    for (int i = 0; i < Convert.ToInt32(fenlarioPairingList.PairedDeviceCount); i++)
                    {
                        pairedDevices[i] = Marshal.PtrToStructure<FenlarioPairedDevice>(fenlarioPairingList.PairedDeviceInfo);
                        if (Environment.Is64BitProcess)
                        {
                            // Need Int64() for 64 bit build
                            fenlarioPairingList.PairedDeviceInfo = (IntPtr)(fenlarioPairingList.PairedDeviceInfo.ToInt64() + pairedDeviceSize);
                        }
                        else
                        {
                            fenlarioPairingList.PairedDeviceInfo = fenlarioPairingList.PairedDeviceInfo.ToInt32() + pairedDeviceSize;
                        }
                        // A MacAddress built from DeviceBTAddr that throws aborts the whole read
                        // through the catch, unlike GetAllDevicesInPairingMode.
                        bluetoothDevices.Add(new BluetoothDevice { BluetoothAddress = new MacAddress(pairedDevices[i].DeviceBTAddr), Name = pairedDevices[i].DeviceName, IsConnected = pairedDevices[i].IsConnected });
                    }
                }

            }
            catch (Exception ex)
            {
                bluetoothDevices = null;
                // Wraps the failure with only the original message.
                throw new Exception("Exception while Read Pairing List: " + ex.Message);
            }
            finally
            {
                // Always returns the native list, even after a failure.
                Helpers.NativeProvider.FreePairingList(pairingListPtr);
            }
            return bluetoothDevices;
        }

        /// <summary>
        /// Reads the device search list, which uses the same FenlarioPairingList layout as the
        /// pairing list; unlike GetPairingList, one device failing to convert is skipped instead of
        /// failing the whole call.
        /// </summary>
        internal static List<IBluetoothDevice> GetAllDevicesInPairingMode(ushort deviceId)
        {
            List<IBluetoothDevice> bluetoothDevices = new List<IBluetoothDevice>();
            // No try block surrounds this call, so a native exception here reaches the caller
            // unwrapped.
            var searchListPtr = Helpers.NativeProvider.GetSearchDeviceList(deviceId);
            if (searchListPtr != IntPtr.Zero)
            {
                var fenlarioPairingList = Marshal.PtrToStructure<FenlarioPairingList>(searchListPtr);
                FenlarioPairedDevice[] pairedDevices = new FenlarioPairedDevice[fenlarioPairingList.PairedDeviceCount];
                var pairedDeviceSize = Marshal.SizeOf<FenlarioPairedDevice>();
                // Example: PairedDeviceCount 4 reads entries at offsets 0, 1, 2 and 3 times
                // pairedDeviceSize from the start.
                for (int i = 0; i < fenlarioPairingList.PairedDeviceCount; i++)
                {
                    pairedDevices[i] = Marshal.PtrToStructure<FenlarioPairedDevice>(fenlarioPairingList.PairedDeviceInfo);
                    // Conversion errors for one entry are swallowed, so the returned list can be
                    // shorter than PairedDeviceCount.
                    try
                    {
                        bluetoothDevices.Add(new BluetoothDevice { BluetoothAddress = new MacAddress(pairedDevices[i].DeviceBTAddr), Name = pairedDevices[i].DeviceName, IsConnected = pairedDevices[i].IsConnected });
                    }
                    catch (Exception ex)
                    {

                    }
                    // The advance sits outside the try, so the cursor still moves past an entry
                    // whose conversion failed and the next entry is read correctly.
                    if (Environment.Is64BitProcess)
                    {
                        fenlarioPairingList.PairedDeviceInfo = (IntPtr)(fenlarioPairingList.PairedDeviceInfo.ToInt64() + pairedDeviceSize);
                    }
                    else
                    {
                        fenlarioPairingList.PairedDeviceInfo = fenlarioPairingList.PairedDeviceInfo.ToInt32() + pairedDeviceSize;
                    }
                }
            }
            return bluetoothDevices;
        }

        /// <summary>
        /// This Method gets the latest firmware information depends on the device Id
        /// </summary>
        /// <param name="deviceId">device Id of the device</param>
        /// <param name="authorizationKey">Authorization key</param>
        /// <returns>IFirmware reference that contains firmware information</returns>
        internal static IFirmware GetLatestFirmware(ushort deviceId, string authorizationKey)
        {
            // A Firmware object is returned even when no information is available; its fields then
            // stay at their defaults.
            IFirmware firmwares = new Firmware();
            // The returned pointer itself is passed to FreeFirmwareInfo below, whether or not it
            // is zero.
            var ptrFirmwareInfo = Helpers.NativeProvider.GetLatestFirmwareInformation(deviceId, authorizationKey);
            if (ptrFirmwareInfo != IntPtr.Zero)
            {
                var fwInfo = Marshal.PtrToStructure<FirmwareInformation>(ptrFirmwareInfo);
                try
                {
                    // Version is parsed from ANSI text such as "1.4.2"; text that Version cannot
                    // parse throws, and since it is first, no field is set in that case.
                    firmwares.Version = new Version(Marshal.PtrToStringAnsi(fwInfo.Version));
                    firmwares.Stage = Marshal.PtrToStringAnsi(fwInfo.Stage);
                    firmwares.Size = Marshal.PtrToStringAnsi(fwInfo.FileSize);
                    firmwares.ReleaseDate = Marshal.PtrToStringAnsi(fwInfo.ReleaseDate);
                    // Release notes are read as UTF-16, unlike the ANSI fields above.
                    firmwares.ReleaseNotes = Marshal.PtrToStringUni(fwInfo.ReleaseNotes);
                }
                catch { }
            }
            // Called on every path, with a zero pointer when the native call returned nothing.
            Helpers.NativeProvider.FreeFirmwareInfo(ptrFirmwareInfo);
            return firmwares;
        }

        /// <summary>
        /// This Method gets the lists of firmware depends on the device Id
        /// </summary>
        /// <param name="deviceId">device Id of the device</param>
        /// <param name="authorizationKey">Authorization key</param>
        /// <returns>list of IFirmware references that contain firmware information</returns>
        internal static List<IFirmware> GetAllFirmwares(ushort deviceId, string authorizationKey)
        {
            // Stays empty when the native list or its element pointer is zero.
            List<IFirmware> firmwares = new List<IFirmware>();
            var ptrFirmwareInfo = Helpers.NativeProvider.GetAllFirmwareInformation(deviceId, authorizationKey);
            if (ptrFirmwareInfo != IntPtr.Zero)
            {
                // Header copy holding Count and a FirmwareInfo cursor; ptrFirmwareInfo stays at
                // the start for the free call.
                var fwListInfo = Marshal.PtrToStructure<FirmwareList>(ptrFirmwareInfo);
                if (fwListInfo.FirmwareInfo != IntPtr.Zero)
                {
                    var size = Marshal.SizeOf<FirmwareInformation>();
                    FirmwareInformation[] fwInfo = new FirmwareInformation[fwListInfo.Count];
                    for (int i = 0; i < fwListInfo.Count; i++)
                    {
                        // A failing entry, for example one with an unparseable version, is skipped
                        // silently, so the result may hold fewer than Count entries.
                        try
                        {
                            fwInfo[i] = Marshal.PtrToStructure<FirmwareInformation>(fwListInfo.FirmwareInfo);
                            IFirmware fwInformation = new Firmware();
                            fwInformation.Version = new Version(Marshal.PtrToStringAnsi(fwInfo[i].Version));
                            fwInformation.Stage = Marshal.PtrToStringAnsi(fwInfo[i].Stage);
                            fwInformation.Size = Marshal.PtrToStringAnsi(fwInfo[i].FileSize);
                            fwInformation.ReleaseDate = Marshal.PtrToStringAnsi(fwInfo[i].ReleaseDate);
                            fwInformation.ReleaseNotes = Marshal.PtrToStringUni(fwInfo[i].ReleaseNotes);
                            firmwares.Add(fwInformation);
                        }
                        catch { }
                        // The advance is outside the try, so a skipped entry still moves the
                        // cursor one FirmwareInformation forward.
                        if (Environment.Is64BitProcess)
                        {
                            fwListInfo.FirmwareInfo = (IntPtr)(fwListInfo.FirmwareInfo.ToInt64() + size);
                        }
                        else
                        {
                            fwListInfo.FirmwareInfo = fwListInfo.FirmwareInfo.ToInt32() + size;
                        }
                    }
                }
            }
            // Returns the native list on every path, including a zero pointer.
            Helpers.NativeProvider.FreeFirmwareInfoList(ptrFirmwareInfo);
            return firmwares;
        }

        /// <summary>
        /// Obtains the Failed setting name from the API during UpdateDevice
        /// </summary>
        /// <param name="deviceId">device Id of the device</param>
        /// <returns>IFailedSetting reference that contains the setting names from the failed settings</returns>
        internal static List<IFailedSetting> GetFailedSettingNames(ushort deviceId)
        {
            // Empty when the native call reports no failed settings.
            List<IFailedSetting> failedSettings = new List<IFailedSetting>();
            var failedSettingsPtr = Helpers.NativeProvider.GetFailedSettingNames(deviceId);
            if (failedSettingsPtr != IntPtr.Zero)
            {
                var failedSettingsList = Marshal.PtrToStructure<FailedSettings>(failedSettingsPtr);
                // Names points to an array of string pointers, so the stride is one pointer: 8
                // bytes in a 64-bit process, 4 in a 32-bit one.
                var size = Marshal.SizeOf<IntPtr>();
                for (var i = 0; i < failedSettingsList.Count; i++)
                {
                    // Reads the name's pointer from the array slot, then the ANSI string it points
                    // to.
                    var namePtr = Marshal.ReadIntPtr(failedSettingsList.Names);
                    try
                    {
                        failedSettings.Add(new FailedSetting { Name = Marshal.PtrToStringAnsi(namePtr) });
                    }
                    catch
                    { }
                    // A name that fails to read is skipped, but the slot cursor still advances
                    // here.
                    if (Environment.Is64BitProcess)
                    {
                        // Need Int64() for 64 bit build
                        failedSettingsList.Names = (IntPtr)(failedSettingsList.Names.ToInt64() + size);
                    }
                    else
                    {
                        failedSettingsList.Names = failedSettingsList.Names.ToInt32() + size;
                    }
                }
            }
            // Returns the native block on every path.
            Helpers.NativeProvider.FreeFailedSettings(failedSettingsPtr);
            // ToList returns a copy of the collected list.
            return failedSettings.ToList();
        }

        /// <summary>
        /// Releases the CurrentValue buffer of each SettingInfo built by UpdateSettingsToDevice;
        /// entries left at zero are harmless because FreeHGlobal does nothing for a zero pointer.
        /// </summary>
        internal static void FreeSettingsCurrentValue(SettingInfo[] settingsInfo)
        {
            for (int i = 0; i < settingsInfo.Length; i++)
            {
                Marshal.FreeHGlobal(settingsInfo[i].CurrentValue);
            }
        }

        /// <summary>
        /// Read the list of Electronic Serial Number from the device
        /// </summary>
        /// <param name="deviceId">device Id of the device</param>
        /// <returns>IElectronicSerialNumber reference that contains the list of Electronic serial numbers</returns>
        internal static List<IElectronicSerialNumber> GetMultiESN(ushort deviceId)
        {
            // Stays empty when the native map pointer is zero.
            List<IElectronicSerialNumber> eSNs = new List<IElectronicSerialNumber>();

            var esnMapPtr = Helpers.NativeProvider.GetMultiESN(deviceId);

            if (esnMapPtr != IntPtr.Zero)
            {
                // Map header with an entry count and a pointer to contiguous MapEntryIntString
                // structs.
                var esn = Marshal.PtrToStructure<MapIntString>(esnMapPtr);
                var size = Marshal.SizeOf<MapEntryIntString>();

                // Entries are read in native order; each becomes one key/value pair in the result.
                for (var i = 0; i < esn.length; i++)
                {
                    // Reads at the header copy's entries cursor; esnMapPtr itself stays unchanged
                    // for FreeMap.
                    var mapEntryInfo = Marshal.PtrToStructure<MapEntryIntString>(esn.entries);
                    eSNs.Add(new ElectronicSerialNumber { Key = mapEntryInfo.key, Value = mapEntryInfo.value });

                    if (Environment.Is64BitProcess)
                    {
                        esn.entries = (IntPtr)(esn.entries.ToInt64() + size);
                    }
                    else
                    {
                        esn.entries = esn.entries.ToInt32() + size;
                    }
                }
            }

            // Called on every path, including a zero pointer.
            Helpers.NativeProvider.FreeMap(esnMapPtr);
            return eSNs;
        }

        /// <summary>
        /// This methods reads equalizer parameters from the device
        /// </summary>
        /// <param name="deviceId">device Id of the device</param>
        /// <param name="bands">The amount of frequency bands</param>
        /// <returns>IEqualizerBand reference that contains the list of equalizer band</returns>
        internal static List<IEqualizerBand> GetEqualizerParameters(ushort deviceId, ref int bands)
        {
            // Filled by the native call; stays zero if the call does not set it, and is released
            // below with FreeHGlobal.
            IntPtr equalizerBands = IntPtr.Zero;

            List<IEqualizerBand> equalizerParameters = new List<IEqualizerBand>();
            // bands is passed by ref, so the loop uses the value as it stands after the call, and
            // the caller sees the same updated value.
            var deviceStatus = Helpers.NativeProvider.GetEqualizerParameters(deviceId, out equalizerBands, ref bands);
            // Only an OK status is read; any other status yields no bands and goes to
            // CheckDeviceStatusForExceptions below.
            if (deviceStatus == DeviceStatus.OK)
            {
                var size = Marshal.SizeOf<EqualizerBands>();
                // Separate cursor so equalizerBands keeps the start address needed by FreeHGlobal.
                nint ptrValue = equalizerBands;
                for (var i = 0; i < bands; i++)
                {
                    var eqBands = Marshal.PtrToStructure<EqualizerBands>(ptrValue);
                    equalizerParameters.Add(new EqualizerBand { CenterFrequency = eqBands.centerFrequency, CurrentGain = eqBands.currentGain, MaxGain = eqBands.maxGain });
                    // Example: in a 64-bit process with size 12, cursor addresses run B, B+12,
                    // B+24 for three bands.
                    ptrValue = Environment.Is64BitProcess ? (nint)((long)ptrValue + size) : ptrValue.ToInt32() + size;
                }
            }
            // Released here with FreeHGlobal rather than through a NativeProvider free function.
            Marshal.FreeHGlobal(equalizerBands);
            // Checked only after the buffer is released, so the free still happens if this check
            // throws.
            Helpers.CheckDeviceStatusForExceptions(deviceStatus);
            return equalizerParameters;
        }

        /// <summary>
        /// This methods writes Equalizer Paramters to the device
        /// </summary>
        /// <param name="deviceId">device Id of the device</param>
        /// <param name="maxGain">Max Gain values for each frequency</param>
        /// <param name="bands">Number of Frequency Bands</param>
        /// <returns>Device Status of the API</returns>
        internal static DeviceStatus SetEqualizerParameters(ushort deviceId, float[] maxGain, int bands)
        {
            // Allocates maxGain.Length floats, 4 bytes each; an array of 10 gains gives 40 bytes.
            var ptrFloatValue = Marshal.AllocHGlobal(maxGain.Length * Marshal.SizeOf(typeof(float)));
            Marshal.Copy(maxGain, 0, ptrFloatValue, maxGain.Length);
            // bands is passed as given and is not derived from maxGain.Length.
            DeviceStatus deviceStatus = Helpers.NativeProvider.SetEqualizerParameters(deviceId, ptrFloatValue, bands);
            // Released right after the native call returns.
            Marshal.FreeHGlobal(ptrFloatValue);
            return deviceStatus;
        }

        /// <summary>
        /// This methods reads Remote MMI V2 settings from the device
        /// </summary>
        /// <param name="deviceId">device Id of the device</param>
        /// <returns>The list of remote MMI v2 configurations</returns>
        internal static List<IRemoteMmiv2Configuration> ReadRemoteMmiV2Settings(ushort deviceId)
        {
            // Stays DeviceUnknown if the native call throws before assigning it; the status check
            // at the end then sees that value.
            DeviceStatus deviceStatus = DeviceStatus.DeviceUnknown;
            IntPtr typesPtr = IntPtr.Zero;
            // Holds whatever entries were built before any failure, since the catch below returns
            // nothing else.
            List<IRemoteMmiv2Configuration> remoteMmiv2Configurations = new List<IRemoteMmiv2Configuration>();

            try
            {
                deviceStatus = Helpers.NativeProvider.GetRemoteMmiv2Types(deviceId, out typesPtr, out int numberRemoteMmiTypesAvailable);
                // The walking cursor is a separate copy, so typesPtr still holds the start address
                // needed by FreeRemoteMmiTypes.
                var cursor = typesPtr;

                // Both a non-zero pointer and an OK status are required before reading
                // numberRemoteMmiTypesAvailable entries.
                if (typesPtr != IntPtr.Zero && deviceStatus == DeviceStatus.OK)
                {
                    var size = Marshal.SizeOf<RemoteMmiDefinition>();
                    for (int i = 0; i < numberRemoteMmiTypesAvailable; i++)
                    {

                        RemoteMmiv2Configuration remoteMmiv2 = new RemoteMmiv2Configuration();

                        var remotMmiDefinition = Marshal.PtrToStructure<RemoteMmiDefinition>(cursor);

                        // The enum's numeric value is the Type and its name text the Name.
                        remoteMmiv2.Type = Convert.ToInt32(remotMmiDefinition.Type);
                        remoteMmiv2.Name = remotMmiDefinition.Type.ToString();

                        // Each set input flag becomes one entry keyed by its numeric enum value,
                        // with the enum name as text.
                        remoteMmiv2.RemoteMmiInputs = new Dictionary<int, string>();
                        // MMI_ACTION_NONE is added only when the whole mask equals it, not through
                        // the bit test used for the other flags.
                        if (remotMmiDefinition.InputMask == RemoteMmiInput.MMI_ACTION_NONE)
                        {
                            remoteMmiv2.RemoteMmiInputs.Add(Convert.ToInt32(RemoteMmiInput.MMI_ACTION_NONE), RemoteMmiInput.MMI_ACTION_NONE.ToString());
                        }
                        // Flags are tested in a fixed order, so a mask with UP and TAP yields two
                        // entries, UP first and then TAP.
                        if ((remotMmiDefinition.InputMask & RemoteMmiInput.MMI_ACTION_UP) == RemoteMmiInput.MMI_ACTION_UP)
                        {
                            remoteMmiv2.RemoteMmiInputs.Add(Convert.ToInt32(RemoteMmiInput.MMI_ACTION_UP), RemoteMmiInput.MMI_ACTION_UP.ToString());
                        }
                        if ((remotMmiDefinition.InputMask & RemoteMmiInput.MMI_ACTION_DOWN) == RemoteMmiInput.MMI_ACTION_DOWN)
                        {
                            remoteMmiv2.RemoteMmiInputs.Add(Convert.ToInt32(RemoteMmiInput.MMI_ACTION_DOWN), RemoteMmiInput.MMI_ACTION_DOWN.ToString());
                        }
                        if ((remotMmiDefinition.InputMask & RemoteMmiInput.MMI_ACTION_TAP) == RemoteMmiInput.MMI_ACTION_TAP)
                        {
                            remoteMmiv2.RemoteMmiInputs.Add(Convert.ToInt32(RemoteMmiInput.MMI_ACTION_TAP), RemoteMmiInput.MMI_ACTION_TAP.ToString());
                        }
                        if ((remotMmiDefinition.InputMask & RemoteMmiInput.MMI_ACTION_DOUBLE_TAP) == RemoteMmiInput.MMI_ACTION_DOUBLE_TAP)
                        {
                            remoteMmiv2.RemoteMmiInputs.Add(Convert.ToInt32(RemoteMmiInput.MMI_ACTION_DOUBLE_TAP), RemoteMmiInput.MMI_ACTION_DOUBLE_TAP.ToString());
                        }
                        if ((remotMmiDefinition.InputMask & RemoteMmiInput.MMI_ACTION_PRESS) == RemoteMmiInput.MMI_ACTION_PRESS)
                        {
                            remoteMmiv2.RemoteMmiInputs.Add(Convert.ToInt32(RemoteMmiInput.MMI_ACTION_PRESS), RemoteMmiInput.MMI_ACTION_PRESS.ToString());
                        }
                        if ((remotMmiDefinition.InputMask & RemoteMmiInput.MMI_ACTION_LONG_PRESS) == RemoteMmiInput.MMI_ACTION_LONG_PRESS)
                        {
                            remoteMmiv2.RemoteMmiInputs.Add(Convert.ToInt32(RemoteMmiInput.MMI_ACTION_LONG_PRESS), RemoteMmiInput.MMI_ACTION_LONG_PRESS.ToString());
                        }
                        if ((remotMmiDefinition.InputMask & RemoteMmiInput.MMI_ACTION_X_LONG_PRESS) == RemoteMmiInput.MMI_ACTION_X_LONG_PRESS)
                        {
                            remoteMmiv2.RemoteMmiInputs.Add(Convert.ToInt32(RemoteMmiInput.MMI_ACTION_X_LONG_PRESS), RemoteMmiInput.MMI_ACTION_X_LONG_PRESS.ToString());
                        }

                        // Priorities follow the same pattern as inputs: an exact match for NONE,
                        // then a bit test for LOW and HIGH.
                        remoteMmiv2.RemoteMmiPriority = new Dictionary<int, string>();
                        if (remotMmiDefinition.PriorityMask == RemoteMmiPriority.MMI_PRIORITY_NONE)
                        {
                            remoteMmiv2.RemoteMmiPriority.Add(Convert.ToInt32(RemoteMmiPriority.MMI_PRIORITY_NONE), RemoteMmiPriority.MMI_PRIORITY_NONE.ToString());
                        }
                        if ((remotMmiDefinition.PriorityMask & RemoteMmiPriority.MMI_PRIORITY_LOW) == RemoteMmiPriority.MMI_PRIORITY_LOW)
                        {
                            remoteMmiv2.RemoteMmiPriority.Add(Convert.ToInt32(RemoteMmiPriority.MMI_PRIORITY_LOW), RemoteMmiPriority.MMI_PRIORITY_LOW.ToString());
                        }
                        if ((remotMmiDefinition.PriorityMask & RemoteMmiPriority.MMI_PRIORITY_HIGH) == RemoteMmiPriority.MMI_PRIORITY_HIGH)
                        {
                            remoteMmiv2.RemoteMmiPriority.Add(Convert.ToInt32(RemoteMmiPriority.MMI_PRIORITY_HIGH), RemoteMmiPriority.MMI_PRIORITY_HIGH.ToString());
                        }

                        // The four LED sequence flags use only the bit test; there is no separate
                        // exact-match case here.
                        remoteMmiv2.RemoteMmiSequence = new Dictionary<int, string>();
                        if ((remotMmiDefinition.SequenceMask & RemoteMmiSequence.MMI_LED_SEQUENCE_OFF) == RemoteMmiSequence.MMI_LED_SEQUENCE_OFF)
                        {
                            remoteMmiv2.RemoteMmiSequence.Add(Convert.ToInt32(RemoteMmiSequence.MMI_LED_SEQUENCE_OFF), RemoteMmiSequence.MMI_LED_SEQUENCE_OFF.ToString());
                        }
                        if ((remotMmiDefinition.SequenceMask & RemoteMmiSequence.MMI_LED_SEQUENCE_ON) == RemoteMmiSequence.MMI_LED_SEQUENCE_ON)
                        {
                            remoteMmiv2.RemoteMmiSequence.Add(Convert.ToInt32(RemoteMmiSequence.MMI_LED_SEQUENCE_ON), RemoteMmiSequence.MMI_LED_SEQUENCE_ON.ToString());
                        }
                        if ((remotMmiDefinition.SequenceMask & RemoteMmiSequence.MMI_LED_SEQUENCE_SLOW) == RemoteMmiSequence.MMI_LED_SEQUENCE_SLOW)
                        {
                            remoteMmiv2.RemoteMmiSequence.Add(Convert.ToInt32(RemoteMmiSequence.MMI_LED_SEQUENCE_SLOW), RemoteMmiSequence.MMI_LED_SEQUENCE_SLOW.ToString());
                        }
                        if ((remotMmiDefinition.SequenceMask & RemoteMmiSequence.MMI_LED_SEQUENCE_FAST) == RemoteMmiSequence.MMI_LED_SEQUENCE_FAST)
                        {
                            remoteMmiv2.RemoteMmiSequence.Add(Convert.ToInt32(RemoteMmiSequence.MMI_LED_SEQUENCE_FAST), RemoteMmiSequence.MMI_LED_SEQUENCE_FAST.ToString());
                        }

                        // The three colour booleans map to lowercase names, added in red, blue,
                        // green order.
                        remoteMmiv2.RemoteMmiOutputs = new List<string>();

                        if (remotMmiDefinition.Output.Red == true)
                        {
                            remoteMmiv2.RemoteMmiOutputs.Add("red");
                        }
                        if (remotMmiDefinition.Output.Blue == true)
                        {
                            remoteMmiv2.RemoteMmiOutputs.Add("blue");
                        }
                        if (remotMmiDefinition.Output.Green == true)
                        {
                            remoteMmiv2.RemoteMmiOutputs.Add("green");
                        }

                        remoteMmiv2Configurations.Add(remoteMmiv2);
                        // The cursor advances one RemoteMmiDefinition per entry; typesPtr is left
                        // at the start.
                        cursor = Environment.Is64BitProcess ? (nint)((long)cursor + size) : cursor.ToInt32() + size;
                    }
                }
            }
            catch
            {
            }
            finally
            {
                // Frees the start pointer on every path, including when the native call failed.
                Helpers.NativeProvider.FreeRemoteMmiTypes(typesPtr);
            }
            // Runs after the free, so a non-OK status is raised only after native memory has been
            // returned.
            Helpers.CheckDeviceStatusForExceptions(deviceStatus);
            return remoteMmiv2Configurations;
        }
    }
}
