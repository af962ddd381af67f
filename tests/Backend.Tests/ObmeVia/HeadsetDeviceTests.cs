using ObmeVia;
using ObmeVia.DeviceStandIn;
using Xunit;

namespace Backend.Tests.ObmeVia;

public class HeadsetDeviceTests
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);

    private sealed class BoolWithoutValue : ISetting
    {
        public string Guid => "setting-1";
        public string SettingName => "Busylight";
        public string HelpText => "";
        public ControlType ControlType => default;
        public DataType SettingDataType => DataType.Bool;
        public string GroupName => "";
        public string GroupHelpText => "";
        public bool IsDeviceRestartRequired => false;
        public bool IsWirelessConnected => false;
        public bool IsPcSetting => false;
        public bool IsDepedentSettingSupported => false;
        public List<ISettingValues> SettingValues => [];
        public string CurrentValue { get; set; }
        public bool IsValidationSupported => false;
        public IValidations ValidationRules => null;
        public bool IsSettingProtected => false;
        public bool IsSettingProtectionEnabled => false;
    }

    private static (StandInNativeProvider device, IDeviceService service) Start()
    {
        var device = new StandInNativeProvider();
        IServiceFactory factory = device.CreateServiceFactory();
        factory.SetClientId("backend-tests");
        return (device, factory.CreateDeviceService());
    }

    [Fact]
    public async Task AttachedHeadsetIsAddedAndItsButtonArrivesAsEvent()
    {
        var (device, service) = Start();
        using (service)
        {
            var added = new TaskCompletionSource<IDevice>();
            var button = new TaskCompletionSource<TranslatedButtonInputEventArgs>();
            service.DeviceAdded += (s, e) => added.TrySetResult(e.Device);
            service.TranslatedButtonInput += (s, e) => button.TrySetResult(e);

            device.Attach(7, "Stand-in headset", "ESN-7");
            var headset = await added.Task.WaitAsync(Wait);
            Assert.Equal(7, headset.DeviceId);
            Assert.Equal("Stand-in headset", headset.Name);
            Assert.Equal("backend-tests", device.AppId);
            // a Bool setting the headset gave no value for goes back without one
            Assert.Equal(DeviceStatus.NotSupported, headset.SetSettings([new BoolWithoutValue()]));

            device.PressButton(7, ButtonId.OffHook, true);
            var e = await button.Task.WaitAsync(Wait);
            Assert.Equal(7, e.DeviceId);
            Assert.Equal(ButtonId.OffHook, e.ButtonId);
            Assert.True(e.Value);
        }
    }

    [Fact]
    public async Task SameDeviceIsAddedOnceAndRemovedOnDetach()
    {
        var (device, service) = Start();
        using (service)
        {
            int addedCount = 0;
            var removed = new TaskCompletionSource<IDevice>();
            service.DeviceAdded += (s, e) => Interlocked.Increment(ref addedCount);
            service.DeviceRemoved += (s, e) => removed.TrySetResult(e.Device);

            device.Attach(3, "Headset A");
            device.Attach(3, "Headset A again");
            device.Detach(3);
            Assert.Equal(3, (await removed.Task.WaitAsync(Wait)).DeviceId);
            await Task.Delay(200);
            Assert.Equal(1, addedCount);
        }
    }
}
