/*
 * Scoped read lock. The constructor enters the read lock on the given ReaderWriterLockSlim, and
 * disposing the instance exits it. Both steps are logged with the managed thread id.
 * ReaderWriterLockSlim requires the exit to happen on the thread that entered, so dispose this on
 * that thread and not after an await.
 */
using BrateRel.Shared.Core.Attributes;
using log4net;
using System.Threading;

namespace BrateRel.Shared.Core.Threading;

public sealed class ReadLock : Disposable
{
    #region Private Data Members
    private static readonly ILog s_Log = LogManager.GetLogger(typeof(ReadLock));
    #endregion
    #region Public Properties
    public ReaderWriterLockSlim SyncRoot { get; }
    #endregion
    #region Constructors
    public ReadLock([NotNull] ReaderWriterLockSlim readerWriterLockSlim)
    {
        Guard.IsNotNull(readerWriterLockSlim);

        SyncRoot = readerWriterLockSlim;
        s_Log.DebugFormat("Thread:{0} entering read lock.", Thread.CurrentThread.ManagedThreadId);
        SyncRoot.EnterReadLock();
    }
    #endregion
    #region Dispose Resource
    /// <summary>Override to dispose the managed resources, which do implement IDispose.</summary>
    protected override void DisposeManagedResources()
    {
        s_Log.DebugFormat("Thread:{0} exiting read lock.", Thread.CurrentThread.ManagedThreadId);
        SyncRoot.ExitReadLock();
    }
    #endregion
}
