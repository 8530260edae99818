/*
 * Registers the five exception log handlers of this library as singletons under
 * ILogExceptionHandler. Each AddSingleton call adds a registration rather than replacing one, so
 * resolving IEnumerable<ILogExceptionHandler> yields all five in this order. Resolving a single
 * ILogExceptionHandler yields the last one, FatalBindingExceptionLogHandler.
 */
using BrateRel.Common.Logging;
using BrateRel.Shared.Core.Attributes;
using BrateRel.Shared.Web.ExceptionHandlers;
using Microsoft.Extensions.DependencyInjection;

namespace BrateRel.Shared.Web
{
    public static class SharedWebDependencyExtensions
    {

        #region Methods

        public static IServiceCollection AddBrateRelSharedWebDefaultDependencies ( [NotNull] this IServiceCollection services)
        {
            #region Application Services

            services.AddSingleton<ILogExceptionHandler, SelnoRixErrorResponseExceptionLogHandler>();
            services.AddSingleton<ILogExceptionHandler, SelnoRixLogoutExceptionLogHandler>();
            services.AddSingleton<ILogExceptionHandler, SimpleApiExceptionLogHandler>();
            services.AddSingleton<ILogExceptionHandler, ApiResponseExceptionLogHandler>();
            services.AddSingleton<ILogExceptionHandler, FatalBindingExceptionLogHandler>();

            #endregion

            // Returns the collection so that calls can be chained.
            return services;
        }

        #endregion

    }
}
