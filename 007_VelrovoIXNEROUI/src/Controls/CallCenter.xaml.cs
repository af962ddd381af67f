/*
 * Lets the user book call center teams and run a countdown for an NBZ extension. FillSelection
 * stores the identity and rebuilds the team popup from its team list, plus a book-out-all entry.
 * Clicks on those entries call back into identity.CallCenterTeams. The NBZ text box validates
 * input into nbzTime and setTime. The NBZ button sends setTime to ExtendNBZ, then starts a worker
 * thread that updates the remaining-seconds label about once a second until the deadline passes or
 * timerRunning is cleared. FillSelection must run before the NBZ and Stop buttons, which
 * dereference identity.
 */
namespace Velrovo.IXNERO.UI.Controls
{
    using System;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Velrovo.IXNERO.BusinessLayer;
    using Velrovo.IXNERO.BusinessLayer.Crown;
    using Velrovo.Platform.Logging;
    using Velrovo.Platform.Toolbox;
    using Velrovo.UniConnect.Logging;

    public partial class CallCenter : UserControl
    {
        /// <summary>
        /// These limits are kept as strings because they are written straight back into the text
        /// box; MAXTIME is parsed again on each validation.
        /// </summary>
        private static readonly string DEFAULTTIME = "30";
        private static readonly string MAXTIME = "60";
        /// <summary>
        /// Each NBZ click moves this deadline forward, and the timer thread rereads it on every
        /// tick, so a second click during a run extends the countdown already shown.
        /// </summary>
        private DateTime timerRunningTill;
        private int nbzTime = 30;
        private Identity identity;
        /// <summary>
        /// This is the validated text passed to ExtendNBZ; TextChanged keeps it in step with
        /// nbzTime.
        /// </summary>
        private string setTime = DEFAULTTIME;
        /// <summary>
        /// The UI thread and the timer thread share this flag. Clearing it from either side ends
        /// the countdown loop at its next check.
        /// </summary>
        private bool timerRunning;
        private Thread timerDisplay;

        public CallCenter()
        {
            InitializeComponent();
        }

        public void FillSelection(Identity identity)
        {
            this.identity = identity;
            // With no teams, the popup keeps whatever entries an earlier fill left, although
            // identity has already been replaced above.
            if (identity.CallCenterTeams.Teamlist.Count() == 0)
            {
                return;
            }

            Log.Debug(
                $"Filling call center teams. teamsCount={identity.CallCenterTeams.Teamlist.Count()};",
                tag: Velrovo.UniConnect.Logging.Tag.UI);

            // Clearing first stops repeated fills from stacking duplicate entries.
            TeamSelection.ItemsContainer.Children.Clear();
            // Locking the list itself blocks any other code that locks the same list from changing
            // it during the loop.
            lock (identity.CallCenterTeams.Teamlist)
            {
                identity.CallCenterTeams.Teamlist.ForEach(t =>
                {
                    CallCenterItem item = new CallCenterItem();
                    item.DataContext = t;
                    // The team is read back from the item's DataContext at press time, not from
                    // the loop variable.
                    item.PreviewMouseLeftButtonDown += (s, e) =>
                    {
                        identity.CallCenterTeams.BookTeam((CallCenterTeam)item.DataContext, false);
                    };
                    TeamSelection.ItemsContainer.Children.Add(item);
                });
            }

            // Bookout All
            CallCenterItem allItem = new CallCenterItem();
            // This extra entry takes -1 as its first argument and reuses the team item template.
            // It is added last, so it appears after every team.
            CallCenterTeam allTeam = new CallCenterTeam(-1, Properties.Resources.BookOutAll);
            allItem.DataContext = allTeam;
            allItem.PreviewMouseLeftButtonDown += (s, e) =>
            {
                identity.CallCenterTeams.BookOutAll();
            };
            TeamSelection.ItemsContainer.Children.Add(allItem);
        }

        private void TextNbz_TextChanged(object sender, TextChangedEventArgs e)
        {
            Log.Debug(
                "Setting new NBZ. NBZ=" + ((TextBox)sender).Text + ";",
                tag: Velrovo.UniConnect.Logging.Tag.UI);

            // On failure, TryParse leaves nbzTime at 0. Resetting Text raises TextChanged again
            // inside this call, and that nested call parses the default. For example, "abc" or an
            // empty box becomes "30", with nbzTime 30. Likewise, "75" becomes "60", and "-5"
            // becomes "30".
            if (!int.TryParse(((TextBox)sender).Text, out nbzTime))
            {
                Log.Warn(
                    $"Not a numeric value. Setting to DEFAULTTIME ([{DEFAULTTIME}])",
                    tag: Velrovo.UniConnect.Logging.Tag.UI);
                ((TextBox)sender).Text = DEFAULTTIME;
            }

            if (nbzTime > int.Parse(MAXTIME))
            {
                Log.Debug(
                    $"New time too high, setting to MAXTIME ([{MAXTIME}])",
                    tag: Velrovo.UniConnect.Logging.Tag.UI);
                ((TextBox)sender).Text = MAXTIME;
            }

            if (nbzTime < 0)
            {
                Log.Debug(
                    $"New time negative. Setting to DEFAULTTIME ([{DEFAULTTIME}])",
                    tag: Velrovo.UniConnect.Logging.Tag.UI);
                ((TextBox)sender).Text = DEFAULTTIME;
            }

            setTime = ((TextBox)sender).Text;
        }

        private void TextNbz_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            ((TextBox)sender).SelectAll();
        }

        private void TextNbz_GotMouseCapture(object sender, MouseEventArgs e)
        {
            ((TextBox)sender).SelectAll();
        }

        private void ButtonNbz_click(object sender, RoutedEventArgs e)
        {
            Log.Debug(
                "Button NBZ clicked.",
                tag: Velrovo.UniConnect.Logging.Tag.UI);

            ButtonStop.Visibility = Visibility.Visible;
            TextTimeLeft.Visibility = Visibility.Visible;

            identity.CallCenterTeams.ExtendNBZ(setTime);
            // If nbzTime is 30, the deadline lands 30 seconds from now, and the label starts at
            // 30.
            timerRunningTill = DateTime.Now.AddSeconds(nbzTime);
            // Only one display thread runs at a time; a thread that is already running simply
            // picks up the new deadline.
            if (!timerRunning)
            {
                timerDisplay = new Thread(new ThreadStart(TimerDisplay));
                timerDisplay.Start();
            }
        }

        private void ButtonTeamSelection_Click(object sender, RoutedEventArgs e)
        {
            Log.Debug(
                "Button TeamSeelection clicked.",
                tag: Velrovo.UniConnect.Logging.Tag.UI);

            if (TeamSelection.Visibility == Visibility.Visible)
            {
                TeamSelection.Visibility = Visibility.Hidden;
                return;
            }

            TeamSelectionPopup.IsOpen = true;
            // Each entry gets 24 units of height, so three teams plus book-out-all give 96.
            TeamSelection.Height = TeamSelection.ItemsContainer.Children.Count * 24;
            TeamSelection.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Passing null closes both popups. For a click, each popup closes only when the click
        /// landed outside both the popup and its toggle button, which leaves such clicks to the
        /// button handlers.
        /// </summary>
        public void ClosePopUp(MouseButtonEventArgs e = null)
        {
            if (e == null || (!((UIElement)((RoutedEventArgs)e).OriginalSource).IsDescendantOf(TeamSelection)
                && !((UIElement)((RoutedEventArgs)e).OriginalSource).IsDescendantOf(ButtonTeamSelection)))
            {
                TeamSelectionPopup.IsOpen = false;
                TeamSelection.Visibility = Visibility.Hidden;
            }

            if (e == null || (!((UIElement)((RoutedEventArgs)e).OriginalSource).IsDescendantOf(SetNBZ)
                && !((UIElement)((RoutedEventArgs)e).OriginalSource).IsDescendantOf(ButtonSetNBZ)))
            {
                SetNBZPopup.IsOpen = false;
                SetNBZ.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// This runs on a worker thread, and every label change goes through SafeInvoke.
        /// </summary>
        private void TimerDisplay()
        {
            timerRunning = true;
            while (timerRunning)
            {
                // Seconds is only the seconds component, and 1 is added. With 29.4 s left, this
                // gives 29 + 1 = 30. At 0.3 s past the deadline, it gives 0 + 1 = 1, and the loop
                // ends on the next tick.
                int timeleft = (timerRunningTill - DateTime.Now).Seconds + 1;
                SafeInvoke.InvokeMethod(
                    () =>
                    {
                        try
                        {
                            TextTimeLeft.Text = timeleft > 0 ? timeleft.ToString() + " "
                                + Properties.Resources.SecondShort : string.Empty;
                        }
                        catch
                        {
                            // Any exception while writing the label clears the flag so the loop
                            // stops.
                            timerRunning = false;
                        }
                    },
                    this);
                if (timeleft <= 0)
                {
                    timerRunning = false;
                }
                else
                {
                    Thread.Sleep(1000);
                }
            }

            // This cleanup runs however the loop ended: by the deadline, by StopTimer, or by a
            // failed label write.
            SafeInvoke.InvokeMethod(
                    () =>
                    {
                        TextTimeLeft.Text = string.Empty;
                        ButtonStop.Visibility = Visibility.Hidden;
                        TextTimeLeft.Visibility = Visibility.Hidden;
                    },
                    this);
        }

        /// <summary>
        /// Only the flag is cleared here. The thread notices it after its current one-second sleep,
        /// so the labels hide up to a second later.
        /// </summary>
        internal void StopTimer()
        {
            timerRunning = false;
        }

        private void ButtonStop_click(object sender, RoutedEventArgs e)
        {
            Log.Debug(
                "Button Stop clicked.",
                tag: Velrovo.UniConnect.Logging.Tag.UI);

            identity.CallCenterTeams.ExtendNBZ(null);
            StopTimer();
        }

        private void ButtonSetNbz_click(object sender, RoutedEventArgs e)
        {
            Log.Debug(
                "Button SetNbz clicked.",
                tag: Velrovo.UniConnect.Logging.Tag.UI);

            if (SetNBZ.Visibility == Visibility.Visible)
            {
                SetNBZ.Visibility = Visibility.Hidden;
                return;
            }

            SetNBZPopup.IsOpen = true;
            // The NBZ popup uses a fixed height, unlike the team popup, whose height scales with
            // its entries.
            SetNBZ.Height = 45;
            SetNBZ.Visibility = Visibility.Visible;
        }
    }
}
