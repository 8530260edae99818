/*
 * Implements the dispose pattern. Dispose() and the finalizer both go through one guarded
 * Dispose(bool): derived managed cleanup runs only on explicit disposal, and the unmanaged hook
 * runs on both paths. Protected helpers forward to DisposableHelper for logged disposal and event
 * handler removal.
 */
using System;
using System.Runtime.CompilerServices;
using BrateRel.Shared.Core.Attributes;

namespace BrateRel.Shared.Core
{
    public abstract class BaseDisposingModel : BaseModel, IBrateRelDisposable
    {
        /// <summary>
        /// Once true, further Dispose calls and a later finalizer run do nothing.
        /// </summary>
        private bool m_IsDisposed;

        protected abstract void DisposeManagedResources();

        /// <summary>
        /// Passes false so managed members, which may already be finalized, are not touched.
        /// </summary>
        ~BaseDisposingModel()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // Cleanup has already run, so the finalizer is no longer needed.
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool isDisposing)
        {
            if (!m_IsDisposed)
            {
                if (isDisposing)
                {
                    DisposeManagedResources();
                }

                // The flag is set only after both cleanups, so if either throws the flag stays
                // false and a later call repeats the cleanup.
                DisposeUnmanagedResources();
                m_IsDisposed = true;
            }
        }

        protected virtual void DisposeUnmanagedResources()
        {
        }

        public bool IsDisposed => m_IsDisposed;

        [StringFormatMethod("itemName")]
        protected static void SafeDispose(
            [NotNull] log4net.ILog logger,
            [CanBeNull] IDisposable toDispose,
            [CanBeNull] string itemName = null,
            object formatArg1 = null,
            object formatArg2 = null,
            object formatArg3 = null,
            object formatArg4 = null) =>
            DisposableHelper.SafeDispose(
                logger,
                toDispose,
                itemName,
                formatArg1,
                formatArg2,
                formatArg3,
                formatArg4);

        protected void RemoveEventHandlerListeners(
            [NotNull] log4net.ILog logger,
            [CanBeNull] EventHandler<EventArgs> handler,
            [CanBeNull] string handlerName,
            [NotNull] Action<EventHandler<EventArgs>> removeAction) =>
            DisposableHelper.RemoveEventHandlerListeners(logger, handler, handlerName, removeAction);

        /// <summary>
        /// The non-generic overload forwards in the same way with TEventArgs fixed to EventArgs.
        /// </summary>
        protected static void RemoveEventHandlerListeners<TEventArgs>(
            [NotNull] log4net.ILog logger,
            [CanBeNull] EventHandler<TEventArgs> handler,
            [CanBeNull] string handlerName,
            [NotNull] Action<EventHandler<TEventArgs>> removeAction) =>
            DisposableHelper.RemoveEventHandlerListeners(logger, handler, handlerName, removeAction);
    }
}
