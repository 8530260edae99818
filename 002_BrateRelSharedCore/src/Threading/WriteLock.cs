/*
 * Represents a held write lock as a disposable, so that a using block releases it. It can wrap a
 * ReaderWriterLockSlim write lock, a SemaphoreSlim slot, or any release action. The public
 * constructors block until the lock is taken. The static Try and Enter methods acquire the lock
 * first and then wrap it through private constructors that do not acquire it again. Disposal
 * releases whichever mechanism is set and logs, rather than throws, any release error.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BrateRel.Shared.Core.Attributes;
using log4net;

namespace BrateRel.Shared.Core.Threading
{
   public sealed class WriteLock : Disposable
   {
      private static readonly ILog s_Log = LogManager.GetLogger( typeof( WriteLock ) );
      private readonly ReaderWriterLockSlim m_ReaderWriterLockSlim;
      private readonly SemaphoreSlim m_SemaphoreSlim;

      private readonly Action m_ReleaseLockAction;

      public WriteLock( [NotNull] ReaderWriterLockSlim readerWriterLockSlim )
         : this( readerWriterLockSlim, true )
      {
      }

      /// <summary>
      /// acquireLock is false when the caller has already entered the write lock, so the wrapper
      /// only releases it.
      /// </summary>
      private WriteLock( ReaderWriterLockSlim readerWriterLockSlim, bool acquireLock )
      {
         Guard.IsNotNull( readerWriterLockSlim, nameof( readerWriterLockSlim ) );

         m_ReaderWriterLockSlim = readerWriterLockSlim;
         m_SemaphoreSlim = null;
         m_ReleaseLockAction = null;

         s_Log.DebugFormat( "Thread:{0} entering reader-writer-lock slim write lock.", Thread.CurrentThread.ManagedThreadId );

         if ( acquireLock )
            m_ReaderWriterLockSlim.EnterWriteLock();
      }

      /// <summary>
      /// Blocks until a slot in the semaphore is free, and releases exactly one slot on dispose.
      /// </summary>
      public WriteLock( [NotNull] SemaphoreSlim semaphoreSlim )
         : this( semaphoreSlim, true )
      {
      }

      private WriteLock( SemaphoreSlim semaphoreSlim, bool acquireLock )
      {
         Guard.IsNotNull( semaphoreSlim, nameof( semaphoreSlim ) );

         s_Log.DebugFormat( "Thread:{0} entering semaphore slim write lock.", Thread.CurrentThread.ManagedThreadId );

         m_SemaphoreSlim = semaphoreSlim;
         m_ReaderWriterLockSlim = null;
         m_ReleaseLockAction = null;

         if ( acquireLock )
            m_SemaphoreSlim.Wait();
      }

      /// <summary>
      /// Nothing is acquired here; the action simply runs when the wrapper is disposed.
      /// </summary>
      public WriteLock( [NotNull] Action releaseLockAction )
      {
         Guard.IsNotNull( releaseLockAction, nameof( releaseLockAction ) );

         m_SemaphoreSlim = null;
         m_ReaderWriterLockSlim = null;
         m_ReleaseLockAction = releaseLockAction;
      }

      protected override void DisposeManagedResources()
      {
         s_Log.DebugFormat( "Thread:{0} exiting write lock.", Thread.CurrentThread.ManagedThreadId );

         try
         {
            // IsWriteLockHeld checks the current thread, so exiting is skipped when the lock is
            // not held by the disposing thread; ExitWriteLock would otherwise throw.
            if ( m_ReaderWriterLockSlim?.IsWriteLockHeld == true )
            {
               m_ReaderWriterLockSlim.ExitWriteLock();
            }

            m_SemaphoreSlim?.Release();
            m_ReleaseLockAction?.Invoke();
         }
         catch ( Exception ex )
         {
            s_Log.Error( "DisposeManagedResources unhandled exception.\r\n", ex );
         }
      }

      /// <summary>
      /// Unlike the Try variants, this lets cancellation surface as an exception.
      /// </summary>
      public static async Task<WriteLock> EnterWriteLockAsync( [NotNull] SemaphoreSlim semaphoreSlim, CancellationToken cancellationToken )
      {
         Guard.IsNotNull( semaphoreSlim, nameof( semaphoreSlim ) );

         await semaphoreSlim.WaitAsync( cancellationToken );

         return new WriteLock( semaphoreSlim, false );
      }

      /// <summary>
      /// Blocks until a slot is free. It returns false if the token is cancelled or the semaphore
      /// has been disposed, and any other exception is rethrown.
      /// </summary>
      public static bool TryEnterWriteLock( [NotNull] SemaphoreSlim semaphoreSlim, CancellationToken cancellationToken, out WriteLock writeLock )
      {
         Guard.IsNotNull( semaphoreSlim, nameof( semaphoreSlim ) );

         writeLock = null;

         try
         {
            semaphoreSlim.Wait( cancellationToken );

            writeLock = new WriteLock( semaphoreSlim, false );

            return true;
         }
         catch ( Exception ex )
         {
            if ( ex.IsOperationCanceledOrObjectDisposedException() )
               return false;

            throw;
         }
      }

      /// <summary>
      /// Same as TryEnterWriteLock, but reports failure as null instead of through an out
      /// parameter.
      /// </summary>
      [CanBeNull]
      public static WriteLock TryGetWriteLock( [NotNull] SemaphoreSlim semaphoreSlim, CancellationToken cancellationToken )
      {
         return TryEnterWriteLock( semaphoreSlim, cancellationToken, out var writeLock ) ? writeLock : null;
      }

      /// <summary>
      /// Gives null on cancellation or a disposed semaphore; the caller must check for null before
      /// entering a using block.
      /// </summary>
      [ItemCanBeNull]
      public static async Task<WriteLock> TryEnterWriteLockAsync( [NotNull] SemaphoreSlim semaphoreSlim, CancellationToken cancellationToken )
      {
         Guard.IsNotNull( semaphoreSlim, nameof( semaphoreSlim ) );

         try
         {
            await semaphoreSlim.WaitAsync( cancellationToken );

            return new WriteLock( semaphoreSlim, false );
         }
         catch ( Exception ex )
         {
            if ( ex.IsOperationCanceledOrObjectDisposedException() )
               return null;

            throw;
         }
      }

      /// <summary>
      /// Also gives null when the timeout passes without a free slot. For example, 0 ms returns at
      /// once with either a lock or null.
      /// </summary>
      [ItemCanBeNull]
      public static async Task<WriteLock> TryEnterWriteLockAsync( [NotNull] SemaphoreSlim semaphoreSlim, int millisecondsTimeout, CancellationToken cancellationToken )
      {
         Guard.IsNotNull( semaphoreSlim, nameof( semaphoreSlim ) );

         try
         {
            if ( await semaphoreSlim.WaitAsync( millisecondsTimeout, cancellationToken ) )
               return new WriteLock( semaphoreSlim, false );

            return null;
         }
         catch ( Exception ex )
         {
            if ( ex.IsOperationCanceledOrObjectDisposedException() )
               return null;

            throw;
         }
      }

      /// <summary>
      /// With a token that cannot be cancelled, this blocks through the public constructor.
      /// Otherwise it retries 3 ms attempts until one succeeds or cancellation is requested.
      /// </summary>
      public static WriteLock TryEnterWriteLock( [NotNull] ReaderWriterLockSlim readerWriterLockSlim, CancellationToken cancellationToken )
      {
         Guard.IsNotNull( readerWriterLockSlim, nameof( readerWriterLockSlim ) );

         try
         {
            if ( !cancellationToken.CanBeCanceled )
               return new WriteLock( readerWriterLockSlim );

            // The do-while makes at least one attempt, so a token that is already cancelled can
            // still return a lock if the lock is free.
            do
            {
               if ( readerWriterLockSlim.TryEnterWriteLock( 3 ) )
                  return new WriteLock( readerWriterLockSlim, false );
            } while ( !cancellationToken.IsCancellationRequested );

            return null;
         }
         catch ( Exception ex )
         {
            if ( ex.IsOperationCanceledOrObjectDisposedException() )
               return null;

            // A recursion error, for example when this thread already holds the lock under a
            // policy without recursion, also yields null rather than an exception.
            if ( ex.IsLockRecursionException() )
               return null;

            throw;
         }
      }
   }
}
