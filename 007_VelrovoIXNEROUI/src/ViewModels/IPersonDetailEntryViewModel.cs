/*
 * Declares one contact detail line with its number or address and callable or mailable flags.
 */
namespace Velrovo.IXNERO.UI.ViewModels
{
    public interface IPersonDetailEntryViewModel
    {
        string Description { get; }
        bool IsRecordingActive { get; set; }
        string NumberOrAddress { get; }

        bool IsCallable { get; }
        bool IsMailable { get; }
    }
}
