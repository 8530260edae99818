using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using SelnoRix.WebPlatform.Services.Contracts.ImportService;
using SelnoRix.WebPlatform.Services.Contracts.Registration;

namespace BrateRel.Shared.Web.SelnoRix
{
    /// <summary>
    /// Thin wrappers over ExecuteApiRequestAsync, one for each import service endpoint. Every call
    /// is a POST with the contract as its body. The paths are relative, so they depend on the base
    /// address the api manager uses. Status reporting, errors and retries are left entirely to the
    /// manager. Each wrapper only fixes the route and the response type, and passes the
    /// cancellation token through unchanged.
    /// </summary>
    public static class SelnoRixApiImportServiceExtensions
    {
        /// <summary>
        ///     Performs registration of this SmsImportService.
        /// </summary>
        public static Task<RoleRegistrationResponseContract> PerformSmsImportServiceRegistrationAsync(
            this ISelnoRixApiManager apiManager,
            SmsImportServiceRegistrationContract contract,
            CancellationToken cancellationToken)
        {
            // Registration returns a role registration response, not a WorkResponseContract like
            // the work status calls.
            return apiManager.ExecuteApiRequestAsync<RoleRegistrationResponseContract>(@"api/Registration/SmsImportService", HttpMethod.Post, contract, cancellationToken);
        }

        /// <summary>
        ///     Validates the work request to ensure it is one that should be downloaded and processed.
        /// </summary>
        public static Task<WorkResponseContract> ValidateWorkRequestAsync(this ISelnoRixApiManager apiManager, WorkReportContract contract, CancellationToken cancellationToken)
        {
            // Sends the same WorkReportContract as the later status calls, so a single report
            // object can be reused for every step of one work item.
            return apiManager.ExecuteApiRequestAsync<WorkResponseContract>("api/ImportService/ValidateWork", HttpMethod.Post, contract, cancellationToken);
        }

        /// <summary>
        ///     Used to indicate that the work was downloaded and the data processing has started.
        /// </summary>
        public static Task<WorkResponseContract> WorkRequestDownloadedAndProcessingStartedAsync(this ISelnoRixApiManager apiManager, WorkReportContract contract, CancellationToken cancellationToken)
        {
            return apiManager.ExecuteApiRequestAsync<WorkResponseContract>(@"api/ImportService/WorkRequestDownloadedAndProcessingStarted", HttpMethod.Post, contract, cancellationToken);
        }

        /// <summary>
        ///     This is a heartbeat indicating that a work request is being processed.
        /// </summary>
        public static Task<WorkResponseContract> WorkRequestIsBeingProcessedAsync(this ISelnoRixApiManager apiManager, WorkReportContract contract, CancellationToken cancellationToken)
        {
            // This is sent repeatedly while a work item runs. It should be kept distinct from
            // ImportWorkerRoleHeartbeatAsync, which reports the worker role itself and not a
            // single work item.
            return apiManager.ExecuteApiRequestAsync<WorkResponseContract>(@"api/ImportService/WorkRequestIsBeingProcessed", HttpMethod.Post, contract, cancellationToken);
        }

        /// <summary>
        ///     Notification that the work request has finished data generation but not processing.
        /// </summary>
        public static Task<WorkResponseContract> WorkRequestDataGenerationCompleteAsync(this ISelnoRixApiManager apiManager, WorkReportContract contract, CancellationToken cancellationToken)
        {
            // This is separate from WorkRequestCompleteAsync. It marks only the end of data
            // generation, before the data has been returned to the consumer.
            return apiManager.ExecuteApiRequestAsync<WorkResponseContract>(@"api/ImportService/WorkRequestDataGenerationComplete", HttpMethod.Post, contract, cancellationToken);
        }


        /// <summary>
        ///     Notification that the work request has been completed and the generated data successfully returned to the data consumer.
        /// </summary>
        public static Task<WorkResponseContract> WorkRequestCompleteAsync(this ISelnoRixApiManager apiManager, WorkReportContract contract, CancellationToken cancellationToken)
        {
            return apiManager.ExecuteApiRequestAsync<WorkResponseContract>(@"api/ImportService/WorkRequestComplete", HttpMethod.Post, contract, cancellationToken);
        }

        /// <summary>
        ///     Notification that the work request was successfully downloaded and the data condition requested led to no data being generated.
        /// </summary>
        public static Task<WorkResponseContract> WorkRequestHasNoDataAsync(this ISelnoRixApiManager apiManager, WorkReportContract contract, CancellationToken cancellationToken)
        {
            // This reports that the download succeeded but no data came out of it. It is not a
            // failure, so it should not be reported through WorkRequestFailedAsync.
            return apiManager.ExecuteApiRequestAsync<WorkResponseContract>(@"api/ImportService/WorkRequestHasNoData", HttpMethod.Post, contract, cancellationToken);
        }

        /// <summary>
        ///     Notification that the work request was successfully downloaded and requested to be queued for processing but a fatal error occurred.
        /// </summary>
        public static Task<WorkResponseContract> WorkRequestFailedAsync(this ISelnoRixApiManager apiManager, WorkReportContract contract, CancellationToken cancellationToken)
        {
            return apiManager.ExecuteApiRequestAsync<WorkResponseContract>(@"api/ImportService/WorkRequestFailed", HttpMethod.Post, contract, cancellationToken);
        }

        /// <summary>
        ///     Notifies the SelnoRix service side that it should retry the request again later.
        /// </summary>
        public static Task<WorkResponseContract> WorkRequestRetryLaterAsync(this ISelnoRixApiManager apiManager, WorkReportContract contract, CancellationToken cancellationToken)
        {
            // Unlike WorkRequestFailedAsync, this asks the service to offer the work again later
            // instead of treating it as a fatal error.
            return apiManager.ExecuteApiRequestAsync<WorkResponseContract>(@"api/ImportService/WorkRequestRetryLater", HttpMethod.Post, contract, cancellationToken);
        }

        /// <summary>
        ///     Performs the import worker role heartbeat.
        /// </summary>
        public static Task<WorkHeartbeatContract> ImportWorkerRoleHeartbeatAsync(this ISelnoRixApiManager apiManager, WorkHeartbeatContract heartbeat, CancellationToken cancellationToken)
        {
            // The heartbeat contract is both the body and the response type, so the service
            // answers with a heartbeat of the same shape.
            return apiManager.ExecuteApiRequestAsync<WorkHeartbeatContract>(@"api/ImportService/ImportWorkerRoleHeartbeat", HttpMethod.Post, heartbeat, cancellationToken);
        }

    }
}
