/*
 * Declares the data a person entry displays: avatar, name, two further lines, an image for the
 * second line, presence and several flags.
 */
using Velrovo.IXNERO.BusinessLayer;

namespace Velrovo.IXNERO.UI.ViewModels
{
    public interface IPersonDisplayViewModel
    {
        System.Windows.Media.ImageSource Avatar { get; }
        string DisplayName { get; }
        bool DrawStar { get; }
        string DisplayLine2 { get; }
        string DisplayLine3 { get; }
        bool IsRecordingActive { get; }
        System.Drawing.Image Line2Image { get; }
        PresenceState Presence { get; }
        bool TextRed { get; }
        /// <summary>
        /// IsCallReminderSet is the only settable member here.
        /// </summary>
        bool IsCallReminderSet { get; set; }
        /// <summary>
        /// CrownId is nullable, so it can also be absent.
        /// </summary>
        long? CrownId { get; }
    }
}
