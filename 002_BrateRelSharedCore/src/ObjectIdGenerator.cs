namespace BrateRel.Shared.Core
{
    /// <summary>
    /// A static class providing ObjectId generation for <see cref="RdsMessageCoreBase"/> implementations.
    /// </summary>
    public static class ObjectIdGenerator
    {
        /// <summary>
        /// IDs are handed out as decreasing negative numbers starting from -101.
        /// </summary>
        private static long s_ObjectId = -100;
        private static readonly object s_Locker = new object();

        /// <summary>
        /// Gets a unique object ID for a new message instance.
        /// </summary>
        /// <value>
        /// The unique message's object ID.
        /// </value>
        public static long ObjectId
        {
            get
            {
                lock ( s_Locker )
                {
                    // Before the counter can pass long.MinValue it is reset, so IDs start
                    // repeating from -101 after about 9.2e18 calls.
                    if ( s_ObjectId == long.MinValue )
                    {
                        s_ObjectId = -100;
                    }

                    return --s_ObjectId;
                }
            }
        }

        internal static void Reset()
        {
            lock ( s_Locker )
            {
                s_ObjectId = -100;
            }
        }
    }
}
