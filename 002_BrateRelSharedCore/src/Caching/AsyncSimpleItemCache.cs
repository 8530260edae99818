/*
 * Holds a single item produced by an async load function and returns it until its lifetime passes.
 * Callers read the item without locking when no reload is due; otherwise they take a one-slot
 * semaphore, recheck, and await the loader. A failed load is logged and cached as a null item with
 * an error flag, so the next attempt waits 15 seconds instead of the full lifetime. Maintenance
 * and disposal both clear the item.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BrateRel.Shared.Core.Attributes;
using log4net;

namespace BrateRel.Shared.Core.Caching
{
    public sealed class AsyncSimpleItemCache<TModel>
        : Disposable,
          IMaintenanceRequired
        where TModel : BaseModel
    {
        /// <summary>
        /// A semaphore rather than a lock, because the load is awaited while it is held; one slot
        /// means at most one load runs at a time.
        /// </summary>
        private readonly SemaphoreSlim m_PadLock = new(1,1);

        private static readonly ILog       s_Log                  = LogManager.GetLogger(typeof(AsyncSimpleItemCache<TModel>));
        private static readonly TimeSpan   s_LoadWaitDuringError  = TimeSpan.FromSeconds(15);

        private          TModel?                   m_Item;
        private readonly Func<Task<TModel?>>       m_LoadFunction;
        private readonly String                    m_LoadMethodName;
        private          DateTime                  m_LastLoadTime;
        private readonly TimeSpan                  m_LifeOfObject;
        private          Boolean                   m_LastLoadWasError;

        public AsyncSimpleItemCache(Func<Task<TModel?>> loadFunction, 
                                    String              loadMethodName)
            : this(loadFunction,
                   loadMethodName,
                   TimeSpan.FromMinutes(5)) { }

        public AsyncSimpleItemCache(Func<Task<TModel?>> loadFunction,
                                    String              loadMethodName,
                                    TimeSpan            lifeOfObject)
        {
            Guard.IsNotNull(loadFunction);
            m_LoadFunction = loadFunction;

            Guard.IsNotNullOrWhiteSpace(loadMethodName, nameof(loadMethodName));
            m_LoadMethodName = loadMethodName;

            Guard.IsGreaterThan(lifeOfObject.TotalSeconds, 0.99);
            m_LifeOfObject = lifeOfObject;

            m_Item             = default(TModel?);
            m_LastLoadWasError = false;
            // Backdates the last load by the lifetime plus 30 seconds so the first call always
            // loads. For example, with 5 minutes the gap is 5:30, which exceeds 5:00.
            m_LastLoadTime     = DateTime.UtcNow.Subtract(m_LifeOfObject)
                                         .AddSeconds(-30);
        }

        public Task<TModel?> GetItemAsync() => GetItemAsync(CancellationToken.None);

        public async Task<TModel?> GetItemAsync(CancellationToken cancellationToken)
        {
            s_Log.DebugFormat("GetItemAsync() method entry.");
            Guard.IsNotDisposed(this);
            DateTime currentTime = DateTime.UtcNow;
            //To avoid getting into the locking mess unless
            //absolutely necessary check to see if we even need to update
            TModel? retItem = m_Item;

            // Unlocked fast path: retItem is read before the check, so a concurrent load may or
            // may not be seen.
            if (!IsReloadRequired(currentTime))
            {
                s_Log.DebugFormat("GetItemAsync() method exit - no reload. Result={0}",
                                  retItem);
                return retItem;
            }

            // Awaited outside the try, so a cancelled wait throws without releasing a slot it
            // never took. The item and time are reread because another caller may have loaded
            // while this one waited.
            await m_PadLock.WaitAsync(cancellationToken);
            retItem     = m_Item;
            currentTime = DateTime.UtcNow;
            try
            {
                if (IsReloadRequired(currentTime))
                {
                    // A null result counts as a successful load and is kept for the full lifetime.
                    m_Item             = await m_LoadFunction();
                    m_LastLoadWasError = false;
                    m_LastLoadTime     = DateTime.UtcNow;
                    retItem            = m_Item;
                }
            }
            catch(Exception e)
            {
                s_Log.Warn($"{m_LoadMethodName} LoadError.\r\n", e);
                // With a 5-minute lifetime and an error at time t, a call at t+10s returns null
                // without loading, and a call at t+16s loads again.
                retItem                     = default(TModel?);
                m_Item                      = default(TModel?);
                m_LastLoadWasError          = true;
                m_LastLoadTime              = DateTime.UtcNow;
            }
            finally
            {
                m_PadLock.Release();
            }
            
            s_Log.DebugFormat("GetItemAsync() method exit. Result={0}",
                              retItem);
            return retItem;
        }

        private Boolean IsReloadRequired(DateTime currentTime)
        {
            // Reload when the lifetime has passed, or when the last load failed and 15 seconds
            // have passed since.
            return currentTime.Subtract(m_LastLoadTime) > m_LifeOfObject
                || (m_LastLoadWasError
                 && currentTime.Subtract(m_LastLoadTime) > s_LoadWaitDuringError);
        }

        /// <summary>
        /// <see cref="IMaintenanceRequired"/>
        /// </summary>
        public void PerformMaintenance()
        {
            if (IsDisposed) return;
            // Waits at most 500 ms; if a load holds the semaphore longer, this round of
            // maintenance is skipped.
            if (m_PadLock.Wait(500))
            {
                try
                { 
                    //a failed load is a cached load so properly manage it
                    if (DateTime.UtcNow.Subtract(m_LastLoadTime) > m_LifeOfObject)
                    {
                        // The timestamp is left as is, so the next GetItemAsync still sees the
                        // item as stale and reloads it.
                        m_Item = default(TModel?);
                    }
                }
                finally
                {
                    m_PadLock.Release();
                }
            }
        }

        /// <summary>
        /// <see cref="IMaintenanceRequired"/>
        /// </summary>
        public Int32 Count { get { return m_Item == null ? 0 : 1; } }

        /// <summary>
        /// <see cref="IMaintenanceRequired"/>
        /// </summary>
        public Int64? Size { get { return null; } }

        /// <summary>
        /// The semaphore is disposed here; later GetItemAsync calls are stopped by the disposed
        /// check at entry.
        /// </summary>
        protected override void DisposeManagedResources()
        {
            m_Item = default(TModel?);
            Disposable.SafeDispose(s_Log, m_PadLock);
        }
    }
}
