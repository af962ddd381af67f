/*
 * Declares read-only, preformatted strings and missed and incoming flags describing one call
 * entry.
 */
namespace Velrovo.IXNERO.UI.ViewModels
{
    public interface ICallInfoViewModel
    {
        string DateTimeString { get; }
        string Duration { get; }
        string Number { get; }
        bool IsMissed { get; }
        bool IsIncoming { get; }

    }
}
