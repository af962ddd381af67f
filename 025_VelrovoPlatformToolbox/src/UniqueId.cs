namespace Velrovo.Platform.Toolbox
{
    /// <summary>
    /// Generates unique ID values.
    /// </summary>
    public static class UniqueId
    {
        #region Private/Internal Fields

        /// <summary>
        /// Each counter has its own lock, so drawing one kind of ID never waits on another.
        /// </summary>
        private static object longIdLocker = new object();

        private static object negLongIdLocker = new object();

        private static object ulongIdLocker = new object();

        private static object intIdLocker = new object();

        private static object negIntIdLocker = new object();

        private static object uIntIdLocker = new object();

        /// <summary>
        /// Positive counters start at 1 and negative ones at -1, so zero is never the first value
        /// handed out.
        /// </summary>
        private static long longId = 1;

        private static long negLongId = -1;

        private static ulong ulongId = 1;

        private static int intId = 1;

        private static int negIntId = -1;

        private static uint uIntId = 1;

        #endregion

        #region Methods

        /// <summary>
        /// Returns a new <see cref="long"/> (int64) positive value each time it is accessed. 
        /// Thread safe.
        /// </summary>
        public static long GetLongId
        {
            get
            {
                // Post-increment returns the current value, then advances it. The first call gives
                // 1, the second 2.
                lock (longIdLocker) return longId++;
            }
        }

        /// <summary>
        /// Returns a new <see cref="long"/> (int64) negative value each time it is accessed. 
        /// Thread safe.
        /// </summary>
        public static long GetNegativeLongId
        {
            get
            {
                // Post-decrement counts downward. The first call gives -1, the second -2.
                lock (negLongIdLocker) return negLongId--;
            }
        }

        /// <summary>
        /// Returns a new <see cref="ulong"/> (uint64) positive value each time it is accessed. 
        /// Thread safe.
        /// </summary>
        public static ulong GetULongId
        {
            get
            {
                // Same pattern on an unsigned 64-bit counter, starting at 1.
                lock (ulongIdLocker) return ulongId++;
            }
        }

        /// <summary>
        /// Returns a new <see cref="int"/> (int32) positive value each time it is accessed. 
        /// Thread safe.
        /// </summary>
        public static int GetIntId
        {
            get
            {
                // 32-bit counter, independent of the 64-bit one, so both can return the same
                // number.
                lock (intIdLocker) return intId++;
            }
        }

        /// <summary>
        /// Returns a new <see cref="int"/> (int32) negative value each time it is accessed. 
        /// Thread safe.
        /// </summary>
        public static int GetNegativeIntId
        {
            get
            {
                // 32-bit negative sequence: -1, -2, and so on.
                lock (negIntIdLocker) return negIntId--;
            }
        }

        /// <summary>
        /// Returns a new <see cref="uint"/> (uint32) positive value each time it is accessed.
        /// Thread safe.
        /// </summary>
        static public uint GetUIntId
        {
            get
            {
                // Unsigned 32-bit counter, starting at 1.
                lock (uIntIdLocker) return uIntId++;
            }
        }


        #endregion
    }
}
