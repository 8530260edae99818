namespace BrateRel.Shared.Web.SelnoRix
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;
    using global::SelnoRix.WebPlatform.Services.Contracts.FileRelay;
    using global::SelnoRix.WebPlatform.Services.Contracts.OpenId;
    using global::SelnoRix.WebPlatform.Services.Contracts.Security;
    using BrateRel.Shared.Core;

    /// <summary>
    /// Public Interface ISelnoRixApiManager
    /// </summary>
    public interface ISelnoRixApiManager : IOAuth2ApiManager<OAuth2ResponseContract>, IBrateRelDisposable, IDisposable
    {
        /// <summary>
        /// Authenticates the authorization code asynchronous.
        /// </summary>
        /// <typeparam name="TIdentityToken">The type of the identity token.</typeparam>
        /// <param name="consumerKeys">The consumer keys.</param>
        /// <param name="authorizationCode">The authorization code.</param>
        /// <param name="redirectionUri">The redirection URI.</param>
        /// <returns>Task.</returns>
        Task<TIdentityToken> AuthenticateAuthorizationCodeAsync<TIdentityToken>(
            OAuth2.ConsumerKeyData consumerKeys, string authorizationCode, string redirectionUri)
            where TIdentityToken : IdentityTokenContract;

        /// <summary>
        /// Authenticates the authorization code asynchronous.
        /// </summary>
        /// <typeparam name="TIdentityToken">The type of the identity token.</typeparam>
        /// <param name="consumerKeys">The consumer keys.</param>
        /// <param name="authorizationCode">The authorization code.</param>
        /// <param name="redirectionUri">The redirection URI.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task.</returns>
        Task<TIdentityToken> AuthenticateAuthorizationCodeAsync<TIdentityToken>(
            OAuth2.ConsumerKeyData consumerKeys, string authorizationCode, string redirectionUri,
            CancellationToken cancellationToken)
            where TIdentityToken : IdentityTokenContract;

        /// <summary>
        /// Performs the direct single file upload asynchronous.
        /// </summary>
        /// <param name="fileToUpload">The file to upload.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="fileContentType">Type of the file content.</param>
        /// <param name="fileUploadContract">The file upload contract.</param>
        /// <param name="enableOverwrite">if set to <c>true</c> [enable overwrite].</param>
        /// <returns>Task&lt;FileInformationContract&gt;.</returns>
        Task<FileInformationContract> PerformDirectSingleFileUploadAsync(
            FileInfo fileToUpload, string fileName, string fileContentType,
            DirectFileUploadContract fileUploadContract, bool enableOverwrite);

        /// <summary>
        /// Performs the direct single file upload asynchronous.
        /// </summary>
        /// <param name="fileToUpload">The file to upload.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="fileContentType">Type of the file content.</param>
        /// <param name="fileUploadContract">The file upload contract.</param>
        /// <param name="enableOverwrite">if set to <c>true</c> [enable overwrite].</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task&lt;FileInformationContract&gt;.</returns>
        Task<FileInformationContract> PerformDirectSingleFileUploadAsync(
            FileInfo fileToUpload, string fileName, string fileContentType,
            DirectFileUploadContract fileUploadContract, bool enableOverwrite, CancellationToken cancellationToken);

        /// <summary>
        /// Performs the direct single file upload asynchronous.
        /// </summary>
        /// <param name="relativeUploadEndPoint">The relative upload end point.</param>
        /// <param name="fileToUpload">The file to upload.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="fileContentType">Type of the file content.</param>
        /// <param name="fileUploadContract">The file upload contract.</param>
        /// <param name="enableOverwrite">if set to <c>true</c> [enable overwrite].</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task&lt;FileInformationContract&gt;.</returns>
        Task<FileInformationContract> PerformDirectSingleFileUploadAsync(
            string relativeUploadEndPoint,
            FileInfo fileToUpload, string fileName, string fileContentType,
            DirectFileUploadContract fileUploadContract, bool enableOverwrite, CancellationToken cancellationToken);

        /// <summary>
        /// Performs the direct single file collection upload asynchronous.
        /// </summary>
        /// <param name="relativeUploadEndPoint">The relative upload end point.</param>
        /// <param name="fileUploadContract">The file upload contract.</param>
        /// <param name="enableOverwrite">if set to <c>true</c> [enable overwrite].</param>
        /// <param name="filesToUpload">The files to upload.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task&lt;FileInformationContract&gt;.</returns>
        Task<FileInformationContract> PerformDirectSingleFileCollectionUploadAsync(
            string relativeUploadEndPoint, DirectFileUploadContract fileUploadContract, bool enableOverwrite,
            ICollection<FileInfo> filesToUpload, CancellationToken cancellationToken);

        /// <summary>
        /// Performs the resume file upload finalize asynchronous.
        /// </summary>
        /// <param name="finalizeContract">The finalize contract.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task&lt;Tuple&lt;HttpStatusCode, ResumeFileUploadResponseContract&gt;&gt;.</returns>
        Task<Tuple<HttpStatusCode, ResumeFileUploadResponseContract>> PerformResumeFileUploadFinalizeAsync(
            ResumeFileUploadFinalizeContract finalizeContract,
            CancellationToken cancellationToken);

        /// <summary>
        /// Performs the resume file upload finalize asynchronous.
        /// </summary>
        /// <param name="relativeFinalizeEndPoint">The relative finalize end point.</param>
        /// <param name="finalizeContract">The finalize contract.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task&lt;Tuple&lt;HttpStatusCode, ResumeFileUploadResponseContract&gt;&gt;.</returns>
        Task<Tuple<HttpStatusCode, ResumeFileUploadResponseContract>> PerformResumeFileUploadFinalizeAsync(
            string relativeFinalizeEndPoint,
            ResumeFileUploadFinalizeContract finalizeContract,
            CancellationToken cancellationToken);

        /// <summary>
        /// Get the resumeable stream.
        /// </summary>
        /// <param name="writeableStream">The destination stream.</param>
        /// <param name="relativeUri">URI to read from.</param>
        /// <param name="blockSize">Block size for reading from server.</param>
        /// <returns>Task&lt;SelnoRixStreamResponse&gt;.</returns>
        Task<SelnoRixStreamResponse> GetStreamUsingResumableAsync(
            Stream writeableStream, string relativeUri, int blockSize = 1024 * 512);

        /// <summary>
        /// Gets the stream using resumable asynchronous.
        /// </summary>
        /// <param name="writeableStream">The writeable stream.</param>
        /// <param name="relativeUri">The relative URI.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="blockSize">Size of the block.</param>
        /// <param name="performChunkInfoLogging">if set to <c>true</c> [perform chunk information logging].</param>
        /// <returns>Task&lt;SelnoRixStreamResponse&gt;.</returns>
        Task<SelnoRixStreamResponse> GetStreamUsingResumableAsync(
            Stream writeableStream, string relativeUri, CancellationToken cancellationToken,
            int blockSize = 1024 * 512, bool performChunkInfoLogging = false);

        /// <summary>
        /// Performs the partial upload asynchronous.
        /// </summary>
        /// <param name="endPoint">The end point.</param>
        /// <param name="exchangeToken">The exchange token.</param>
        /// <param name="contract">The contract.</param>
        /// <param name="buffer">The buffer.</param>
        /// <returns>Task.</returns>
        Task PerformPartialUploadAsync(
            string endPoint, string exchangeToken, FileUploadBlockContract contract, byte[] buffer);

        /// <summary>
        /// Performs the partial upload asynchronous.
        /// </summary>
        /// <param name="endPoint">The end point.</param>
        /// <param name="exchangeToken">The exchange token.</param>
        /// <param name="contract">The contract.</param>
        /// <param name="buffer">The buffer.</param>
        /// <param name="token">The token.</param>
        /// <returns>Task.</returns>
        Task PerformPartialUploadAsync(
            string endPoint, string exchangeToken, FileUploadBlockContract contract, byte[] buffer,
            CancellationToken token);
    }
}
