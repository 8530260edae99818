namespace BrateRel.Shared.Web
{
    using System.IO;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;
    using global::SelnoRix.WebPlatform.Services.Contracts;
    using global::SelnoRix.WebPlatform.Services.Contracts.FileRelay;
    using global::SelnoRix.WebPlatform.Services.Contracts.Security;
    using BrateRel.Common;
    using BrateRel.Shared.Web.SelnoRix;
    using LogNet = log4net;

    /// <summary>
    /// Public Interface IOAuth2ApiManager
    /// </summary>
    /// <typeparam name="TOAuth2ResponseContract">The type of the o authentication2 response contract.</typeparam>
    public interface IOAuth2ApiManager<TOAuth2ResponseContract>
        where TOAuth2ResponseContract : BaseContract, IOAuth2ResponseContract, new()
    {
        /// <summary>
        /// Gets a value indicating whether this instance is authenticated.
        /// </summary>
        /// <value><c>true</c> if this instance is authenticated; otherwise, <c>false</c>.</value>
        bool IsAuthenticated { get; }

        /// <summary>
        /// Gets the base url.
        /// </summary>
        /// <value>The base URL.</value>
        string BaseUrl { get; }

        /// <summary>
        /// Gets the bearer token.
        /// </summary>
        /// <value>The bearer token.</value>
        OAuth2.BearerTokenData BearerToken { get; }

        /// <summary>
        /// Gets the empty contract.
        /// </summary>
        /// <value>The empty contract.</value>
        BaseContract EmptyContract { get; }

        /// <summary>
        /// Gets the o authentication2 response contract.
        /// </summary>
        /// <value>The o authentication2 response contract.</value>
        TOAuth2ResponseContract OAuth2ResponseContract { get; }

        /// <summary>
        /// Authenticates the resource owner password asynchronous.
        /// </summary>
        /// <param name="consumerKeys">The consumer keys.</param>
        /// <param name="username">The username.</param>
        /// <param name="password">The password.</param>
        /// <param name="scope">The scope.</param>
        /// <returns>Task&lt;TOAuth2ResponseContract&gt;.</returns>
        Task<TOAuth2ResponseContract> AuthenticateResourceOwnerPasswordAsync(
            OAuth2.ConsumerKeyData consumerKeys, string username, string password, string scope = null);

        /// <summary>
        /// Authenticates the resource owner password asynchronous.
        /// </summary>
        /// <param name="consumerKeys">The consumer keys.</param>
        /// <param name="username">The username.</param>
        /// <param name="password">The password.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="scope">The scope.</param>
        /// <returns>Task&lt;TOAuth2ResponseContract&gt;.</returns>
        Task<TOAuth2ResponseContract> AuthenticateResourceOwnerPasswordAsync(
            OAuth2.ConsumerKeyData consumerKeys, string username, string password,
            CancellationToken cancellationToken, string scope = null);

        /// <summary>
        /// Authenticates the refresh token asynchronous.
        /// </summary>
        /// <param name="consumerKeys">The consumer keys.</param>
        /// <param name="refreshToken">The refresh token.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task.</returns>
        Task AuthenticateRefreshTokenAsync(
            OAuth2.ConsumerKeyData consumerKeys, string refreshToken, CancellationToken cancellationToken);

        /// <summary>
        /// Authenticates the authorization code asynchronous.
        /// </summary>
        /// <param name="consumerKeys">The consumer keys.</param>
        /// <param name="authorizationCode">The authorization code.</param>
        /// <param name="redirectionUri">The redirection URI.</param>
        /// <returns>Task&lt;TOAuth2ResponseContract&gt;.</returns>
        Task<TOAuth2ResponseContract> AuthenticateAuthorizationCodeAsync(
            OAuth2.ConsumerKeyData consumerKeys, string authorizationCode, string redirectionUri);

        /// <summary>
        /// Authenticates the authorization code asynchronous.
        /// </summary>
        /// <param name="consumerKeys">The consumer keys.</param>
        /// <param name="authorizationCode">The authorization code.</param>
        /// <param name="redirectionUri">The redirection URI.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task&lt;TOAuth2ResponseContract&gt;.</returns>
        Task<TOAuth2ResponseContract> AuthenticateAuthorizationCodeAsync(
            OAuth2.ConsumerKeyData consumerKeys, string authorizationCode, string redirectionUri,
            CancellationToken cancellationToken);

        /// <summary>
        /// Authenticates the preexisting bearer token.
        /// </summary>
        /// <param name="sharedConsumerKey">The shared consumer key.</param>
        /// <param name="bearerToken">The bearer token.</param>
        void AuthenticatePreexistingBearerToken(
            OAuth2.ConsumerKeyData sharedConsumerKey, OAuth2.BearerTokenData bearerToken);

        /// <summary>
        /// Executes the API request asynchronous.
        /// </summary>
        /// <typeparam name="TResponseContract">The type of the response contract.</typeparam>
        /// <param name="relativeUri">The relative URI.</param>
        /// <param name="httpMethod">The HTTP method.</param>
        /// <param name="requestData">The request data.</param>
        /// <returns>Task&lt;TResponseContract&gt;.</returns>
        Task<TResponseContract> ExecuteApiRequestAsync<TResponseContract>(
            string relativeUri, HttpMethod httpMethod, BaseContract requestData)
            where TResponseContract : BaseContract, new();

        /// <summary>
        /// Executes the API request asynchronous.
        /// </summary>
        /// <typeparam name="TResponseContract">The type of the response contract.</typeparam>
        /// <param name="relativeUri">The relative URI.</param>
        /// <param name="httpMethod">The HTTP method.</param>
        /// <param name="requestData">The request data.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task&lt;TResponseContract&gt;.</returns>
        Task<TResponseContract> ExecuteApiRequestAsync<TResponseContract>(
            string relativeUri, HttpMethod httpMethod, BaseContract requestData,
            CancellationToken cancellationToken)
            where TResponseContract : BaseContract, new();

        /// <summary>
        /// Gets the stream asynchronous.
        /// </summary>
        /// <param name="writeableStream">The writeable stream.</param>
        /// <param name="relativeUri">The relative URI.</param>
        /// <param name="httpMethod">The HTTP method.</param>
        /// <param name="rangeLength">Length of the range.</param>
        /// <returns>Task&lt;SelnoRixStreamResponse&gt;.</returns>
        Task<SelnoRixStreamResponse> GetStreamAsync(
            Stream writeableStream, string relativeUri, HttpMethod httpMethod, long? rangeLength = null);

        /// <summary>
        /// Gets the stream asynchronous.
        /// </summary>
        /// <param name="writeableStream">The writeable stream.</param>
        /// <param name="relativeUri">The relative URI.</param>
        /// <param name="httpMethod">The HTTP method.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="rangeLength">Length of the range.</param>
        /// <returns>Task&lt;SelnoRixStreamResponse&gt;.</returns>
        Task<SelnoRixStreamResponse> GetStreamAsync(
            Stream writeableStream, string relativeUri, HttpMethod httpMethod,
            CancellationToken cancellationToken,
            long? rangeLength = null);

        /// <summary>
        /// Gets the stream asynchronous.
        /// </summary>
        /// <param name="writeableStream">The writeable stream.</param>
        /// <param name="relativeUri">The relative URI.</param>
        /// <param name="requestData">The request data.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task&lt;SelnoRixStreamResponse&gt;.</returns>
        Task<SelnoRixStreamResponse> GetStreamUsingPostAsync(
            Stream writeableStream, string relativeUri, BaseContract requestData, CancellationToken cancellationToken);

        /// <summary>
        /// Gets the last response contract.
        /// </summary>
        /// <value>The last response contract.</value>
        IApiResponseData LastResponseContract { get; }

        /// <summary>
        /// Generates the HTTP request asynchronous.
        /// </summary>
        /// <param name="relativeUri">The relative URI.</param>
        /// <param name="httpMethod">The HTTP method.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task&lt;HttpRequestMessage&gt;.</returns>
        Task<HttpRequestMessage> GenerateHttpRequestAsync(
            string relativeUri, HttpMethod httpMethod, CancellationToken cancellationToken);

        /// <summary>
        /// Executes the API request asynchronous.
        /// </summary>
        /// <typeparam name="TResponseContract">The type of the response contract.</typeparam>
        /// <param name="requestMessage">The request message.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task&lt;TResponseContract&gt;.</returns>
        Task<TResponseContract> ExecuteApiRequestAsync<TResponseContract>(
            HttpRequestMessage requestMessage, CancellationToken cancellationToken)
            where TResponseContract : BaseContract, new();

        /// <summary>
        /// Executes the API request and get response message asynchronous.
        /// </summary>
        /// <param name="relativeUri">The relative URI.</param>
        /// <param name="httpMethod">The HTTP method.</param>
        /// <param name="requestContract">The request contract.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task&lt;HttpResponseMessage&gt;.</returns>
        Task<HttpResponseMessage> ExecuteApiRequestAndGetResponseMessageAsync(
            string relativeUri, HttpMethod httpMethod, BaseContract requestContract,
            CancellationToken cancellationToken);
    }
}
