using System;
using System.Collections.Generic;
using System.Linq;
using BrateRel.Shared.Core.Attributes;
using log4net;

namespace BrateRel.Shared.Core
{
    /// <summary>
    /// A disposable object that holds onto a list of other disposable objects and disposes of them upon its disposal.
    /// This aids in the disposal route of multiple member disposables off a base member disposable
    /// </summary>
    public sealed class DisposableWrapper : Disposable
    {
        //static to limit the number of these objects instantiated...
        private static readonly ILog s_Log = LogManager.GetLogger(typeof(DisposableWrapper));

        /// <summary>
        /// Items are disposed in registration order unless reverse order was requested at
        /// construction.
        /// </summary>
        private readonly List<IDisposable> m_Disposables;

        /// <summary>
        /// LastDisposables are list of disposables to dispose of at the end of the disposing of the managed resources
        /// This allows disposal of items in a particular order, used when PerformReverseOrderDisposing = false
        /// </summary>
        [CanBeNull]
        private List<IDisposable> m_LastDisposables;

        /// <summary>
        /// Fixed at construction, because RegisterLastDisposable refuses to run when this is true.
        /// </summary>
        private readonly bool m_PerformReverseOrderDisposing;

        /// <summary>
        /// Default constructor for this wrapper that will dispose any disposables
        /// registered with it upon its disposal.
        /// </summary>
        public DisposableWrapper(bool performReverseOrderDisposing = false)
        {
            //Prime with 2 of some kind such that its not the 0 state on resize but still conserves RAM
            m_Disposables                = new List<IDisposable>(2);
            m_PerformReverseOrderDisposing = performReverseOrderDisposing;
        }

        /// <summary>
        /// Registers a given disposable to be disposed of once this object is disposed
        /// </summary>
        public void RegisterDisposable(IDisposable disposable)
        {
            Guard.IsNotNull(disposable, nameof(disposable));
            // Registering after disposal is rejected, since the item would never be disposed.
            Guard.IsNotDisposed(this);

            m_Disposables.Add(disposable);
        }

        /// <summary>
        /// Registers a last disposable to dispose of this is always disposed of at the end of the container
        /// WARNING: This method is not thread safe NOR performed during a reverse disposal order
        /// </summary>
        /// <param name="disposable">Object to dispose of - in order</param>
        public void RegisterLastDisposable(IDisposable disposable)
        {
            Guard.IsNotNull(disposable, nameof(disposable));
            Guard.IsNotDisposed(this);
            // Last disposables would be out of order if the main list were reversed, so the two
            // options are exclusive.
            Guard.IsFalse(m_PerformReverseOrderDisposing, "PerformReverseOrderDisposing is not allowed with this method call.");

            if (m_LastDisposables == null)
            {
                // Double-checked creation of the list; the Add below is still not locked.
                lock (this)
                {
                    if (m_LastDisposables == null)
                    {
                        m_LastDisposables = new List<IDisposable>(2);
                    }
                }
            }

            m_LastDisposables.Add(disposable);
        }

        /// <summary>
        /// Similar to other <see cref="RegisterDisposable"/> however locks the disposables
        /// such that its safe to call from multiple threads.
        /// WARNING: This is not perfectly thread safe as its possible that another thread
        /// that has access to this object could be disposing at the same time this is occurring.
        /// It is simply a safe way to add more disposables to this disposable wrapper.
        /// </summary>
        public void RegisterDisposableThreadSafe(IDisposable disposable)
        {
            Guard.IsNotNull(disposable, nameof(disposable));
            Guard.IsNotDisposed(this);

            // Locks on the list itself, so it only guards against other thread-safe registrations,
            // not RegisterDisposable or disposal.
            lock (m_Disposables)
            {
                m_Disposables.Add(disposable);
            }
        }

        protected override void DisposeManagedResources()
        {
            // Nothing registered means nothing to do, including when the last list was never
            // created.
            if (m_Disposables.IsNullOrEmpty() &&
                m_LastDisposables.IsNullOrEmpty())
            {
                return;
            }

            // Reversing in place is fine because the list is cleared at the end anyway.
            if (m_Disposables.Count > 0 &&
                m_PerformReverseOrderDisposing)
            {
                //Reverse disposal order...
                m_Disposables.Reverse();
            }

            //Attempt to release all disposables...
            foreach (IDisposable disposable in m_Disposables.Concat(m_LastDisposables.EmptyIfNull()))
            {
                // The type's full name serves as the item name, so it is logged as raw text with
                // no format arguments.
                string name = disposable?.GetType().FullName;

                // A failing item is logged and the loop goes on to the rest.
                DisposableHelper.SafeDispose(s_Log, disposable, name);
            }

            m_Disposables.Clear();

            m_LastDisposables?.Clear();
            // Dropped so later checks see it as never created.
            m_LastDisposables = null;
        }
    }
}
