namespace Velrovo.UniConnect.Pjsip.Common;

/// <summary>
/// An audio device by the engine's device id. Two instances are equal when id, name and direction
/// match; the availability flag is not part of the identity.
/// </summary>
public class PjsipAudioDevice(int pjsipDeviceId, string name, bool isInputDevice, bool isOutputDevice, bool isAvailable)
{
    public int PjsipDeviceId { get; } = pjsipDeviceId;
    public string Name { get; } = name;
    public bool IsInputDevice { get; } = isInputDevice;
    public bool IsOutputDevice { get; } = isOutputDevice;
    public bool IsAvailable { get; } = isAvailable;

    public override bool Equals(object obj) => obj is PjsipAudioDevice d && d.PjsipDeviceId == PjsipDeviceId && d.Name == Name && d.IsInputDevice == IsInputDevice && d.IsOutputDevice == IsOutputDevice;

    public override int GetHashCode() => System.HashCode.Combine(PjsipDeviceId, Name, IsInputDevice, IsOutputDevice);

    public static bool operator ==(PjsipAudioDevice a, PjsipAudioDevice b) => a is null ? b is null : a.Equals(b);

    public static bool operator !=(PjsipAudioDevice a, PjsipAudioDevice b) => !(a == b);

    public override string ToString() => Name;
}

/// <summary>
/// Keys of the parameter dictionary given to ISip.CreateAccount.
/// </summary>
public static class AccountConfigParamName
{
    public const string Username = nameof(Username);
    public const string Realm = nameof(Realm);
    public const string Host = nameof(Host);
    public const string Password = nameof(Password);
    public const string Transport = nameof(Transport);
    public const string CallManager = nameof(CallManager);
}
