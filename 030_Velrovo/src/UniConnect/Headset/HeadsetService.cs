using Velrovo.Platform.Toolbox;

namespace Velrovo.UniConnect.Headset;

/// <summary>
/// Service for managing headset connections and interactions.
/// Exposes the currently selected headset and raises events for headset call buttons.
/// </summary>
public interface IHeadsetService : IDisposable
{
    /// <summary>
    /// Null when no headset is selected, so callers must check before issuing call commands.
    /// </summary>
    IHeadset? CurrentHeadset { get; }

    event EventHandler<HeadsetEventArgs>? AnswerCallButtonPressed;
    event EventHandler<HeadsetEventArgs>? TerminateCallButtonPressed;
    event EventHandler<HeadsetEventArgs>? RejectCallButtonPressed;
}

/// <summary>
/// Wraps the vendor button event so subscribers see one argument type for all three button events.
/// </summary>
public class HeadsetEventArgs(HeadsetButtonPressedEventArgs args) : EventArgs
{
    public HeadsetButtonPressedEventArgs HeadsetButtonPressedEventArgs { get; } = args;
}
