namespace BrateRel.Shared.Web
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Runtime.ExceptionServices;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using global::SelnoRix.WebPlatform.Services.Contracts;
    using global::SelnoRix.WebPlatform.Services.Contracts.Errors;
    using global::SelnoRix.WebPlatform.Services.Contracts.OpenId;
    using global::SelnoRix.WebPlatform.Services.Contracts.Security;
    using BrateRel.Shared.Core;
    using BrateRel.Shared.Core.Attributes;
    using BrateRel.Shared.Core.Threading;
    using BrateRel.Shared.Web.OAuth2;
    using log4net;
    using Newtonsoft.Json;
    using State = BrateRel.Shared.Web.BaseTokenApiManager.State;

    /// <summary>
    ///     OAuth 2 API manager.
    /// </summary>
    /// <typeparam name="TDefaultContractBase"></typeparam>
    /// <typeparam name="TOAuth2ResponseContract"></typeparam>
    /// <typeparam name="TErrorContract"></typeparam>
    public class OAuth2ApiManager<TDefaultContractBase, TOAuth2ResponseContract, TErrorContract>
        : BaseTokenApiManager<TDefaultContractBase, TErrorContract>, IOAuth2ApiManager<TOAuth2ResponseContract>
        where TDefaultContractBase : BaseContract
        where TOAuth2ResponseContract : BaseContract, IOAuth2ResponseContract, new()
        where TErrorContract : BaseContract, new()
    {
        // The ILog instance
        private static readonly ILog s_Log =
            LogManager.GetLogger(typeof(OAuth2ApiManager<TDefaultContractBase, TOAuth2ResponseContract, TErrorContract>).ToString());

        /// <summary>
        ///     Gets the logger.
        /// </summary>
        protected override ILog Log => s_Log;

        /// <summary>
        ///     Token endpoint
        /// </summary>
        private string m_TokenEndpoint;

        /// <summary>
        ///     The last authenticated consumer key
        /// </summary>
        [JsonIgnore]
        [CanBeNull]
        public ConsumerKeyData LastAuthenticatedConsumer { get; private set; }

        /// <summary>
        ///     A RefreshTokenEvent is raised when a refresh flow is executed.
        /// </summary>
        public event EventHandler RefreshTokenEvent;

        /// <summary>
        ///     An InvalidRefreshToken event is raised if the response to a refresh flow indicates
        ///     that the current refresh token is no longer valid, or the account is disabled.
        /// </summary>
        public event EventHandler InvalidRefreshToken;

        /// <summary>
        ///     The OAuth2 token response contract.
        /// </summary>
        public TOAuth2ResponseContract OAuth2ResponseContract { get; set; }

        /// <summary>
        ///     Constructor
        /// </summary>
        /// <param name="baseUrl">The base Url</param>
        /// <param name="tokenEndpoint">Optional token endpoint. If not specified then a service locator is expected to get the token endpoint.</param>
        /// <param name="connectionTimeout"></param>
        /// <param name="userAgent"></param>
        /// <param name="complexContractBinder"></param>
        public OAuth2ApiManager(
            string baseUrl,
            string tokenEndpoint,
            TimeSpan? connectionTimeout = null,
            string userAgent = null,
            IComplexContractBinder complexContractBinder = null)
            : base(baseUrl, connectionTimeout, userAgent, complexContractBinder)
        {
            s_Log.DebugFormat("OAuth2ApiManager(string baseUrl={0}, string tokenEndpoint={1}, TimeSpan? connectionTimeout={2}, string userAgent={3}) construction.", baseUrl, tokenEndpoint, connectionTimeout, userAgent);
            m_TokenEndpoint = tokenEndpoint;
            // The contract type is checked in the constructor so that a wrong generic argument
            // fails at once.
            ValidateOAuth2ResponseContractType();
        }

        /// <summary>
        ///     Constructor for Inversion of control.
        /// </summary>
        /// <param name="httpClient">Reference to the HttpClient.</param>
        /// <param name="disposeHttpClientOnDispose">If this instance should dispose the HttpClient when this instance is disposed</param>
        /// <param name="tokenEndpoint">The token endpoint.</param>
        /// <param name="complexContractBinder">The complex contract binder.</param>
        /// <returns></returns>
        public OAuth2ApiManager(
            HttpClient httpClient,
            bool disposeHttpClientOnDispose,
            string tokenEndpoint,
            IComplexContractBinder complexContractBinder = null)
            : base(httpClient, disposeHttpClientOnDispose, complexContractBinder)
        {
            s_Log.DebugFormat("OAuth2ApiManager(string tokenEndpoint={0}) construction.", tokenEndpoint);
            m_TokenEndpoint = tokenEndpoint;
            // The contract type is checked here too, so this constructor fails just as early as
            // the other one.
            ValidateOAuth2ResponseContractType();
        }

        /// <summary>
        ///     Ensure that the specified type for OAuth2ResponseContract is appropriate.
        /// </summary>
        private void ValidateOAuth2ResponseContractType()
        {
            if (ExpectingBaseStandardContracts)
            {
                var type = typeof(TOAuth2ResponseContract);

                var baseType = typeof(OAuth2ResponseContract);
                // Under standard contracts the response must be OAuth2ResponseContract or derive
                // from it. A mismatch fails at construction rather than on the first
                // authentication.
                Guard.IsTrue(type == baseType || type.IsSubclassOf(baseType),
                    "When TDefaultContractBase : BaseStandardContract, TOAuth2ResponseContract must be an OAuth2ResponseContract or subclass.");
            }
        }

        /// <summary>
        ///     Authenticate Resource Owner Password.
        /// </summary>
        /// <param name="consumerKeys">The consumer keys.</param>
        /// <param name="username">The user name.</param>
        /// <param name="password">The password.</param>
        /// <param name="scope">The optional request scope.</param>
        public Task<TOAuth2ResponseContract> AuthenticateResourceOwnerPasswordAsync(ConsumerKeyData consumerKeys, string username, string password, string scope = null)
        {
            return AuthenticateResourceOwnerPasswordAsyncHelper(consumerKeys, username, password, scope, CancellationToken.None);
        }

        /// <summary>
        ///     Authenticate Resource Owner Password.
        /// </summary>
        /// <param name="consumerKeys">The consumer keys.</param>
        /// <param name="username">The user name.</param>
        /// <param name="password">The password.</param>
        /// <param name="scope">The optional request scope.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        public Task<TOAuth2ResponseContract> AuthenticateResourceOwnerPasswordAsync(ConsumerKeyData consumerKeys, string username, string password,
                                                                                    CancellationToken cancellationToken, string scope = null)
        {
            return AuthenticateResourceOwnerPasswordAsyncHelper(consumerKeys, username, password, scope, cancellationToken);
        }

        /// <summary>
        ///     Authenticate via a refresh token.
        /// </summary>
        /// <param name="consumerKeys">The consumer keys.</param>
        /// <param name="refreshToken">The refresh token.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        public async Task AuthenticateRefreshTokenAsync(ConsumerKeyData consumerKeys, string refreshToken, CancellationToken cancellationToken = default)
        {
            // Wait on the semaphore.
            if (!await TokenSemaphore.MultiWaitAsync(SemaphoreDeadLockLimit, cancellationToken))
            {
                throw CreateDeadlockException("AuthenticateRefreshTokenAsync");
            }

            // The semaphore guards only the swap of consumer key, token and state. It is released
            // before the refresh call below, which does not take it.
            try
            {
                // Store the last auth consumer
                LastAuthenticatedConsumer = consumerKeys;

                // Store the refresh token
                BearerToken = new BearerTokenData
                {
                    RefreshToken = refreshToken,
                    BearerToken = null,
                    BearerTokenExpirationDate = DateTime.MinValue
                };
                // Set the state - this is done so that the refresh flow will work.
                CurrentState = State.Readable;
            }
            finally
            {
                // Release the semaphore
                TokenSemaphore.Release();
            }

            // This will value the refresh token.
            await PerformBearerTokenRefreshAsync(cancellationToken);

            // NOTE: To validate that a refresh token is good, the caller must explicitly test the bearer token validity via IsValidAsync.
        }

        /// <summary>
        ///     Authenticate via a pre-existing bearer token.
        /// </summary>
        /// <param name="sharedConsumerKey">The consumer key.</param>
        /// <param name="bearerToken">The bearer token.</param>
        /// <returns></returns>
        public void AuthenticatePreexistingBearerToken(ConsumerKeyData sharedConsumerKey, BearerTokenData bearerToken)
        {
            // Wait on the semaphore.
            if (!TokenSemaphore.Wait(SemaphoreDeadLockLimit))
            {
                throw CreateDeadlockException("AuthenticatePreexistingBearerToken");
            }

            try
            {
                // Store the consumer key (so that refresh flows can be executed in the future).
                LastAuthenticatedConsumer = sharedConsumerKey.ConcreteClone();

                // Store the bearer token
                BearerToken = bearerToken.ConcreteClone();

                // Set the state - this is done so that the refresh flow will work.
                CurrentState = State.Readable;
            }
            finally
            {
                // Release the semaphore
                TokenSemaphore.Release();
            }
        }

        /// <summary>
        ///     Authenticate Resource Owner Password.
        /// </summary>
        /// <param name="consumerKeys">The consumer keys.</param>
        /// <param name="username">The user name.</param>
        /// <param name="password">The password.</param>
        /// <param name="scope">The optional request scope.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        private async Task<TOAuth2ResponseContract> AuthenticateResourceOwnerPasswordAsyncHelper(ConsumerKeyData consumerKeys, string username, string password, string scope,
                                                                                                 CancellationToken cancellationToken)
        {
            s_Log.DebugFormat("AuthenticateResourceOwnerPasswordAsyncHelper(ConsumerKeyData consumerKeys={0}, string username={1}, string password, string scope={2}, CancellationToken cancellationToken) method entry.",
                consumerKeys, username, scope);

            Guard.IsNotDisposed(this);
            Guard.IsNotNull(consumerKeys, nameof(consumerKeys));
            Guard.IsNotNullOrWhiteSpace(username, nameof(username));
            // Empty or whitespace credentials are rejected before the semaphore is taken, so a bad
            // call never blocks other callers.
            Guard.IsNotNullOrWhiteSpace(password, nameof(password));

            // Validate the cancellation token.
            if (cancellationToken.IsCancellationRequested)
            {
                s_Log.Warn("AuthenticateResourceOwnerPasswordAsyncHelper:cancellationToken.IsCancellationRequested == true");
                // A request that is already cancelled returns null instead of throwing, so callers
                // must handle a null result.
                return null;
            }

            // Wait on the semaphore.
            if (!await TokenSemaphore.MultiWaitAsync(SemaphoreDeadLockLimit, cancellationToken))
            {
                throw CreateDeadlockException("AuthenticateResourceOwnerPasswordAsyncHelper");
            }

            try
            {
                // Dictionary of all of the parameters to publish to the server
                var nameValuePairs = new Dictionary<string, string>(6)
                {
                    ["grant_type"] = "password",
                    ["username"] = username,
                    ["password"] = password,
                    ["scope"] = scope
                };

                // The endpoint is resolved inside the semaphore, so concurrent first calls do not
                // each run the lookup.
                await EnsureTokenEndpointIsValidAsync();
                using (var request = GetHttpRequestMessage(m_TokenEndpoint, HttpMethod.Post, nameValuePairs))
                {
                    // Return a Token response contract that indicates business logic failures.
                    return await AuthenticateHelperAsync(consumerKeys, request, cancellationToken);
                }
            }
            finally
            {
                // Release the semaphore
                TokenSemaphore.Release();
            }
        }

        /// <summary>
        ///     Authenticate Authorization Code - exchange and authorization code for bearer token.
        /// </summary>
        /// <param name="consumerKeys">The consumer keys.</param>
        /// <param name="authorizationCode">The authorization code.</param>
        /// <param name="redirectionUri">Optional override for the redirection URI.</param>
        public Task<TOAuth2ResponseContract> AuthenticateAuthorizationCodeAsync(ConsumerKeyData consumerKeys, string authorizationCode, string redirectionUri)
        {
            return AuthenticateAuthorizationCodeAsync(consumerKeys, authorizationCode, redirectionUri, CancellationToken.None);
        }

        /// <summary>
        ///     Authenticate Authorization Code - exchange and authorization code for bearer token.
        /// </summary>
        /// <param name="consumerKeys">The consumer keys.</param>
        /// <param name="authorizationCode">The authorization code.</param>
        /// <param name="redirectionUri">Optional override for the redirection URI.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        public async Task<TOAuth2ResponseContract> AuthenticateAuthorizationCodeAsync(ConsumerKeyData consumerKeys,
                                                                                      string authorizationCode, string redirectionUri,
                                                                                      CancellationToken cancellationToken)
        {
            s_Log.DebugFormat("AuthenticateAuthorizationCodeAsync(ConsumerKeyData consumerKeys={0}, string authorizationCode, string redirectionUri={1}, CancellationToken cancellationToken) method entry.",
                consumerKeys, redirectionUri);

            Guard.IsNotDisposed(this);
            Guard.IsNotNull(consumerKeys, nameof(consumerKeys));
            Guard.IsNotNullOrWhiteSpace(authorizationCode, nameof(authorizationCode));

            // Validate the cancellation token.
            if (cancellationToken.IsCancellationRequested)
            {
                s_Log.Warn("AuthenticateAuthorizationCodeAsync:cancellationToken.IsCancellationRequested == true");
                return null;
            }

            // Wait on the semaphore.
            if (!await TokenSemaphore.MultiWaitAsync(SemaphoreDeadLockLimit, cancellationToken))
            {
                throw CreateDeadlockException("AuthenticateAuthorizationCodeAsync");
            }

            try
            {
                // Dictionary of all of the parameters to publish to the server
                var nameValuePairs = new Dictionary<string, string>(6)
                {
                    ["grant_type"] = "authorization_code",
                    ["code"] = authorizationCode
                };

                // If a overridden redirection Uri was specified, add it to the parameters.
                if (!string.IsNullOrWhiteSpace(redirectionUri))
                {
                    nameValuePairs["redirect_uri"] = redirectionUri;
                }

                await EnsureTokenEndpointIsValidAsync();
                TOAuth2ResponseContract returnValue;
                using (var request = GetHttpRequestMessage(m_TokenEndpoint, HttpMethod.Post, nameValuePairs))
                {
                    // Return a Token response contract that indicates business logic failures.
                    returnValue = await AuthenticateHelperAsync(consumerKeys, request, cancellationToken);
                }

                // This is logged after the helper has replaced BearerToken on success, so it shows
                // the new token.
                s_Log.DebugFormat("AuthenticateResourceOwnerPasswordAsync method exit. {0}", BearerToken);
                return returnValue;
            }
            finally
            {
                // Release the semaphore
                TokenSemaphore.Release();
            }
        }

        /// <summary>
        ///     Authenticate using client credentials.
        /// </summary>
        /// <param name="consumerKeys">The consumer keys.</param>
        /// <param name="supplyCredentialsInPostData">
        ///     True if the consumer credentials should be included with the request.
        ///     False to exclude consumer credentials from the request (requires caller to setup Authorization header before leaving this method).
        /// </param>
        /// <param name="cancellationToken">The optional cancellation token.</param>
        public async Task<TOAuth2ResponseContract> AuthenticateClientCredentialsAsync([NotNull]ConsumerKeyData consumerKeys,
                                                                                      bool supplyCredentialsInPostData,
                                                                                      CancellationToken cancellationToken)
        {
            s_Log.DebugFormat("AuthenticateClientCredentialsAsync(ConsumerKeyData consumerKeys={0}, bool supplyCredentialsInPostData={1}) method entry.",
                consumerKeys, supplyCredentialsInPostData);

            Guard.IsNotDisposed(this);
            Guard.IsNotNull(consumerKeys, nameof(consumerKeys));

            // Validate the cancellation token.
            if (cancellationToken.IsCancellationRequested)
            {
                s_Log.Warn("AuthenticateClientCredentialsAsync method exit - cancellationToken.IsCancellationRequested == true");
                return null;
            }

            // Wait on the semaphore.
            if (!await TokenSemaphore.MultiWaitAsync(SemaphoreDeadLockLimit, cancellationToken))
            {
                throw CreateDeadlockException("AuthenticateClientCredentialsAsync");
            }

            try
            {
                // Dictionary of all of the parameters to publish to the server
                var nameValuePairs = new Dictionary<string, string>(6)
                {
                    ["grant_type"] = "client_credentials"
                };

                // Persist the consumer credentials with the request.
                if (supplyCredentialsInPostData)
                {
                    // The public key and private key are sent as client_id and client_secret in
                    // the form body, alongside the Basic header.
                    nameValuePairs["client_id"] = consumerKeys.PublicKey;
                    nameValuePairs["client_secret"] = consumerKeys.PrivateKey;
                }

                await EnsureTokenEndpointIsValidAsync();
                TOAuth2ResponseContract returnValue;
                using (var request = GetHttpRequestMessage(m_TokenEndpoint, HttpMethod.Post, nameValuePairs))
                {
                    // Return a Token response contract that indicates business logic failures.
                    returnValue = await AuthenticateHelperAsync(consumerKeys, request, cancellationToken);
                }

                // This exit log shows the bearer token stored by the helper on success.
                s_Log.DebugFormat("AuthenticateResourceOwnerPasswordAsync method exit. {0}", BearerToken);
                return returnValue;
            }
            finally
            {
                // Release the semaphore.
                TokenSemaphore.Release();
            }
        }

        /// <summary>
        ///     Perform the actual refresh, and return a Bearer token data object.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token</param>
        protected override async Task PerformBearerTokenRefreshAsync(CancellationToken cancellationToken)
        {
            s_Log.DebugFormat("PerformBearerTokenRefreshAsync(CancellationToken? cancellationToken) method entry.");

            // If the state is already Readable and the bearer token is still valid, there is
            // nothing to refresh. This also covers several callers queued behind one refresh: the
            // first caller renews the token and the rest return here.
            if (CurrentState == State.Readable && BearerToken.IsValid)
            {
                s_Log.DebugFormat("PerformBearerTokenRefreshAsync early exit. already valid.");
                return;
            }

            // A refresh needs credentials from an earlier authentication, so while
            // NotAuthenticated this only logs and returns without throwing.
            if (CurrentState == State.NotAuthenticated)
            {
                s_Log.Error("The current state is NotAuthenticated - refresh flows are not allowed in this state.");
                return;
            }

            // Start the authentication
            CurrentState = State.UpdatingToken;

            // Is there a refresh token?
            var refreshToken = BearerToken.RefreshToken;
            var consumerKey = LastAuthenticatedConsumer;

            // Ensure that the required parameters are available.
            if (string.IsNullOrWhiteSpace(refreshToken))
            {
                // Without a refresh token no refresh flow can run, so the manager drops to
                // NotAuthenticated. After this, refreshes are refused until an Authenticate method
                // is called again.
                s_Log.ErrorFormat("There is no refresh token. {0}", BearerToken);
                CurrentState = State.NotAuthenticated;
                return;
            }

            // The refresh request is signed with the last consumer key. If no Authenticate method
            // has stored one, the flow cannot run.
            if (consumerKey == null)
            {
                s_Log.Error("There are no consumer credentials, unable to execute refresh flow.");
                CurrentState = State.NotAuthenticated;
                return;
            }

            // Validate the cancellation token.
            if (cancellationToken.IsCancellationRequested)
            {
                s_Log.WarnFormat("PerformBearerTokenRefreshAsync: cancellationToken.IsCancellationRequested == true");
                return;
            }

            // Upon return, the state must be changed back to something readable or unauthenticated.

            // Synchronize across all processesses, only one process can perform a refresh flow at a time.
            if (!await TryGetRefreshTokenLockAsync(cancellationToken))
            {
                // When another holder owns the refresh lock, this returns without refreshing and
                // without throwing. The bearer token stays as it was.
                s_Log.WarnFormat("PerformBearerTokenRefreshAsync: unable to get lock for refreshing token");
                return;
            }

            // The exception is held here rather than thrown straight from the catch, so the
            // finally block can release the lock first and then rethrow it unchanged.
            Exception unhandledExecutionException = null;
            try
            {
                // Dictionary of all of the parameters to publish to the server
                var nameValuePairs = new Dictionary<string, string>(4)
                {
                    ["grant_type"] = "refresh_token",
                    ["refresh_token"] = refreshToken
                };

                // Use a refresh token to reauthenticate the credentials.
                await EnsureTokenEndpointIsValidAsync();

                if (ExpectingBaseStandardContracts)
                {
                    // The start time is taken before the request is sent and is passed to
                    // BearerTokenData together with the response, so the stored token is tied to
                    // the moment the request began rather than when the response arrived.
                    var requestStart = DateTime.UtcNow;
                    using (var message = GetHttpRequestMessage(m_TokenEndpoint, HttpMethod.Post, nameValuePairs))
                    {
                        // Authorization header uses the consumer key 
                        var digestKey = consumerKey.GetConsumerDigestKey();
                        message.Headers.Authorization = new AuthenticationHeaderValue("Basic", digestKey);

                        var responseData = await GetApiResponseHelperAsync<TOAuth2ResponseContract>(message, cancellationToken);

                        if (responseData.IsError || responseData.ResponseContract == null)
                        {
                            // Convert to an apiResponseException
                            var apiResponseException = responseData.ToApiResponseException();
                            s_Log.Warn($"The response was not successful (3). {responseData}", apiResponseException);
                            // The state is set to NotAuthenticated before throwing, so a failed
                            // refresh never leaves the manager in UpdatingToken.
                            CurrentState = State.NotAuthenticated;

                            // Only invalid_token and invalid_grant mean the refresh token itself
                            // was rejected. InvalidRefreshToken is raised for those two codes
                            // before the exception is thrown, so subscribers learn of it even if
                            // the caller swallows the exception.
                            if (apiResponseException.ErrorCode == OAuthTwoErrorCode.InvalidToken
                                || apiResponseException.ErrorCode == OAuthTwoErrorCode.InvalidGrant)
                            {
                                // Raise the invalid refresh token event.
                                InvalidRefreshToken?.Invoke(this, EventArgs.Empty);
                            }

                            throw apiResponseException;
                        }

                        CurrentState = State.Readable;
                        // The refresh token that was sent is passed in again, so the new bearer
                        // token data still holds a refresh token for the next cycle.
                        BearerToken = new BearerTokenData(requestStart, responseData.ResponseContract, refreshToken);
                    }
                }
                else
                {
                    var requestStart = DateTime.UtcNow;
                    using (var message = GetHttpRequestMessage(m_TokenEndpoint, HttpMethod.Post, nameValuePairs))
                    {
                        // Authorization header uses the consumer key 
                        var digestKey = consumerKey.GetConsumerDigestKey();
                        message.Headers.Authorization = new AuthenticationHeaderValue("Basic", digestKey);

                        // The non-standard contract path reads the body as an OAuth2ErrorContract
                        // as well. This lets the OAuth2 "error" string be mapped to an error code.
                        var responseData = await GetApiResponseHelperAsync<TOAuth2ResponseContract, OAuth2ErrorContract>(message, cancellationToken);

                        if (responseData.ResponseContract == null)
                        {
                            ApiResponseException apiResponseException = null;

                            CurrentState = State.NotAuthenticated;
                            if (responseData.RawErrorContract != null)
                            {
                                // The raw OAuth2 error takes precedence over the generic error
                                // contract, because only it carries the "error" string that
                                // GetApiResponseException maps to an error code.
                                var oauth2ErrorContract = responseData.RawErrorContract as OAuth2ErrorContract;
                                apiResponseException = GetApiResponseException(oauth2ErrorContract, responseData.ErrorContract);

                                // The same rule as the standard path applies here: only
                                // invalid_token and invalid_grant raise InvalidRefreshToken.
                                if (apiResponseException.ErrorCode == OAuthTwoErrorCode.InvalidToken
                                    || apiResponseException.ErrorCode == OAuthTwoErrorCode.InvalidGrant)
                                {
                                    // Raise the invalid refresh token event.
                                    InvalidRefreshToken?.Invoke(this, EventArgs.Empty);
                                }
                            }
                            else if (responseData.ErrorContract != null)
                            {
                                // Convert to an apiResponseException
                                apiResponseException = responseData.ToApiResponseException();
                            }

                            if (apiResponseException != null)
                            {
                                s_Log.Warn($"The response was not successful (4). {responseData}", apiResponseException);
                                throw apiResponseException;
                            }
                        }

                        CurrentState = State.Readable;
                        BearerToken = new BearerTokenData(requestStart, responseData.ResponseContract, refreshToken);
                    }
                }

                // Handle token persistence (for example)
                await HandleBearerAndRefreshTokenAsync(cancellationToken);

                // Raise the refresh token event.
                RefreshTokenEvent?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception tokenRefreshException)
            {
                // Unhandled exception - store, will be thrown from the finally block.
                unhandledExecutionException = tokenRefreshException;
            }
            finally
            {
                try
                {
                    // Release the lock - always with no cancellation
                    await ReleaseRefreshTokenLockAsync(CancellationToken.None);
                }
                catch (Exception releaseLockException)
                {
                    // A failure to release the lock is only logged, so it never hides the refresh
                    // exception that is rethrown below.
                    s_Log.Warn("Exception releasing refresh token lock", releaseLockException);
                }

                if (unhandledExecutionException != null)
                {
                    // Rethrow the stored refresh failure only after the lock release has been
                    // attempted. ExceptionDispatchInfo keeps the original stack trace, which a
                    // plain "throw unhandledExecutionException" would reset to this line.
                    ExceptionDispatchInfo.Capture(unhandledExecutionException).Throw();
                }
            }

            s_Log.DebugFormat("PerformBearerTokenRefreshAsync method exit. {0}", BearerToken);
        }

        /// <summary>
        ///     Get a lock to refresh the refresh token. Some .NET aggregate API Managers may have a need to override
        ///     this method in order to establish a multi-process lock using Microsoft Azure Documents for example.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token</param>
        /// <returns>True if the lock is acquired, false if the lock was not acquired.</returns>
        protected virtual Task<bool> TryGetRefreshTokenLockAsync(CancellationToken cancellationToken)
        {
            // By default, all threads in a single process already have this bearer token.
            return Task.FromResult(true);
        }

        /// <summary>
        ///     Handle the Bearer and Refresh tokens. Some .NET aggregate API Managers may have need to override
        ///     this method to persist the Bearer and Refresh tokens.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token</param>
        protected virtual Task HandleBearerAndRefreshTokenAsync(CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        ///     Release ownership of the lock to refresh the refresh token. Some .NET aggregate API Managers may have a need to override
        ///     this method in order to release a multi-process lock using Microsoft Azure Documents for example.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token</param>
        protected virtual Task ReleaseRefreshTokenLockAsync(CancellationToken cancellationToken)
        {
            // By default, all threads in a single process already have this bearer token.
            return Task.CompletedTask;
        }

        /// <summary>
        ///     Ensure the token endpoint is valid.
        /// </summary>
        private async Task EnsureTokenEndpointIsValidAsync()
        {
            // An endpoint given to the constructor is used as it is. Otherwise it is looked up
            // once and cached in m_TokenEndpoint for later calls.
            if (!string.IsNullOrWhiteSpace(m_TokenEndpoint))
            {
                return;
            }

            // This calls GetTokenEndpointAsync, which throws unless a subclass overrides it. So a
            // manager built with no endpoint needs that override.
            m_TokenEndpoint = await GetTokenEndpointAsync();

            // The endpoint is guarded as non-empty so that a resolved endpoint that is empty fails
            // here, before any request is built.
            Guard.IsNotNullOrWhiteSpace(m_TokenEndpoint, nameof(m_TokenEndpoint));
        }

        /// <summary>
        ///     Get the identity token endpoint.
        /// </summary>
        /// <returns></returns>
        protected virtual Task<string> GetTokenEndpointAsync()
        {
            // The default has no way to locate the endpoint. It is reached only when the
            // constructor was given a null or whitespace endpoint.
            throw new NotImplementedException("GetTokenEndpointAsync must be implemented");
        }

        /// <summary>
        ///     Convert an OAuth2 error contract to an ApiResponseException.
        /// </summary>
        /// <param name="oauth2ErrorContract"></param>
        /// <param name="errorContract"></param>
        /// <returns></returns>
        private ApiResponseException GetApiResponseException(OAuth2ErrorContract oauth2ErrorContract, ErrorContract errorContract)
        {
            // Both contracts are required: the OAuth2 contract supplies the error code and text,
            // and the error contract supplies the HTTP status.
            Guard.IsNotNull(oauth2ErrorContract, nameof(oauth2ErrorContract));
            Guard.IsNotNull(errorContract, nameof(errorContract));

            // Convert the error (no false positives here).
            OAuthTwoErrorCode errorCode;
            // Only the exact lowercase OAuth2 error strings are mapped. Any other value, including
            // null, becomes None rather than a guessed code.
            switch (oauth2ErrorContract.Error)
            {
                case "invalid_token":
                    errorCode = OAuthTwoErrorCode.InvalidToken;
                    break;

                case "insufficient_scope":
                    errorCode = OAuthTwoErrorCode.InsufficientScope;
                    break;

                case "invalid_client":
                    errorCode = OAuthTwoErrorCode.InvalidClient;
                    break;

                case "invalid_grant":
                    errorCode = OAuthTwoErrorCode.InvalidGrant;
                    break;

                case "invalid_request":
                    errorCode = OAuthTwoErrorCode.InvalidRequest;
                    break;

                case "invalid_scope":
                    errorCode = OAuthTwoErrorCode.InvalidScope;
                    break;

                case "unauthorized_client":
                    errorCode = OAuthTwoErrorCode.UnauthorizedClient;
                    break;

                case "unsupported_grant_type":
                    errorCode = OAuthTwoErrorCode.UnsupportedGrantType;
                    break;

                default:
                    errorCode = OAuthTwoErrorCode.None;
                    break;
            }

            // The numeric status from the error contract is cast directly to HttpStatusCode, for
            // example 400 becomes BadRequest.
            return new ApiResponseException(errorCode, (HttpStatusCode)errorContract.HttpStatusCode, "OAuth2 Error", "error_description: " + oauth2ErrorContract.ErrorDescription + "; error_uri: " + oauth2ErrorContract.ErrorUri);
        }

        /// <summary>
        ///     Execute a API request and call the builder for non-standard responses.
        /// </summary>
        /// <param name="relativeUri">The relative URI.</param>
        /// <param name="httpMethod">The http method</param>
        /// <param name="requestContract">The request contract object.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        public async Task<HttpResponseMessage> ExecuteApiRequestAndGetResponseMessageAsync(string relativeUri, HttpMethod httpMethod,
                                                                                           BaseContract requestContract, CancellationToken cancellationToken)
        {
            Guard.IsNotDisposed(this);

            // Convert the request contract into a request message.
            var requestMessage = ConstructRequestMessageFromContract(relativeUri, httpMethod, requestContract);

            // Create the message.
            using (requestMessage)
            {
                // Add the authorization headers required for this API to execute.
                await AddAuthorizationHeadersAsync(requestMessage, cancellationToken);

                // Add all of the additional headers required for this request.
                AddAdditionalHeaders(requestMessage.Headers);

                // Raise the sendingMessage event so that external entities can add headers.
                SendingMessage(requestMessage);

                // Get the response message.
                var responseMessage = await HttpClient.SendAsync(requestMessage, cancellationToken);
                // The request message is disposed by the using block, but the response is returned
                // undisposed, so the caller owns it and must dispose it.
                await EnsureStatusCodeAsync(responseMessage);
                return responseMessage;
            }
        }

        /// <summary>
        ///     Authenticate helper method - send a prebuild authentication message.
        /// </summary>
        /// <param name="consumerKeys"></param>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        private async Task<TOAuth2ResponseContract> AuthenticateHelperAsync(ConsumerKeyData consumerKeys, HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // The standard and raw helpers are chosen by the same ExpectingBaseStandardContracts
            // flag that the constructor validated.
            if (ExpectingBaseStandardContracts)
            {
                return await AuthenticateStandardHelperAsync(consumerKeys, request, cancellationToken);
            }

            return await AuthenticateRawHelperAsync(consumerKeys, request, cancellationToken);
        }

        /// <summary>
        ///     Authenticate helper method - send a prebuild authentication message.
        /// </summary>
        /// <param name="consumerKeys"></param>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        private async Task<TOAuth2ResponseContract> AuthenticateStandardHelperAsync(ConsumerKeyData consumerKeys, HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // The start time is captured before sending, as in the refresh flow, and passed to
            // BearerTokenData.
            var requestStart = DateTime.UtcNow;

            // Authorization header uses the consumer key 
            var digestKey = consumerKeys.GetConsumerDigestKey();
            request.Headers.Authorization = new AuthenticationHeaderValue("Basic", digestKey);

            // Send the request
            var responseData = await GetApiResponseHelperAsync<TOAuth2ResponseContract>(request, cancellationToken);

            // HTTP Succeed but the response indicated a business logic error.
            if (responseData.IsError || responseData.ResponseContract == null)
            {
                // Convert to an apiResponseException
                var apiResponseException = responseData.ToApiResponseException();

                s_Log.Warn($"The response was not successful (5). {responseData}", apiResponseException);
                // On failure, BearerToken, the state and the consumer key are left untouched, so
                // an earlier authentication stays in effect.
                throw apiResponseException;
            }

            // Return the contract.
            OAuth2ResponseContract = responseData.ResponseContract;
            CurrentState = State.Readable;
            BearerToken = new BearerTokenData(requestStart, responseData.ResponseContract);
            // The consumer key is stored only after a successful response. The refresh flow later
            // signs with this copy.
            LastAuthenticatedConsumer = consumerKeys.ConcreteClone();
            return responseData.ResponseContract;
        }

        /// <summary>
        ///     Authenticate helper method - send a prebuild authentication message.
        /// </summary>
        /// <param name="consumerKeys"></param>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        private async Task<TOAuth2ResponseContract> AuthenticateRawHelperAsync(ConsumerKeyData consumerKeys, HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var requestStart = DateTime.UtcNow;

            // Authorization header uses the consumer key 
            var digestKey = consumerKeys.GetConsumerDigestKey();
            request.Headers.Authorization = new AuthenticationHeaderValue("Basic", digestKey);

            // Send the request
            var responseData = await GetApiResponseHelperAsync<TOAuth2ResponseContract>(request, cancellationToken);

            // HTTP Succeed but the response indicated a business logic error.
            if (responseData.IsError || responseData.ResponseContract == null)
            {
                // Convert to an apiResponseException
                var apiResponseException = responseData.ToApiResponseException();

                s_Log.Warn($"The response was not successful (6). {responseData}", apiResponseException);
                throw apiResponseException;
            }

            // Return the contract.
            OAuth2ResponseContract = responseData.ResponseContract;
            CurrentState = State.Readable;
            BearerToken = new BearerTokenData(requestStart, responseData.ResponseContract);
            LastAuthenticatedConsumer = consumerKeys.ConcreteClone();
            // The same contract instance is stored in OAuth2ResponseContract and returned, so
            // changes the caller makes through it show in the property.
            return responseData.ResponseContract;
        }

        /// <summary>
        ///     Get the microsoft identity token data from the oAuth2 response contract.
        /// </summary>
        /// <param name="responseContract"></param>
        public TIdentityToken GetIdentityTokenData<TIdentityToken>(TOAuth2ResponseContract responseContract)
            where TIdentityToken : IdentityTokenContract
        {
            if (responseContract == null)
            {
                // A null contract returns null and a blank id token returns the default, so the
                // caller cannot tell these cases from a parse failure.
                return null;
            }

            var idToken = responseContract.IdToken;
            TIdentityToken returnValue = default(TIdentityToken);
            if (!string.IsNullOrWhiteSpace(idToken))
            {
                try
                {
                    // Microsoft id tokens are simply base64 encoded json with a . symbol between the two JSON objects...
                    var claimsParts = idToken.Split('.');

                    // Restore the base64 alphabet and padding of the 2nd part of the token.
                    var claimsPayload = claimsParts[1].Replace('_', '/').Replace('-', '+');
                    // Base64 length must be a multiple of four, so pad with '=' up to the next
                    // multiple. A 10-character payload gets (4 - 10 % 4) % 4 = 2 pads and becomes
                    // 12; an 8-character payload gets (4 - 0) % 4 = 0 pads. The outer % 4 keeps an
                    // already aligned payload from gaining four useless pads.
                    claimsPayload = claimsPayload.PadRight(claimsPayload.Length + (4 - claimsPayload.Length % 4) % 4, '=');

                    // Convert the 2nd part of the token to an identity contract.
                    returnValue = JsonConvert.DeserializeObject<TIdentityToken>(Encoding.UTF8.GetString(Convert.FromBase64String(claimsPayload)));
                }
                catch (Exception claimsException)
                {
                    // Any decode or JSON failure is only logged, and the default value is returned
                    // instead of throwing.
                    s_Log.Warn("Unable to parse the identity token.", claimsException);
                    returnValue = default(TIdentityToken);
                }
            }

            return returnValue;
        }

        /// <summary>
        ///     Bearer token parameter name.
        /// </summary>
        protected override string BearerTokenHeaderParameterName => "Bearer";
    }
}
