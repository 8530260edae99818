namespace BrateRel.Shared.Core.Counting
{
	/// <summary>
	/// Describes a counter that is thread safe.
	/// </summary>
	/// <remarks>
	/// Note:
	/// Although this is thread safe, detailed representation of work performed
	/// and proper use for the purposes this class is primarily intended, cannot
	/// be guaranteed.  Counters must be reset before use to ensure an accurate
	/// representation of count for the purposes intended.  This is further
	/// trivialized by this thread-safe implementation.
	/// </remarks>
	public class ThreadSafeCounter : ICounter
	{
		#region Variables: Private
		/// <summary>
		/// Every read and write of m_Count takes this private lock. Because the lock object is
		/// private, outside code cannot hold it.
		/// </summary>
		private readonly object m_Mutex = new object();
		private int m_Count;
		#endregion

		#region Properties: Public
		/// <summary>
		/// The thread safe count.
		/// </summary>
		public int Count
		{
			get
			{
				int count;
				lock (m_Mutex)
				{
					count = m_Count;
				}
				return count;
			}
		}
		#endregion

		#region Methods: Public
		/// <summary>
		/// Safely increment the internal counter by one (1).
		/// </summary>
		public void Increment()
		{
			Add(1);
		}//end Increment()

		/// <summary>
		/// Safely add the given amount to the internal counter.
		/// </summary>
		/// <param name="value">
		/// The amount by which to increase the internal counter.
		/// </param>
		public void Add(int value)
		{
			lock (m_Mutex)
			{
				// A negative value lowers the count.
				m_Count += value;
			}
		}//end Add()

		/// <summary>
		/// Return the current count, after which the count is reset to zero.
		/// </summary>
		/// <returns>
		/// Safely return the current count and reset the counter to zero.
		/// </returns>
		public int GetCountAndReset()
		{
			int count;
			// Read and reset happen under one lock, so an Add from another thread is never lost
			// between them.
			lock (m_Mutex)
			{
				count = m_Count;
				m_Count = 0;
			}
			return count;
		}//end GetCountAndReset()
		#endregion

	}//end Class
}//end Namespace
