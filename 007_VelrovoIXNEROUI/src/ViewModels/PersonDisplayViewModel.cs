/*
 * Abstract base that holds a person's bindable display state: avatar, name, three display lines,
 * presence and flags, with each setter raising a change notification. Avatar and Line2Image are
 * guarded by lockObject, because derived classes may assign them from background threads. Derived
 * classes share that lock. SetPresence turns a presence-service flags value into a single
 * PresenceState through ToPresenceState and reports whether the shown state changed.
 */
using System.Drawing;
using System.Windows.Media;
using Velrovo.IXNERO.BusinessLayer;
using Velrovo.IXNERO.BusinessLayer.Bindings;
using Velrovo.Net.Services.PresenceService;

namespace Velrovo.IXNERO.UI.ViewModels
{
    public abstract class PersonDisplayViewModel : BindableBase, IPersonDisplayViewModel
    {
        private ImageSource avatar;

        private string displayName = "";
        private bool drawStar;

        private Image line2Image;

        private string displayLine2 = "";

        private string displayLine3 = "";

        private bool textRed;

        private bool isRecordingActive;

        private PresenceState presence;
        private bool isCallReminderSet;

        /// <summary>
        /// This lock is shared with derived classes. SetPresence holds it while calling the
        /// Presence setter, so that notification fires inside the lock, unlike the Avatar and
        /// Line2Image notifications.
        /// </summary>
        protected readonly object lockObject = new object();

        public ImageSource Avatar
        {
            get
            {
                lock (lockObject)
                {
                    return avatar;
                }
            }

            set
            {
                lock (lockObject)
                {
                    avatar = value;
                }

                // The notification is raised after the lock is released, so handlers run without
                // holding lockObject.
                OnPropertyChanged(nameof(Avatar));
            }
        }

        public string DisplayName
        {
            get => displayName;
            set
            {
                // Only DisplayName skips the notification when the value is unchanged. The other
                // setters here notify on every assignment.
                if (displayName != value)
                {
                    displayName = value;
                    OnPropertyChanged(nameof(DisplayName));
                }
            }
        }

        public bool DrawStar
        {
            get => drawStar;
            set
            {
                drawStar = value;
                OnPropertyChanged(nameof(DrawStar));
            }
        }

        public Image Line2Image
        {
            get
            {
                lock (lockObject)
                {
                    return line2Image;
                }
            }

            set
            {
                lock (lockObject)
                {
                    line2Image = value;
                }

                OnPropertyChanged(nameof(Line2Image));
            }
        }

        public string DisplayLine2
        {
            get => displayLine2;
            set
            {
                displayLine2 = value;
                OnPropertyChanged(nameof(DisplayLine2));
            }
        }

        public string DisplayLine3
        {
            get => displayLine3;
            set
            {
                displayLine3 = value;
                OnPropertyChanged(nameof(DisplayLine3));
            }
        }

        public bool TextRed
        {
            get => textRed;
            set
            {
                textRed = value;
                OnPropertyChanged(nameof(TextRed));
            }
        }

        public bool IsRecordingActive
        {
            get => isRecordingActive;
            set
            {
                isRecordingActive = value;
                OnPropertyChanged(nameof(IsRecordingActive));
            }
        }

        public PresenceState Presence
        {
            get => presence;
            set
            {
                presence = value;
                OnPropertyChanged(nameof(Presence));
            }
        }

        public bool IsCallReminderSet
        {
            get => isCallReminderSet;
            set
            {
                isCallReminderSet = value;
                OnPropertyChanged(nameof(IsCallReminderSet));
            }
        }

        public long? CrownId { get; set; }

        public string JID { get; set; } = null;

        /// <summary>
        /// SoftDnd overrides newState completely. For example, SoftDnd=true with newState Active
        /// yields SoftDnd. The method returns true only when the resulting state differs from the
        /// current Presence, which is then assigned and raises its notification. Otherwise nothing
        /// changes and it returns false.
        /// </summary>
        internal bool SetPresence(PresenceStates newState, bool SoftDnd = false)
        {
            lock (lockObject)
            {
                PresenceState state;
                if (SoftDnd)
                {
                    state = PresenceState.SoftDnd;
                }
                else
                {
                    state = ToPresenceState(newState);
                }

                if (state != Presence)
                {
                    Presence = state;
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Active is matched by equality, so it counts only when it is the whole value. After that,
        /// the first flag found wins, checked in this order: InCall, InMeeting, Focusing, Away,
        /// Idle, DoNotDisturb, Online. For example, Online|InCall maps to InCall because InCall is
        /// tested earlier. A value with none of these flags maps to Offline.
        /// </summary>
        public static PresenceState ToPresenceState(PresenceStates newState)
        {
            PresenceState state;
            if (newState == PresenceStates.Active)
            {
                state = PresenceState.Active;
            }
            else if (newState.HasFlag(PresenceStates.InCall))
            {
                state = PresenceState.InCall;
            }
            else if (newState.HasFlag(PresenceStates.InMeeting))
            {
                state = PresenceState.InMeeting;
            }
            else if (newState.HasFlag(PresenceStates.Focusing))
            {
                state = PresenceState.Focusing;
            }
            else if (newState.HasFlag(PresenceStates.Away))
            {
                state = PresenceState.Away;
            }
            else if (newState.HasFlag(PresenceStates.Idle))
            {
                state = PresenceState.Idle;
            }
            else if (newState.HasFlag(PresenceStates.DoNotDisturb))
            {
                state = PresenceState.Dnd;
            }
            else if (newState.HasFlag(PresenceStates.Online))
            {
                state = PresenceState.Online;
            }
            else
            {
                state = PresenceState.Offline;
            }

            return state;
        }
    }
}
