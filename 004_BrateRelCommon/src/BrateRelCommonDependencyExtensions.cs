using Microsoft.Extensions.DependencyInjection;
using BrateRel.Common.Exceptions;
using BrateRel.Common.Logging;
using BrateRel.Common.Threading;
using BrateRel.Shared.Core.Attributes;

namespace BrateRel.Common
{
    /// <summary>
    /// Responsible for providing Dependency Injection extension methods that register common dependencies for all projects.
    /// </summary>
    public static class BrateRelCommonDependencyExtensions
    {
        #region Methods 

        /// <summary>
        /// Registers default common services and injectable classes on the provided service collection.
        /// </summary>
        /// <param name="services">A strongly typed object represents a DI service collection.</param>
        /// <returns>Returns an <see cref="IServiceCollection"/> which can be useful for chaining additional service registrations.</returns>
        public static IServiceCollection AddBrateRelCommonDefaultDependencies([NotNull] this IServiceCollection services)
        {
            // Both services are singletons, so the whole container shares one factory and one
            // semaphore cache. A second factory instance would hand out different semaphores for
            // the same identifier and would not synchronize with the first.
            return services
                .AddSingleton<ILogExceptionHandler, BrateRelExceptionLogHandler>()
                .AddSingleton<ITransientSemaphoreSlimFactory, TransientSemaphoreSlimFactory>();
        }

        #endregion
    }
}
