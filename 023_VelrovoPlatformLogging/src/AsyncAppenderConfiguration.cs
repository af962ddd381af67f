using System.Collections.Generic;

namespace Velrovo.Platform.Logging
{
    /// <summary>
    /// Queue limits per level; IsValid checks that the limit values rise from Debug to Fatal and
    /// that each lower bound does not exceed its upper bound.
    /// </summary>
    public class AsyncAppenderConfiguration
    {
        /// <summary>
        /// The maximum total queue length.
        /// When this threshold is exceeded, the oldest items of the highest level will be omitted first.
        /// </summary>
        public int MaxQueueLength { get; set; } = int.MaxValue - 1;

        /// <summary>
        /// <para>
        /// Minimum queue lengths for each level.
        /// A queue of a level is guaranteed to be at least that big.
        /// Levels with lower level can only use the space left over by all other queues.
        /// </para>
        /// <para>
        /// In addition, the values have to be ascending throughout the enum Velrovo.Platform.Logging.Level.
        /// E.g. it is not allowed to have a minimum for Info, but a maximum of Debug.
        /// </para>
        /// </summary>
        public IDictionary<Level, int> LowerBoundQueueLengthLimits { get; private set; } = new Dictionary<Level, int>();

        /// <summary>
        /// <para>
        /// Maximum queue lengths for each level.
        /// A queue of a level will never exceed that length.
        /// All further loglines will be ignored until the queue is shortend again.
        /// </para>
        /// <para>
        /// In addition, the values have to be ascending throughout the enum Velrovo.Platform.Logging.Level.
        /// E.g. it is not allowed to have a minimum for Info, but a maximum of Debug.
        /// </para>
        /// </summary>
        public IDictionary<Level, int> UpperBoundQueueLengthLimits { get; private set; } = new Dictionary<Level, int>();

        /// <summary>
        /// Defaults give every level no guaranteed space and no cap, which satisfies IsValid.
        /// </summary>
        public AsyncAppenderConfiguration()
        {
            LowerBoundQueueLengthLimits[Level.Debug] = 0;
            LowerBoundQueueLengthLimits[Level.Info] = 0;
            LowerBoundQueueLengthLimits[Level.Warn] = 0;
            LowerBoundQueueLengthLimits[Level.Error] = 0;
            LowerBoundQueueLengthLimits[Level.Fatal] = 0;

            UpperBoundQueueLengthLimits[Level.Debug] = int.MaxValue;
            UpperBoundQueueLengthLimits[Level.Info] = int.MaxValue;
            UpperBoundQueueLengthLimits[Level.Warn] = int.MaxValue;
            UpperBoundQueueLengthLimits[Level.Error] = int.MaxValue;
            UpperBoundQueueLengthLimits[Level.Fatal] = int.MaxValue;
        }

        /// <summary>
        /// Relies on keys for Debug through Fatal (0 to 4) all being present; removing one makes
        /// the indexer throw KeyNotFoundException instead of returning false.
        /// </summary>
        public bool IsValid()
        {
            // Compares each level with the next, so four comparisons cover five levels.
            for (int i = 0; i < 4; i++)
            {
                if (LowerBoundQueueLengthLimits[(Level)i] > LowerBoundQueueLengthLimits[(Level)(i+1)])
                    return false;
            }

            for (int i = 0; i < 4; i++)
            {
                if (UpperBoundQueueLengthLimits[(Level)i] > UpperBoundQueueLengthLimits[(Level)(i+1)])
                    return false;
            }

            // Five iterations here because each level is checked against itself, not against a
            // neighbour.
            for (int i = 0; i < 5; i++)
            {
                if (LowerBoundQueueLengthLimits[(Level)i] > UpperBoundQueueLengthLimits[(Level)i])
                    return false;
            }

            return true;
        }
    }
}
