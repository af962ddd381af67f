/*
 * Carries a completion percentage to progress handlers, which may set Cancel for the raiser to
 * read after the event returns. The implicit int conversion lets callers pass a bare percentage,
 * as in OnLongRunningProgress(0).
 */
namespace Velrovo.Platform.SelfUpdate
{
    internal class ProgressEventArgs : EventArgs
    {
        public ProgressEventArgs(int percentComplete)
        {
            this.PercentComplete = percentComplete;
        }

        public int PercentComplete { get; private set; }
        public bool Cancel { get; set; }

        /// <summary>
        /// String represenation.
        /// </summary>
        public override string ToString()
        {
            return $"{this.GetType().Name}: percentComplete={this.PercentComplete}; cancel={this.Cancel};";
        }

        public static implicit operator ProgressEventArgs(int percent)
        {
            return new ProgressEventArgs(percent);
        }
    }
}
