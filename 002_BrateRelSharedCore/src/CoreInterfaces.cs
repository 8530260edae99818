using System;
using System.Threading.Tasks;

namespace BrateRel.Shared.Core
{
    public interface IBrateRelDisposable : IDisposable
    {
        bool IsDisposed { get; }
    }

    public interface ITouchable
    {
        Task TouchAsync(string message = null);
    }

    public interface IMaintenanceRequired
    {
        void PerformMaintenance();
    }

    public interface IShutdownRequired
    {
        void PerformShutDown();
    }

    public interface IExpiringModel
    {
        bool IsExpired { get; }
    }

    /// <summary>
    /// A model whose ToString hides its secure values, so logs use that text instead of JSON.
    /// </summary>
    public interface ISecurePropertyModel
    {
    }

    /// <summary>
    /// A clone typed as the class itself.
    /// </summary>
    public interface IConcreteCloneable<out T> : ICloneable
    {
        T ConcreteClone();
    }

    public interface IReadOnlyObject
    {
        bool IsReadOnly { get; }
    }
}
