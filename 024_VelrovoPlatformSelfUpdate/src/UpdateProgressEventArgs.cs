/*
 * Event data describing one step of update progress. Its Cancel property is the only writable one,
 * so listeners can ask the raiser to stop, as Unzipper does after each entry.
 */
using System;

namespace Velrovo.Platform.SelfUpdate
{
    public class UpdateProgressEventArgs : EventArgs
    {
        public UpdateProgressEventArgs(UpdateProgressState state, int percentComplete = -1, bool canBeCancelled = false, object dataObject = null)
        {
            this.State = state;
            // Defaults to -1 when the caller gives no percentage.
            this.PercentComplete = percentComplete;
            this.CanBeCancelled = canBeCancelled;
            this.DataObject = dataObject;
        }

        public UpdateProgressState State { get; private set; }

        public int PercentComplete { get; private set; }

        /// <summary>
        /// Read by the raiser after the event handlers return; Unzipper checks it after each entry.
        /// </summary>
        public bool Cancel { get; set; }

        public bool CanBeCancelled { get; private set; }

        public object DataObject { get; private set; }

        public override string ToString()
        {
            return $"{this.GetType().Name}: state=\"{this.State}\"; percentComplete={this.PercentComplete}; canBeCancelled={this.CanBeCancelled}; cancel={this.Cancel};";
        }
    }
}
