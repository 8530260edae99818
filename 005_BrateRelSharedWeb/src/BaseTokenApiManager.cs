/*
 * Adds bearer-token authentication and resumable file downloads on top of BaseApiManager. Contract
 * requests go through ExecuteApiRequestAsyncHelper, which gets a token from GetBearerTokenAsync,
 * builds the message with ConstructRequestMessageFromContract and sends it. If the server reports
 * a bearer token error, it invalidates that token under TokenSemaphore and retries once. Token
 * reads, refreshes and invalidation share TokenSemaphore and CurrentState, so a subclass must
 * first move CurrentState off NotAuthenticated and must implement PerformBearerTokenRefreshAsync.
 * Downloads use either one GET or, for large files, a HEAD to learn size and ETag followed by
 * ranged GETs per block, each buffered in memory before it reaches the caller's stream.
 */
using SelnoRix.WebPlatform.Services.Contracts;
using SelnoRix.WebPlatform.Services.Contracts.Errors;
using BrateRel.Shared.Core;
using BrateRel.Shared.Core.Attributes;
using BrateRel.Shared.Core.Exceptions;
using BrateRel.Shared.Core.Threading;
using BrateRel.Shared.Web.SelnoRix;
using BrateRel.Shared.Web.OAuth2;
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace BrateRel.Shared.Web
{
    /// <summary>
    /// Base for API clients that authenticate each request with a bearer token. TErrorContract also
    /// serves as the response type when a caller does not want a response body.
    /// </summary>
    public abstract class BaseTokenApiManager<TDefaultContractBase, TErrorContract> : BaseApiManager<TDefaultContractBase, TErrorContract>
        where TDefaultContractBase : BaseContract
        where TErrorContract : BaseContract, new()
    {
        /// <summary>
        /// Private contract with no fields, used in place of a null request so the request-building
        /// code can always call methods on the request data.
        /// </summary>
        private class TheEmptyContract : BaseContract
        {
            #region Overrides

            public override Dictionary<string, string> ToNameValuePairs()
            {
                // Null here means there are no name-value pairs to send.
                return null;
            }

            #endregion
        }

        #region Protected Properties

        /// <summary>
        /// Initial and maximum count of one, so only one caller at a time can read, refresh or
        /// invalidate the token. SemaphoreSlim is not reentrant, so code that already holds it must
        /// not wait on it again.
        /// </summary>
        protected SemaphoreSlim TokenSemaphore { get; } = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Each wait on TokenSemaphore gives up after 90 seconds, and the caller then throws the
        /// exception built by CreateDeadlockException.
        /// </summary>
        protected TimeSpan SemaphoreDeadLockLimit { get; } = TimeSpan.FromSeconds(90d);

        /// <summary>
        /// Starts as NotAuthenticated, and every guard in this class throws until a subclass
        /// changes it. Only Readable lets GetBearerTokenAsync return a token; any other state
        /// resets this to NotAuthenticated.
        /// </summary>
        protected BaseTokenApiManager.State CurrentState { get; set; } = BaseTokenApiManager.State.NotAuthenticated;

        #endregion

        #region Public Properties

        /// <summary>
        /// One shared instance, substituted whenever a request is executed without request data.
        /// </summary>
        public BaseContract EmptyContract { get; } = new TheEmptyContract();

        #endregion

        #region Constructor

        /// <summary>
        /// Builds a manager from a base URL and optional timeout and user agent; token state starts
        /// unauthenticated.
        /// </summary>
        protected BaseTokenApiManager(string baseUrl, TimeSpan? connectionTimeout, string userAgent = null, IComplexContractBinder complexContractBinder = null)
            : base(baseUrl, connectionTimeout, userAgent, complexContractBinder)
        {
        }

        /// <summary>
        /// Uses a caller-supplied HttpClient; the flag decides whether disposing this manager also
        /// disposes that client.
        /// </summary>
        protected BaseTokenApiManager(HttpClient httpClient, bool disposeHttpClientOnDispose, IComplexContractBinder complexContractBinder = null)
            : base(httpClient, disposeHttpClientOnDispose, complexContractBinder)
        {
        }

        #endregion

        #region HttpRequestMessage Constructor Helper Methods

        /// <summary>
        /// Scheme placed before the token in every Authorization header this class writes.
        /// </summary>
        protected abstract string BearerTokenHeaderParameterName { get; }

        /// <summary>
        /// Fails on an unauthenticated state before any lock is taken. GetBearerTokenAsync may
        /// refresh the token, and it returns null when cancellation is already requested, so a
        /// cancelled call ends in the whitespace guard rather than an OperationCanceledException.
        /// </summary>
        protected override async Task AddAuthorizationHeadersAsync(HttpRequestMessage requestMessage, CancellationToken cancellationToken)
        {
            Guard.AreNotEqual(CurrentState, BaseTokenApiManager.State.NotAuthenticated, nameof(CurrentState), "An authentication method (e.g. AuthenticateResourceOwnerPasswordAsync) has not been called yet.");

            var bearerToken = await GetBearerTokenAsync(cancellationToken);
            Guard.IsNotNullOrWhiteSpace(bearerToken, nameof(BearerToken), "Expecting a valid token.");

            requestMessage.Headers.Authorization = new AuthenticationHeaderValue(BearerTokenHeaderParameterName, bearerToken);
        }

        #endregion

        #region Create Request Message Helper Methods

        /// <summary>
        /// Chooses the encoding. GET and HEAD, or a contract that reports itself valid for
        /// name-value pairs, are built by GetHttpRequestMessage from ToNameValuePairs. Any other
        /// request carries the contract serialized by Json.NET as its body. requestData must not be
        /// null, because both branches use it. If building fails, the partly built message is
        /// disposed before the exception is rethrown.
        /// </summary>
        protected HttpRequestMessage ConstructRequestMessageFromContract(string relativeUri, HttpMethod httpMethod, BaseContract requestData)
        {
            HttpRequestMessage requestMessage = null;
            try
            {
                if (httpMethod == HttpMethod.Get || httpMethod == HttpMethod.Head || requestData.IsValidForNameValuePairs())
                {
                    requestMessage = GetHttpRequestMessage(relativeUri, httpMethod, requestData.ToNameValuePairs());
                }
                else
                {
                    requestMessage = new HttpRequestMessage(httpMethod, relativeUri);
                    requestMessage.Content = new StringContent(JsonConvert.SerializeObject(requestData));
                    requestMessage.Content.Headers.ContentType = new MediaTypeHeaderValue(OverrideJsonMediaType);

                    // The Accept list is cleared first so the override JSON type is the only one
                    // accepted.
                    requestMessage.Headers.Accept.Clear();
                    requestMessage.Headers.Accept.Add(MediaTypeWithQualityHeaderValue.Parse(OverrideJsonMediaType));
                }
                return requestMessage;
            }
            catch (Exception)
            {
                Disposable.SafeDispose(Log, requestMessage, "message");
                throw;
            }
        }

        #endregion

        #region Execute REST API Methods

        /// <summary>
        /// Passes retry count 0 so one retry stays available after a bearer token error; any
        /// response body is read as TErrorContract and discarded.
        /// </summary>
        public async Task ExecuteNoResponseApiRequestAsync(string relativeUri, HttpMethod httpMethod, BaseContract requestData)
        {
            await ExecuteApiRequestAsyncHelper<TErrorContract>(0, relativeUri, httpMethod, requestData, CancellationToken.None);
        }

        public async Task ExecuteNoResponseApiRequestAsync(string relativeUri, HttpMethod httpMethod, BaseContract requestData, CancellationToken token)
        {
            await ExecuteApiRequestAsyncHelper<TErrorContract>(0, relativeUri, httpMethod, requestData, token);
        }

        /// <summary>
        /// A null requestData is replaced by EmptyContract inside the helper.
        /// </summary>
        public Task<TResponseContract> ExecuteApiRequestAsync<TResponseContract>(string relativeUri, HttpMethod httpMethod, BaseContract requestData = null)
            where TResponseContract : BaseContract, new()
        {
            return ExecuteApiRequestAsyncHelper<TResponseContract>(0, relativeUri, httpMethod, requestData, CancellationToken.None);
        }

        public Task<TResponseContract> ExecuteApiRequestAsync<TResponseContract>(string relativeUri, HttpMethod httpMethod, BaseContract requestData, CancellationToken cancellationToken)
            where TResponseContract : BaseContract, new()
        {
            return ExecuteApiRequestAsyncHelper<TResponseContract>(0, relativeUri, httpMethod, requestData, cancellationToken);
        }

        /// <summary>
        /// Sends a message the caller has already built, so no token is fetched here, no bearer
        /// token retry happens and the message is not disposed by this method. Pair it with
        /// GenerateHttpRequestAsync so the Authorization header is set.
        /// </summary>
        public async Task<TResponseContract> ExecuteApiRequestAsync<TResponseContract>(HttpRequestMessage requestMessage, CancellationToken cancellationToken)
            where TResponseContract : BaseContract, new()
        {
            Guard.IsNotNull(requestMessage, nameof(requestMessage));

            var responseData = await GetApiResponseHelperAsync<TResponseContract>(requestMessage, cancellationToken);
            if (responseData.IsError)
            {
                var exc = responseData.ToApiResponseException();
                Log.Warn($"The response was not successful (1). {responseData}", exc);
                throw exc;
            }

            var result = responseData.ResponseContract;
            Log.DebugFormat("ExecuteApiRequestAsync method exit. Result:{0}", result);
            return result;
        }


        /// <summary>
        /// Core request path; retryCount is 0 on the first call and 1 on the single retry. A token
        /// cancelled before the start returns default, which is null for a contract class, instead
        /// of throwing. Cancellation seen after the token fetch throws OperationCanceledException.
        /// </summary>
        private async Task<TResponseContract> ExecuteApiRequestAsyncHelper<TResponseContract>(int retryCount, string relativeUri, HttpMethod httpMethod, BaseContract requestData, CancellationToken cancellationToken)
            where TResponseContract : BaseContract, new()
        {
            Guard.IsNotDisposed(this);

            if (cancellationToken.IsCancellationRequested)
            {
                Log.Warn("ExecuteApiRequestAsyncHelper:cancellationToken.IsCancellationRequested == true");
                return default(TResponseContract);
            }

            Guard.AreNotEqual(CurrentState, BaseTokenApiManager.State.NotAuthenticated, nameof(CurrentState), "An authentication method (e.g. AuthenticateResourceOwnerPasswordAsync) has not been called yet.");

            Log.DebugFormat("ExecuteApiRequestAsync<TResponseContract, TRequestContract>(int retryCount={0}, string relativeUri={1}, HttpMethod httpMethod={2}, BaseContract requestData={3}, CancellationToken cancellationToken) method entry.", retryCount, relativeUri, httpMethod, requestData);
            Guard.IsNotNullOrWhiteSpace(relativeUri, nameof(relativeUri));

            // Update request data to be the 'empty' contract last.
            requestData = requestData ?? EmptyContract;

            // Get the bearer token to use.
            var token = await GetBearerTokenAsync(cancellationToken);
            // A null token without cancellation also returns default quietly, for example when a
            // refresh leaves BearerToken.BearerToken null.
            if (token == null || cancellationToken.IsCancellationRequested)
            {
                cancellationToken.ThrowIfCancellationRequested();
                return default(TResponseContract);
            }

            ApiResponseData<TResponseContract> response;
            var requestMessage = ConstructRequestMessageFromContract(relativeUri, httpMethod, requestData);
            // The message is disposed as soon as GetApiResponseHelperAsync has produced the
            // response data, before any retry builds a new message.
            using (requestMessage)
            {
                requestMessage.Headers.Authorization = new AuthenticationHeaderValue(BearerTokenHeaderParameterName, token);
                response = await GetApiResponseHelperAsync<TResponseContract>(requestMessage, cancellationToken);
            }

            // The server rejected the token that was sent. The check runs under TokenSemaphore and
            // compares that token with the current one, so if another caller has already refreshed
            // it, the new token is not invalidated.
            if (response.IsSelnoRixBearerTokenError)
            {
                if (!await TokenSemaphore.MultiWaitAsync(SemaphoreDeadLockLimit, cancellationToken))
                {
                    throw CreateDeadlockException(nameof(ExecuteApiRequestAsyncHelper));
                }

                try
                {
                    if (BearerToken.BearerToken == token)
                    {
                        // We have to invalidate the token.
                        BearerToken.InvalidateToken();
                        Log.WarnFormat("There was an error with the bearer token. {0}", response);
                    }
                }
                finally
                {
                    TokenSemaphore.Release();
                }
                // Retries once by recursion with retryCount incremented; a second rejection of a
                // fresh token ends the request with the error below.
                if (retryCount == 0)
                {
                    // The recursive call fetches the token again; GetBearerTokenAsync then finds
                    // it invalid and calls PerformBearerTokenRefreshAsync. requestData is already
                    // EmptyContract here if the caller passed null.
                    return await ExecuteApiRequestAsyncHelper<TResponseContract>(retryCount + 1, relativeUri, httpMethod, requestData, cancellationToken);
                }
            }

            // On the retry, with retryCount 1, a bearer token error skips the retry branch and is
            // handled here like any other response.
            if (response.IsError)
            {
                var exc = response.ToApiResponseException();
                Log.Warn($"The response was not successful (2). {response}", exc);
                throw exc;
            }

            {
                var result = response.ResponseContract;
                Log.DebugFormat("ExecuteApiRequestAsyncHelper method exit. Result:{0}", result);
                return result;
            }
        }

        /// <summary>
        /// Resolves relativeUri against HttpClient.BaseAddress using the normal Uri rules, so a
        /// base address without a trailing slash loses its last path segment. It then adds the
        /// Authorization header. The caller owns the returned message; it is disposed only when
        /// adding the header fails.
        /// </summary>
        public async Task<HttpRequestMessage> GenerateHttpRequestAsync([NotNull]string relativeUri, System.Net.Http.HttpMethod httpMethod, CancellationToken cancellationToken)
        {
            var uriToGet = new Uri(HttpClient.BaseAddress, relativeUri);
            var requestMessage = new HttpRequestMessage(httpMethod, uriToGet);

            try
            {
                await AddAuthorizationHeadersAsync(requestMessage, cancellationToken);
            }
            catch (Exception)
            {
                requestMessage.Dispose();
                throw;
            }

            return requestMessage;
        }

        #endregion

        #region Token Helper Methods

        /// <summary>
        /// True in any state other than NotAuthenticated, including states that GetBearerTokenAsync
        /// does not accept.
        /// </summary>
        public bool IsAuthenticated
        {
            get
            {
                return CurrentState != BaseTokenApiManager.State.NotAuthenticated;
            }
        }

        /// <summary>
        /// Set by subclasses. In the Readable state GetBearerTokenAsync reads IsValid and
        /// BearerToken from it, so it must be assigned before the state becomes Readable.
        /// </summary>
        public BearerTokenData BearerToken { get; protected set; }

        /// <summary>
        /// Called while TokenSemaphore is held, so an implementation must not call
        /// GetBearerTokenAsync or anything else that waits on the semaphore; doing so would block
        /// until the 90-second limit. On return, BearerToken must hold the new token, because the
        /// caller reads it back from there.
        /// </summary>
        protected abstract Task PerformBearerTokenRefreshAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Returns null when cancellation is already requested, throws an Unauthorized
        /// ApiResponseException when not authenticated, and otherwise returns the current token,
        /// refreshing it first if it is no longer valid. The state check and refresh run under
        /// TokenSemaphore.
        /// </summary>
        protected async Task<string> GetBearerTokenAsync(CancellationToken cancellationToken)
        {
            Log.DebugFormat($"GetBearerToken(CancellationToken cancellationToken) method entry.");
            if (cancellationToken.IsCancellationRequested)
            {
                Log.Warn("GetBearerToken:cancellationToken.IsCancellationRequested == true");
                return null;
            }

            if (CurrentState == BaseTokenApiManager.State.NotAuthenticated)
            {
                Log.Error("The current state is not authenticated.");
                throw new ApiResponseException(OAuthTwoErrorCode.InvalidClient, HttpStatusCode.Unauthorized, "1", "Unable to secure a valid bearer token.");
            }

            if (!await TokenSemaphore.MultiWaitAsync(SemaphoreDeadLockLimit, cancellationToken))
            {
                throw CreateDeadlockException("GetBearerToken");
            }
            try
            {
                // Readable is the only state that produces a token. Any other state releases the
                // lock and falls through to the reset below.
                if (CurrentState == BaseTokenApiManager.State.Readable)
                {
                    if (BearerToken.IsValid)
                    {
                        // The token is valid, we're good.
                        return BearerToken.BearerToken;
                    }

                    // The value returned after a refresh is not checked again with IsValid;
                    // callers test it for null or whitespace themselves.
                    await PerformBearerTokenRefreshAsync(cancellationToken);
                    return BearerToken.BearerToken;
                }
            }
            finally
            {
                TokenSemaphore.Release();
            }

            // Another error, this is pretty bad.
            Log.ErrorFormat("Invalid state, not able to perform refresh and no token. {0}-{1}", CurrentState, BearerToken);

            // Resetting to NotAuthenticated makes later calls fail their guards until an
            // authentication method runs again.
            CurrentState = BaseTokenApiManager.State.NotAuthenticated;
            throw new ApiResponseException(OAuthTwoErrorCode.InvalidClient, HttpStatusCode.Unauthorized, "1", "Unable to secure a valid bearer token.");
        }

        /// <summary>
        /// Only builds the exception; each caller throws it after a timed-out wait on
        /// TokenSemaphore.
        /// </summary>
        protected Exception CreateDeadlockException(string methodName)
        {
            return new Exception($"Unable to secure a lock to perform action:{methodName}. The dead-lock timeout is:{SemaphoreDeadLockLimit}. Current state: {CurrentState}");
        }

        #endregion

        #region Download Files (Chunking) Helper Methods

        /// <summary>
        /// The default block size is 512 * 1024 * 1024 = 536,870,912 bytes, which fits in an int.
        /// </summary>
        public Task<SelnoRixStreamResponse> GetStreamUsingResumableAsync(Stream writeableStream, string relativeUri, int blockSize = 512 * 1024 * 1024)
        {
            return GetStreamUsingResumableAsync(writeableStream, relativeUri, CancellationToken.None, blockSize, false);
        }
        /// <summary>
        /// Writes the resource at relativeUri into writeableStream. Block sizes below 131,072 bytes
        /// skip size discovery and use one plain GET. Otherwise a HEAD request supplies the file
        /// size and ETag, and the overload that takes a size decides between one GET and chunked
        /// downloads.
        /// </summary>
        public async Task<SelnoRixStreamResponse> GetStreamUsingResumableAsync(Stream writeableStream, string relativeUri, CancellationToken cancellationToken, int blockSize = 512 * 1024 * 1024, bool performChunkInfoLogging = false)
        {
            Log.DebugFormat("GetStreamUsingResumableAsync(Stream writeableStream, string relativeUri={0}, int blockSize={1}, bool performChunkInfoLogging={2}) method entry.", relativeUri, blockSize, performChunkInfoLogging);
            Guard.IsNotDisposed(this);

            Guard.IsNotNull(writeableStream, nameof(writeableStream));
            Guard.IsTrue(writeableStream.CanWrite, "{0}.{1}", nameof(writeableStream), nameof(writeableStream.CanWrite));

            Guard.AreNotEqual(CurrentState, BaseTokenApiManager.State.NotAuthenticated, nameof(CurrentState), "An authentication method (e.g. AuthenticateResourceOwnerPasswordAsync) has not been called yet.");
            Guard.IsNotNullOrWhiteSpace(relativeUri, nameof(relativeUri));

            if (ShouldEnsureBearerTokenBeforeDownload)
            {
                var bearerToken = await GetBearerTokenAsync(cancellationToken);
                if (bearerToken == null || cancellationToken.IsCancellationRequested)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    return null;
                }
            }

            // For example, a blockSize of 65,536 is below 131,072, so the file is fetched in one
            // GET with no HEAD request.
            if (blockSize < 128 * 1024)
            {
                return await GetStreamAsync(writeableStream, relativeUri, HttpMethod.Get, cancellationToken);
            }

            // Fetched again even if the optional check above already got one, because the HEAD
            // request needs the token string.
            var token = await GetBearerTokenAsync(cancellationToken);
            if (string.IsNullOrWhiteSpace(token) || cancellationToken.IsCancellationRequested)
            {
                cancellationToken.ThrowIfCancellationRequested();
                return null;
            }
            // Throws InvalidOperationException when the HEAD response lacks the size header, ETag
            // or byte-range support, so a chunked download never starts against such a server.
            var fileSizeData = await GetFileSizeAndEtagAsync(relativeUri, token, cancellationToken);
            var fileSize = fileSizeData.FileSize;
            var entityTag = fileSizeData.EntityTag;
            return await GetStreamUsingResumableAsync(writeableStream, relativeUri, fileSize, blockSize, cancellationToken, entityTag, performChunkInfoLogging);
        }

        /// <summary>
        /// False by default. A subclass returning true makes the download methods fetch the token
        /// first, which may refresh it, and return null when no token is obtained.
        /// </summary>
        public virtual bool ShouldEnsureBearerTokenBeforeDownload
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// When true, the single-GET path passes the known file size to GetStreamAsync; when false
        /// it calls the overload without a size.
        /// </summary>
        protected virtual bool AddRangeHeaderOnNonChunkedDownloads
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Used when the caller already knows the size and optionally the ETag. For example,
        /// fileSize 1,000 with blockSize 131,072 takes one GET, while fileSize 300,000 is
        /// downloaded in chunks.
        /// </summary>
        public async Task<SelnoRixStreamResponse> GetStreamUsingResumableAsync(Stream writeableStream, string relativeUri, long fileSize, int blockSize, CancellationToken cancellationToken, string entityTag = null, bool performChunkInfoLogging = false)
        {
            Log.DebugFormat("GetStreamUsingResumableAsync(Stream writeableStream, string relativeUri={0}, long fileSize={1}, int blockSize={2}, string entityTag={3}, bool performChunkInfoLogging={4}) method entry.", relativeUri, fileSize, blockSize, entityTag, performChunkInfoLogging);
            Guard.IsNotDisposed(this);

            Guard.IsNotNull(writeableStream, nameof(writeableStream));
            Guard.IsTrue(writeableStream.CanWrite, "{0}.{1}", nameof(writeableStream), nameof(writeableStream.CanWrite));
            Guard.AreNotEqual(CurrentState, BaseTokenApiManager.State.NotAuthenticated, nameof(CurrentState), "An authentication method (e.g. AuthenticateResourceOwnerPasswordAsync) has not been called yet.");
            Guard.IsNotNullOrWhiteSpace(relativeUri, nameof(relativeUri));

            // If the file size is smaller than the block size, we don't have to do much.
            if (ShouldEnsureBearerTokenBeforeDownload)
            {
                var bearerToken = await GetBearerTokenAsync(cancellationToken);
                if (bearerToken == null || cancellationToken.IsCancellationRequested)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    return null;
                }
            }
            if (fileSize <= blockSize)
            {
                if (AddRangeHeaderOnNonChunkedDownloads)
                {
                    return await GetStreamAsync(writeableStream, relativeUri, HttpMethod.Get, cancellationToken, fileSize);
                }
                else
                {
                    return await GetStreamAsync(writeableStream, relativeUri, HttpMethod.Get, cancellationToken);
                }
            }
            // A null or empty entityTag still works, but then the block requests carry no If-Range
            // header.
            return await GetStreamUsingChunkedDownloadsAsync(writeableStream, relativeUri, fileSize, blockSize, entityTag, performChunkInfoLogging, cancellationToken);
        }

        /// <summary>
        /// Downloads inclusive byte ranges in order, reusing one MemoryStream of blockSize
        /// capacity. writeableStream must report Length and start empty, because after each block
        /// its Length must equal the bytes received so far. For example, fileSize 300,000 with
        /// blockSize 131,072 gives ranges 0–131,071, 131,072–262,143 and 262,144–299,999.
        /// </summary>
        private async Task<SelnoRixStreamResponse> GetStreamUsingChunkedDownloadsAsync(Stream writeableStream, string relativeUri, long fileSize, int blockSize, string entityTag, bool performChunkInfoLogging, CancellationToken cancellationToken)
        {
            Log.DebugFormat("GetStreamUsingChunkedDownloadsAsync(Stream writeableStream, string relativeUri={0}, long fileSize={1}, int blockSize={2}, string entityTag={3}, bool performChunkInfoLogging={4}) method entry.", relativeUri, fileSize, blockSize, entityTag, performChunkInfoLogging);
            var offsetIndex = 0L;
            using (var buffer = new MemoryStream(blockSize))
            {
                var chunkCount = -1;
                while (offsetIndex < fileSize)
                {
                    chunkCount++;

                    // Determine the next block to retrieve.
                    var startIndex = offsetIndex;
                    // The end index is inclusive, so a full block ends blockSize − 1 past its
                    // start and the last block is clipped to fileSize − 1.
                    var endIndex = offsetIndex + blockSize - 1;
                    if (endIndex >= fileSize)
                    {
                        endIndex = fileSize - 1;
                    }

                    var isRetryRequired = true;
                    // The retry count restarts at zero for every block, so up to 100 retries are
                    // allowed per block, not per file.
                    var retryCount = 0;
                    while (isRetryRequired)
                    {
                        Exception lastArbitraryException = null;
                        try
                        {
                            if (performChunkInfoLogging)
                            {
                                Log.Info($"GetStreamUsingChunkedDownloadsAsync - Chunk:{chunkCount} StartIndex:{startIndex} EndIndex:{endIndex}, RetryCount:{retryCount}");
                            }

                            var actualBufferWriteSize = await PerformResumableDownloadBlockAsync(writeableStream, relativeUri, startIndex, endIndex, entityTag, fileSize, buffer, cancellationToken);
                            // −1 means no token was obtained. If cancellation caused it, the next
                            // line throws; otherwise the download ends with a null result.
                            if (actualBufferWriteSize == -1)
                            {
                                cancellationToken.ThrowIfCancellationRequested();
                                if (performChunkInfoLogging)
                                {
                                    Log.Info("GetStreamUsingChunkedDownloadsAsync method exit.  The operation has been canceled.");
                                }
                                else
                                {
                                    Log.Debug("GetStreamUsingChunkedDownloadsAsync method exit.  The operation has been canceled.");
                                }
                                return null;
                            }
                            // −410 is returned for HTTP 410 Gone and for a size or range change.
                            // The Gone exception thrown here is not Unauthorized, so the catch
                            // below rethrows it instead of retrying.
                            if (actualBufferWriteSize == -410)
                            {
                                Log.DebugFormat($"GetStreamUsingChunkedDownloadsAsync method exit.  The resource is gone.");
                                throw new ApiResponseException(OAuthTwoErrorCode.None, HttpStatusCode.Gone, string.Empty, "The requested resource is no longer available.");
                            }

                            // Verify the stream length matches the desired offset.
                            var expectedOffset = offsetIndex + actualBufferWriteSize;
                            // Data reaches writeableStream only after a whole block has been
                            // buffered and its length checked. A mismatch here means the stream
                            // length differs from the bytes received so far, so the download stops
                            // rather than retrying.
                            if (expectedOffset != writeableStream.Length)
                            {
                                var message = $"An unexpected size mismatch has occurred. expectedOffset:{expectedOffset} writeableStream.Length:{writeableStream.Length}";
                                Log.DebugFormat("GetStreamUsingResumableAsync method exit. {0}", message);
                                throw new ApiResponseException(OAuthTwoErrorCode.None, HttpStatusCode.Gone, string.Empty, message);
                            }

                            // Increment the offset, exit stage left!
                            offsetIndex = writeableStream.Length;
                            isRetryRequired = false;
                        }
                        catch (ApiResponseException apiRequestException)
                        {
                            Log.Warn("GetStreamUsingChunkedDownloadsAsync: Unhandled ApiResponseException.", apiRequestException);
                            // Only Unauthorized responses are retried, and each retry fetches the
                            // token again. Every other API error ends the download.
                            if (apiRequestException.HttpStatusCode != HttpStatusCode.Unauthorized)
                            {
                                throw;
                            }
                            lastArbitraryException = apiRequestException;
                        }
                        catch (InvalidOperationException invOpExc)
                        {
                            // InvalidOperationException, such as a response with neither
                            // Content-Range nor Content-Length, is not retried.
                            Log.Warn($"GetStreamUsingChunkedDownloadsAsync: Unhandled issue with server.", invOpExc);
                            throw;
                        }
                        catch (Exception exc)
                        {
                            Log.Warn("GetStreamUsingChunkedDownloadsAsync: Unhandled exception.", exc);
                            // Any other exception, for example a network failure, is kept as the
                            // inner exception and the same range is requested again.
                            lastArbitraryException = exc;
                        }

                        if (isRetryRequired)
                        {
                            retryCount++;
                            // The counter rises after each failed attempt, so a block gets at most
                            // 101 attempts before this exception is thrown.
                            if (retryCount > 100)
                            {
                                throw new InvalidOperationException("Too many retries when attempting to get a file block.", lastArbitraryException);
                            }
                            // The first retry runs at once. Later retries pass 50 × retryCount to
                            // DelayWaitAsync, capped at 5,000: retry 2 gives 100, retry 10 gives
                            // 500 and retry 100 reaches 5,000.
                            if (retryCount > 1)
                            {
                                // Delay before retry.
                                var timesMultiple = Math.Min(50 * retryCount, 5000);
                                await cancellationToken.DelayWaitAsync(timesMultiple);
                            }
                        }
                    }
                }
            }

            // ContentLength reports the expected file size, and ResponseStream is the caller's own
            // stream, not a new one.
            var result = new SelnoRixStreamResponse();
            result.ContentLength = fileSize;
            result.ResponseStream = writeableStream;
            Log.DebugFormat("GetStreamUsingChunkedDownloadsAsync method exit. Result={0}", result);
            return result;
        }

        /// <summary>
        /// Downloads one inclusive range into buffer and then appends it to writeableStream. It
        /// returns the number of bytes written, −1 when no token is obtained, or −410 when the
        /// resource is gone or no longer matches the expected size or range. A token is fetched for
        /// every block, so a refreshed token is picked up between blocks.
        /// </summary>
        private async Task<long> PerformResumableDownloadBlockAsync(Stream writeableStream, string relativeUri, long startIndex, long endIndex, string entityTag, long expectedFileSize, MemoryStream buffer, CancellationToken cancellationToken)
        {
            Log.DebugFormat("PerformResumableDownloadBlockAsync(Stream writeableStream, string relativeUri={0}, long startIndex={1}, long endIndex={2}, string entityTag={3}, long expectedFileSize={4}, MemoryStream buffer) method entry.", relativeUri, startIndex, endIndex, entityTag, expectedFileSize);

            var token = await GetBearerTokenAsync(cancellationToken);
            if (string.IsNullOrWhiteSpace(token) || cancellationToken.IsCancellationRequested)
            {
                cancellationToken.ThrowIfCancellationRequested();
                return -1;
            }

            long resultBytesWritten;
            using (var partialDownloadRequest = new HttpRequestMessage(HttpMethod.Get, relativeUri))
            {
                // This will change on each loop iteration.
                partialDownloadRequest.Headers.Authorization = new AuthenticationHeaderValue(BearerTokenHeaderParameterName, token);
                partialDownloadRequest.Headers.Range = new RangeHeaderValue(startIndex, endIndex);
                partialDownloadRequest.Headers.Range.Unit = "bytes";
                if (!string.IsNullOrEmpty(entityTag))
                {
                    // With If-Range, a server whose ETag no longer matches sends the whole entity
                    // instead of the range. The Content-Length check below then sees a size
                    // different from the requested range and returns −410.
                    partialDownloadRequest.Headers.IfRange = new RangeConditionHeaderValue(entityTag);
                }

                this.AddAdditionalHeaders(partialDownloadRequest.Headers);

                this.SendingMessage(partialDownloadRequest);

                using (var downloadResponse = await HttpClient.SendAsync(partialDownloadRequest, cancellationToken))
                {
                    // Gone is reported through the −410 sentinel instead of an exception, so the
                    // caller can raise its own Gone error.
                    if (downloadResponse.StatusCode == HttpStatusCode.Gone)
                    {
                        return -410;
                    }
                    // EnsureStatusCodeAsync may throw first. If it returns, the response body text
                    // becomes the message of an ApiResponseException carrying the status code,
                    // which the chunk loop retries only for Unauthorized.
                    if (!IsSuccessStatusCode(downloadResponse.StatusCode))
                    {
                        await EnsureStatusCodeAsync(downloadResponse);

                        var content = await downloadResponse.Content.ReadAsStringAsync();
                        throw new ApiResponseException(OAuthTwoErrorCode.None, downloadResponse.StatusCode, string.Empty, content);
                    }

                    long expectedBytes;
                    if (downloadResponse.Content.Headers.ContentRange != null)
                    {
                        var contentRange = downloadResponse.Content.Headers.ContentRange;
                        Guard.IsTrue(contentRange.HasRange, "Content Range header is missing range.");
                        Guard.IsTrue(contentRange.HasLength, "Content Range header is missing length.");

                        // A total length other than the expected file size means the file has
                        // changed since its size was read.
                        if (contentRange.Length.GetValueOrDefault() != expectedFileSize)
                        {
                            return -410;
                        }

                        var actualStartIndex = contentRange.From.GetValueOrDefault();
                        // The server must start at the requested offset; otherwise the appended
                        // bytes would land at the wrong position.
                        Guard.AreEqual(actualStartIndex, startIndex, nameof(actualStartIndex), "The server did not return a stream starting at the requested index.");
                        var actualEndIndex = contentRange.To.GetValueOrDefault();
                        // actualEndIndex must not be less than the start; a one-byte range has To
                        // equal to From.
                        Guard.IsGreaterThanOrEqualTo(actualEndIndex, actualStartIndex, nameof(actualEndIndex));

                        // Both ends are inclusive. For example, 131,072–262,143 gives 262,143 + 1
                        // − 131,072 = 131,072 bytes.
                        expectedBytes = actualEndIndex + 1 - actualStartIndex;
                    }
                    else if (downloadResponse.Content.Headers.ContentLength.HasValue)
                    {
                        // Without Content-Range, the body length must equal the requested range.
                        // For example, a request for 0–131,071 expects a Content-Length of
                        // 131,072.
                        var expectedBytesToDownloadBasedOnRequest = endIndex - startIndex + 1;
                        expectedBytes = downloadResponse.Content.Headers.ContentLength.Value;
                        if (expectedBytesToDownloadBasedOnRequest != expectedBytes)
                        {
                            // This likely means the file being downloaded has changed.
                            return -410;
                        }
                    }
                    else
                    {
                        var message = $"Download response (status code={downloadResponse.StatusCode}) has neither " +
                                            "ContentRange nor ContentLength headers set";
                        Log.Error(message);
                        throw new InvalidOperationException(message);
                    }

                    // Resetting the length clears the previous block but keeps the allocated
                    // capacity for reuse.
                    buffer.SetLength(0);
                    using (var tempStream = await downloadResponse.Content.ReadAsStreamAsync())
                    {
                        tempStream.CopyTo(buffer);
                    }

                    // The byte count read from the body must match the count derived from the
                    // headers before anything reaches writeableStream.
                    Guard.AreEqual(buffer.Length, expectedBytes, "tempStream.Length", "The number of bytes returned from the server does not match the information in the header.");
                    resultBytesWritten = buffer.Length;

                    // Copy the memory stream to the permanent write stream.
                    buffer.Seek(0, SeekOrigin.Begin);
                    buffer.CopyTo(writeableStream);
                }
            }
            return resultBytesWritten;
        }

        /// <summary>
        /// Sends an authorized HEAD request and requires three things: a parsable SelnoRixFileSize
        /// header, a non-blank ETag, and an Accept-Ranges header whose first value is "bytes",
        /// ignoring case. A missing or invalid item throws InvalidOperationException after a
        /// warning is logged.
        /// </summary>
        private async Task<(long FileSize, string EntityTag)> GetFileSizeAndEtagAsync(string relativeUri, string token, CancellationToken cancellationToken)
        {
            Log.DebugFormat("GetFileSizeAndEtagAsync(string relativeUri={0}, string token) method entry.", relativeUri);
            long fileSize;
            string entityTag;
            using (var headRequest = new HttpRequestMessage(HttpMethod.Head, relativeUri))
            {
                headRequest.Headers.Authorization = new AuthenticationHeaderValue(BearerTokenHeaderParameterName, token);
                this.AddAdditionalHeaders(headRequest.Headers);

                this.SendingMessage(headRequest);

                using (var headResponse = await HttpClient.SendAsync(headRequest, cancellationToken))
                {
                    await EnsureStatusCodeAsync(headResponse);

                    // Issue the Head
                    var errorMessage = "Performing a HEAD request on the relative path:" + relativeUri + " did not return a header 'SelnoRixFileSize'";
                    if (!headResponse.Headers.TryGetValues("SelnoRixFileSize", out var selnorixFileSizeValues) || selnorixFileSizeValues == null)
                    {
                        Log.Warn(errorMessage);
                        throw new InvalidOperationException(errorMessage);
                    }

                    // Only the first value of the header is used.
                    var selnoRixFileSize = selnorixFileSizeValues.FirstOrDefault();
                    if (string.IsNullOrWhiteSpace(selnoRixFileSize))
                    {
                        Log.Warn(errorMessage);
                        throw new InvalidOperationException(errorMessage);
                    }

                    if (!long.TryParse(selnoRixFileSize, out fileSize))
                    {
                        errorMessage = "Performing a HEAD request on the relative path:" + relativeUri + " did return a header 'SelnoRixFileSize':" + selnoRixFileSize + " but it was not able to be parsed.";
                        Log.Warn(errorMessage);
                        throw new InvalidOperationException(errorMessage);
                    }
                    entityTag = headResponse.Headers.ETag.Tag;
                    if (string.IsNullOrWhiteSpace(entityTag))
                    {
                        errorMessage = "No entity [ETag] was specified.";
                        Log.Warn(errorMessage);
                        throw new InvalidOperationException(errorMessage);
                    }

                    errorMessage = "Performing a HEAD request on the relative path:" + relativeUri + " did not return a header 'Accept-Ranges' bytes.";
                    if (!headResponse.Headers.TryGetValues("Accept-Ranges", out var acceptRangeValues) || acceptRangeValues == null)
                    {
                        Log.Warn(errorMessage);
                        throw new InvalidOperationException(errorMessage);
                    }
                    var acceptRange = acceptRangeValues.FirstOrDefault();
                    // A server that does not advertise byte ranges is rejected here, before any
                    // ranged GET is sent.
                    if (string.IsNullOrWhiteSpace(acceptRange) || !acceptRange.EqualsOrdinalIgnoreCase("bytes"))
                    {
                        Log.Warn(errorMessage);
                        throw new InvalidOperationException(errorMessage);
                    }
                }
            }
            Log.DebugFormat("GetFileSizeAndEtagAsync method exit. Result=(fileSize={0}, entityTag={1})", fileSize, entityTag);
            return (FileSize: fileSize, EntityTag: entityTag);
        }

        #endregion

        #region IDisposable Implementation

        /// <summary>
        /// A failure while disposing the semaphore is only logged, so the base class still releases
        /// its own resources.
        /// </summary>
        protected override void DisposeManagedResources()
        {
            Log.DebugFormat($"BaseTokenApiManager.DisposeManagedResources() method entry.");
            try
            {
                TokenSemaphore.Dispose();
            }
            catch (Exception exc)
            {
                Log.Warn("Error disposing the TokenSemaphore.", exc);
            }

            base.DisposeManagedResources();
        }
        #endregion
    }
}
