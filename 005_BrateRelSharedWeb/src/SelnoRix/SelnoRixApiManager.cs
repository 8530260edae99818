using SelnoRix.WebPlatform.Services.Contracts;
using SelnoRix.WebPlatform.Services.Contracts.Errors;
using SelnoRix.WebPlatform.Services.Contracts.FileRelay;
using SelnoRix.WebPlatform.Services.Contracts.OpenId;
using SelnoRix.WebPlatform.Services.Contracts.Registration;
using SelnoRix.WebPlatform.Services.Contracts.Security;
using BrateRel.Shared.Core;
using BrateRel.Shared.Core.Threading;
using BrateRel.Shared.Web.OAuth2;
using State = BrateRel.Shared.Web.BaseTokenApiManager.State;
using log4net;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace BrateRel.Shared.Web.SelnoRix
{
    /// <summary>
    /// Provides a high level API interface for communicating with the SelnoRix web API.
    /// </summary>
    public class SelnoRixApiManager : OAuth2ApiManager<BaseStandardContract, OAuth2ResponseContract, ErrorContract>, ISelnoRixApiManager
    {
        #region Constants and Fields

        /// <summary>
        /// The relative file relay upload endpoint
        /// </summary>
        public const string FILE_RELAY_UPLOAD_END_POINT = "api/FileRelay/Upload";

        /// <summary>
        /// The relative file relay finalize endpoint
        /// </summary>
        private const string FILE_RELAY_FINALIZE_UPLOAD_END_POINT = "api/FileRelay/FinalizeUpload";

        /// <summary>
        /// The logger
        /// </summary>
        private static readonly ILog s_Log = LogManager.GetLogger(typeof(SelnoRixApiManager));

        #endregion Constants and Fields

        #region Properties

        /// <summary>
        /// Provides access to an ILog object for logging purposes
        /// </summary>
        protected override ILog Log
        {
            get
            {
                return s_Log;
            }
        }

        #endregion Properties

        #region Construction and Destruction

        /// <summary>
        /// Constructs an instance of an SelnoRixApiManager class.
        /// </summary>
        /// <param name="baseUrl">The base url of the API.</param>
        /// <param name="connectionTimeout">The timeout for the connection.</param>
        /// <param name="userAgent">The user agent for the communications.</param>
        public SelnoRixApiManager(
            string baseUrl,
            TimeSpan? connectionTimeout = null,
            string userAgent = null)
            : base(baseUrl, "api/oauth2/token", connectionTimeout, userAgent)
        {
            s_Log.DebugFormat("SelnoRixApiManager(string baseUrl={0}, TimeSpan? connectionTimeout={1}, string userAgent={2}) construction.", baseUrl, connectionTimeout, userAgent);
        }

        #endregion Construction and Destruction

        #region Public Methods and Operators

        /// <summary>
        /// Asynchronously performs an OAuth2 authentication with an authorization code for a given client.
        /// </summary>
        /// <param name="consumerKeys">The client consumer key data.</param>
        /// <param name="authorizationCode">The authorization code.</param>
        /// <param name="redirectionUri">The redirection URI.</param>
        /// <returns>A task that yields an OAuth2 response.</returns>
        public async Task<TIdentityToken> AuthenticateAuthorizationCodeAsync<TIdentityToken>(ConsumerKeyData consumerKeys, string authorizationCode, string redirectionUri) where TIdentityToken : IdentityTokenContract
        {
            return await AuthenticateAuthorizationCodeAsync<TIdentityToken>(consumerKeys, authorizationCode, redirectionUri, CancellationToken.None);
        }

        /// <summary>
        /// Asynchronously performs an OAuth2 authentication with an authorization code for a given client.
        /// </summary>
        /// <param name="consumerKeys">The client consumer key data.</param>
        /// <param name="authorizationCode">The authorization code.</param>
        /// <param name="redirectionUri">The redirection URI.</param>
        /// <param name="cancellationToken">The token to use to cancel the operation.</param>
        /// <returns>A task that yields an OAuth2 response.</returns>
        public async Task<TIdentityToken> AuthenticateAuthorizationCodeAsync<TIdentityToken>(ConsumerKeyData consumerKeys, string authorizationCode, string redirectionUri, CancellationToken cancellationToken) where TIdentityToken : IdentityTokenContract
        {
            var authResult = await AuthenticateAuthorizationCodeAsync(consumerKeys, authorizationCode, redirectionUri, cancellationToken);
            return GetIdentityTokenData<TIdentityToken>(authResult);
        }

        /// <summary>
        /// Asynchronously performs a direct single file upload to the file relay service. This call can be used
        /// to post a file of up to 250 MB in size.
        /// </summary>
        /// <param name="fileToUpload">The file to upload.</param>
        /// <param name="fileName">The name of the file to save it as.</param>
        /// <param name="fileContentType">The content type of the file (e.g. text/plain).</param>
        /// <param name="fileUploadContract">The metadata that goes along with the file.</param>
        /// <param name="enableOverwrite">A flag indicating whether or not to enable file overwrite on the server.</param>
        /// <returns>A task that yields the file information that the API posted back.</returns>
        public Task<FileInformationContract> PerformDirectSingleFileUploadAsync(
            FileInfo fileToUpload,
            string fileName,
            string fileContentType,
            DirectFileUploadContract fileUploadContract,
            bool enableOverwrite)
        {
            return PerformDirectSingleFileUploadAsync(fileToUpload, fileName, fileContentType, fileUploadContract, enableOverwrite, CancellationToken.None);
        }

        /// <summary>
        /// Asynchronously performs a direct single file upload to the file relay service. This call can be used
        /// to post a file of up to 250 MB in size.
        /// </summary>
        /// <param name="fileToUpload">The file to upload.</param>
        /// <param name="fileName">The name of the file to save it as.</param>
        /// <param name="fileContentType">The content type of the file (e.g. text/plain).</param>
        /// <param name="fileUploadContract">The metadata that goes along with the file.</param>
        /// <param name="enableOverwrite">A flag indicating whether or not to enable file overwrite on the server.</param>
        /// <param name="cancellationToken">The token to use to cancel the operation.</param>
        /// <returns>A task that yields the file information that the API posted back.</returns>
        public Task<FileInformationContract> PerformDirectSingleFileUploadAsync(
            FileInfo fileToUpload,
            string fileName,
            string fileContentType,
            DirectFileUploadContract fileUploadContract,
            bool enableOverwrite,
            CancellationToken cancellationToken)
        {
            return PerformDirectSingleFileUploadAsync(FILE_RELAY_UPLOAD_END_POINT, fileToUpload, fileName, fileContentType, fileUploadContract, enableOverwrite, cancellationToken);
        }

        /// <summary>
        /// Asynchronously performs a direct single file upload to the file relay service. This call can be used
        /// to post a file of up to 250 MB in size.
        /// </summary>
        /// <param name="relativeUploadEndPoint">The relative upload endpoint</param>
        /// <param name="fileToUpload">The file to upload.</param>
        /// <param name="fileName">The name of the file to save it as.</param>
        /// <param name="fileContentType">The content type of the file (e.g. text/plain).</param>
        /// <param name="fileUploadContract">The metadata that goes along with the file.</param>
        /// <param name="enableOverwrite">A flag indicating whether or not to enable file overwrite on the server.</param>
        /// <param name="cancellationToken">The token to use to cancel the operation.</param>
        /// <returns>A task that yields the file information that the API posted back.</returns>
        public async Task<FileInformationContract> PerformDirectSingleFileUploadAsync(
            string relativeUploadEndPoint,
            FileInfo fileToUpload,
            string fileName,
            string fileContentType,
            DirectFileUploadContract fileUploadContract,
            bool enableOverwrite,
            CancellationToken cancellationToken)
        {
            // Direct single-file upload as multipart form data. The contract is changed in place:
            // FileCollectionName and MetadataContract are both left null after the call, so a
            // caller that reuses the contract must set them again.
            s_Log.DebugFormat("PerformDirectSingleFileUploadAsync(string relativeUploadEndPoint={0}, FileInfo fileToUpload={1}, string fileName={2}, string fileContentType={3} DirectFileUploadContract fileUploadContract={4}, bool enableOverwrite={5}, CancellationToken cancellationToken) method entry.",
                relativeUploadEndPoint,
                fileToUpload != null ? fileToUpload.FullName : "NULL",
                fileName,
                fileContentType,
                fileUploadContract,
                enableOverwrite);


            Guard.IsNotNullOrWhiteSpace(relativeUploadEndPoint, "relativeUploadEndPoint");
            Guard.IsNotNull(fileToUpload, "fileToUpload");
            Guard.IsNotNullOrWhiteSpace(fileName, "fileName");
            Guard.IsNotNullOrWhiteSpace(fileContentType, "fileContentType");
            Guard.IsNotNull(fileUploadContract, "fileUploadContract");
            Guard.IsNotNullOrWhiteSpace(fileUploadContract.FileType, "fileUploadContract.FileType");
            Guard.IsNotNullOrWhiteSpace(fileUploadContract.FileSource, "fileUploadContract.FileSource");
            Guard.IsTrue(fileToUpload.Exists, "fileToUpload.Exists:{0}", fileToUpload.FullName);
            Guard.IsNotDisposed<SelnoRixApiManager>(this);

            // A cancellation that is already requested at this point returns null quietly rather
            // than throwing. Only a cancellation seen after the token fetch throws.
            if (cancellationToken.IsCancellationRequested)
            {
                s_Log.Warn("PerformDirectSingleFileUploadAsync:cancellationToken.IsCancellationRequested == true");
                return null;
            }


            // The bearer token is cleared only after an authentication call has set a state other
            // than NotAuthenticated. Without this check the upload would fail later with a less
            // clear error.
            Guard.AreNotEqual(CurrentState, State.NotAuthenticated, "CurrentState", "An authentication method (e.g. AuthenticateResourceOwnerPasswordAsync) has not been called yet.");


            // A null bearer token returns null rather than throwing. Callers must treat a null
            // result as "not uploaded", whether the cause is a missing token or a cancellation.
            var bearerToken = await GetBearerTokenAsync(cancellationToken);
            if (bearerToken == null || cancellationToken.IsCancellationRequested)
            {
                // This throws only if cancellation caused the early exit. A null token alone falls
                // through to the null return.
                cancellationToken.ThrowIfCancellationRequested();
                return null;
            }

            // The collection name is cleared so this request is sent as a single file, not a
            // collection member.
            fileUploadContract.FileCollectionName = null;
            // The metadata is taken out before ToNameValuePairs so it is not flattened into plain
            // form fields. It is sent below as one JSON part named "fileMetadata".
            var fileMetadata = fileUploadContract.MetadataContract;
            fileUploadContract.MetadataContract = null;
            var nvpData = fileUploadContract.ToNameValuePairs();

            // PUT asks the server to overwrite an existing file, and POST creates a new one. The
            // server chooses its behaviour by the verb.
            var method = enableOverwrite ? HttpMethod.Put : HttpMethod.Post;

            using (var requestMessage = GetHttpRequestMessage(relativeUploadEndPoint, method))
            {
                // The file stream stays open until the response is read, because StreamContent
                // reads it lazily while sending.
                using (var stream = fileToUpload.OpenRead())
                {
                    var content = new StreamContent(stream);
                    var disposition = new System.Net.Http.Headers.ContentDispositionHeaderValue("form-data");
                    content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(fileContentType);
                    // The name is URL encoded so non-ASCII or reserved characters survive the
                    // Content-Disposition header. The server has to decode it.
                    disposition.FileName = System.Web.HttpUtility.UrlEncode(fileName);
                    disposition.Name = "fileName";
                    content.Headers.ContentDisposition = disposition;

                    var formContent = new MultipartFormDataContent();
                    foreach (var nvp in nvpData)
                    {
                        // Empty values are left out so the server sees an absent field rather than
                        // an empty one. The collection upload below also skips whitespace-only
                        // values.
                        if (!string.IsNullOrEmpty(nvp.Value))
                        {
                            var dataContent = new StringContent(nvp.Value);
                            dataContent.Headers.ContentDisposition = new System.Net.Http.Headers.ContentDispositionHeaderValue("form-data");
                            dataContent.Headers.ContentDisposition.Name = nvp.Key;
                            formContent.Add(dataContent);
                        }
                    }

                    if (fileMetadata != null)
                    {
                        var metadataJson = Newtonsoft.Json.JsonConvert.SerializeObject(fileMetadata);
                        var dataContent = new StringContent(metadataJson, System.Text.Encoding.UTF8, JSON_MEDIA_TYPE);
                        dataContent.Headers.ContentDisposition = new System.Net.Http.Headers.ContentDispositionHeaderValue("form-data");
                        dataContent.Headers.ContentDisposition.Name = "fileMetadata";
                        formContent.Add(dataContent);
                    }

                    // The file part is added last, after all the metadata fields.
                    formContent.Add(content);

                    requestMessage.Content = formContent;
                    requestMessage.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue(BearerTokenHeaderParameterName, bearerToken);

                    var response = await GetApiResponseHelperAsync<FileInformationContract>(requestMessage, cancellationToken);
                    // This runs before the error check, so a rejected token is invalidated even
                    // though an exception follows. The next call then fetches a fresh token.
                    await HandleApiResponseBearerTokenErrorAsync(bearerToken, response, cancellationToken);

                    if (response.IsError)
                    {
                        var exception = response.ToApiResponseException();
                        s_Log.Warn(string.Format("There was a problem with the file upload:{0}-{1}", fileToUpload.FullName, fileUploadContract), exception);
                        throw exception;
                    }

                    var result = response.ResponseContract;
                    s_Log.DebugFormat("PerformDirectSingleFileUploadAsync method exit. Result:{0}", result);
                    return result;
                }
            }
        }

        /// <summary>
        /// Performs a request to upload a file
        /// </summary>
        /// <param name="relativeUploadEndPoint">The relative upload endpoint</param>
        /// <param name="fileUploadContract">The upload contract.</param>
        /// <param name="enableOverwrite">A flag indicating whether or not to enable file overwrite on the server.</param>
        /// <param name="filesToUpload">The collection of files to upload in the collection.</param>
        /// <param name="cancellationToken">The token to cancel the operation.</param>
        /// <returns>A task that yields the file information provided by the server.</returns>
        public async Task<FileInformationContract> PerformDirectSingleFileCollectionUploadAsync(
            string relativeUploadEndPoint,
            DirectFileUploadContract fileUploadContract,
            bool enableOverwrite,
            ICollection<FileInfo> filesToUpload,
            CancellationToken cancellationToken)
        {
            // Uploads several files as one named collection in a single multipart request. Null
            // entries in filesToUpload are skipped, but the collection itself must hold at least
            // one item.
            s_Log.DebugFormat("PerformDirectSingleFileCollectionUploadAsync(string relativeUploadEndPoint={0}, DirectFileUploadContract fileUploadContract={1}, bool enableOverwrite={2}, ICollection<FileInfo> filesToUpload.Count={3}) method entry.",
                relativeUploadEndPoint,
                fileUploadContract,
                enableOverwrite,
                filesToUpload?.Count);

            Guard.IsNotNullOrWhiteSpace(relativeUploadEndPoint, "relativeUploadEndPoint");
            Guard.IsNotNull(fileUploadContract, "fileUploadContract");
            Guard.IsNotNullOrWhiteSpace(fileUploadContract.FileCollectionName, "fileUploadContract.FileCollectionName");
            Guard.IsNotNullOrWhiteSpace(fileUploadContract.FileType, "fileUploadContract.FileType");
            Guard.IsNotNullOrWhiteSpace(fileUploadContract.FileSource, "fileUploadContract.FileSource");
            Guard.IsNotNullOrEmpty(filesToUpload, "filesToUpload");

            if (cancellationToken.IsCancellationRequested)
            {
                s_Log.Warn("PerformDirectSingleFileCollectionUploadAsync:cancellationToken.IsCancellationRequested == true");
                return null;
            }

            // The same authentication precondition as the single-file upload.
            Guard.AreNotEqual(CurrentState, State.NotAuthenticated, "CurrentState", "An authentication method (e.g. AuthenticateResourceOwnerPasswordAsync) has not been called yet.");

            var bearerToken = await GetBearerTokenAsync(cancellationToken);
            if (bearerToken == null || cancellationToken.IsCancellationRequested)
            {
                cancellationToken.ThrowIfCancellationRequested();
                return null;
            }

            // The metadata is detached from the contract for the same reason as in the single-file
            // upload, and the contract is mutated the same way. FileCollectionName is kept here
            // because the collection needs it.
            var fileMetadata = fileUploadContract.MetadataContract;
            fileUploadContract.MetadataContract = null;
            var nvpData = fileUploadContract.ToNameValuePairs();

            var method = enableOverwrite ? HttpMethod.Put : HttpMethod.Post;

            // The wrapper owns the request and every opened file stream and content. Everything it
            // holds is released together when the using block ends, including on an exception part
            // way through the loop.
            using (var dWrapper = new DisposableWrapper(true))
            {
                var requestMessage = GetHttpRequestMessage(relativeUploadEndPoint, method);
                dWrapper.RegisterDisposable(requestMessage);

                var formContent = new MultipartFormDataContent();
                requestMessage.Content = formContent;

                // Add the normal values.

                foreach (var nvp in nvpData)
                {
                    if (!string.IsNullOrWhiteSpace(nvp.Value))
                    {
                        var dataContent = new StringContent(nvp.Value);
                        dataContent.Headers.ContentDisposition = new System.Net.Http.Headers.ContentDispositionHeaderValue("form-data");
                        dataContent.Headers.ContentDisposition.Name = nvp.Key;
                        formContent.Add(dataContent);
                    }
                }

                if (fileMetadata != null)
                {
                    var metadataJson = Newtonsoft.Json.JsonConvert.SerializeObject(fileMetadata);
                    var dataContent = new StringContent(metadataJson, System.Text.Encoding.UTF8, JSON_MEDIA_TYPE);
                    dataContent.Headers.ContentDisposition = new System.Net.Http.Headers.ContentDispositionHeaderValue("form-data");
                    dataContent.Headers.ContentDisposition.Name = "fileMetadata";
                    formContent.Add(dataContent);
                }

                // Add the files.

                foreach (var file in filesToUpload)
                {
                    if(file != null)
                    {
                        // Any file that does not exist fails the whole call before anything is
                        // sent. Streams opened for earlier files are still released by the
                        // wrapper.
                        Guard.IsTrue(file.Exists, "file.Exists: {0}", file.FullName);

                        var stream = file.OpenRead();
                        dWrapper.RegisterDisposable(stream);
                        var content = new StreamContent(stream);
                        dWrapper.RegisterDisposable(content);

                        var disposition = new System.Net.Http.Headers.ContentDispositionHeaderValue("form-data");
                        // Every file in the collection is sent as application/octet-stream. No
                        // per-file content type is available here.
                        content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
                        disposition.FileName = System.Web.HttpUtility.UrlEncode(file.Name);
                        // All file parts share the form name "fileName". Each file is identified
                        // only by the filename in its Content-Disposition header.
                        disposition.Name = "fileName";
                        content.Headers.ContentDisposition = disposition;

                        formContent.Add(content);
                    }   // fi ( file != null )
                }   // for ( each file to be uploaded in the collection )

                requestMessage.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue(BearerTokenHeaderParameterName, bearerToken);

                var response = await GetApiResponseHelperAsync<FileInformationContract>(requestMessage, cancellationToken);
                // As with the single upload, a token rejection is handled before the error is
                // thrown.
                await HandleApiResponseBearerTokenErrorAsync(bearerToken, response, cancellationToken);
                if (response.IsError)
                {
                    var exception = response.ToApiResponseException();
                    s_Log.Warn(string.Format("There was a problem with the file upload:{0}\r\n", fileUploadContract), exception);
                    throw exception;
                }

                var result = response.ResponseContract;
                s_Log.DebugFormat("PerformDirectSingleFileCollectionUploadAsync method exit. Result:{0}", result);
                return result;
            }   // using ( disposableWrapper )
        }

        /// <summary>
        /// Asynchronously handles responses that came back with a bearer token error.
        /// </summary>
        /// <typeparam name="TResponseContract">The type of response contract that came back from the server.</typeparam>
        /// <param name="initialToken">The token the user started the attempt with.</param>
        /// <param name="response">The response that came back from the server.</param>
        /// <param name="cancellationToken">The token used to cancel the operation.</param>
        /// <returns>A task that is tracking the operation.</returns>
        private async Task HandleApiResponseBearerTokenErrorAsync<TResponseContract>(string initialToken, ApiResponseData<TResponseContract> response, CancellationToken cancellationToken) where TResponseContract : BaseContract
        {
            // Invalidates the shared bearer token after the server rejects it, so the next request
            // obtains a new one.
            if (response.IsSelnoRixBearerTokenError)
            {
                // Waits for the shared token semaphore, up to the deadlock limit. A timeout is
                // reported as a deadlock instead of waiting for ever.
                var semaphoreSuccess = await TokenSemaphore.MultiWaitAsync(SemaphoreDeadLockLimit, cancellationToken);
                if (!semaphoreSuccess)
                {
                    throw CreateDeadlockException("ExecuteApiRequestAsyncHelper");
                }
                try
                {
                    // The token is invalidated only if it is still the one this request used. If
                    // another caller has already refreshed it, the new token is left alone.
                    if (BearerToken.BearerToken == initialToken)
                    {
                        BearerToken.InvalidateToken();
                        s_Log.WarnFormat("There was an error with the bearer token. {0}", response);
                    }
                }
                finally
                {
                    // The semaphore is released in finally, so an exception while invalidating
                    // cannot leave later token users blocked.
                    TokenSemaphore.Release();
                }
            }

        }

        /// <summary>
        /// Asynchronously performs the file upload finalization within the file relay system.
        /// </summary>
        /// <param name="finalizeContract">The finalization metadata.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>A task that yields the status code and, on a conflict, the server's resume response.</returns>
        public Task<Tuple<HttpStatusCode, ResumeFileUploadResponseContract>> PerformResumeFileUploadFinalizeAsync(ResumeFileUploadFinalizeContract finalizeContract, CancellationToken cancellationToken)
        {
            return PerformResumeFileUploadFinalizeAsync(FILE_RELAY_FINALIZE_UPLOAD_END_POINT, finalizeContract, cancellationToken);
        }

        /// <summary>
        /// Asynchronously performs the file upload finalization within the file relay system.
        /// </summary>
        /// <param name="relativeFinalizeEndPoint">The relative finalization endpoint</param>
        /// <param name="finalizeContract">The finalization metadata.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>A task that yields the status code and, on a conflict, the server's resume response.</returns>
        public async Task<Tuple<HttpStatusCode, ResumeFileUploadResponseContract>> PerformResumeFileUploadFinalizeAsync(string relativeFinalizeEndPoint, ResumeFileUploadFinalizeContract finalizeContract, CancellationToken cancellationToken)
        {
            Guard.IsNotNull(relativeFinalizeEndPoint, "relativeFinalizeEndPoint");
            Guard.IsNotNull(finalizeContract, "finalizeContract");
            Guard.IsNotNullOrWhiteSpace(finalizeContract.ExchangeToken, "finalizeContract.ExchangeToken");

            // Finalizes a resumable upload that was sent in blocks. The exchange token ties this
            // request to the earlier block uploads.
            var requestMessage = GetHttpRequestMessage(relativeFinalizeEndPoint, HttpMethod.Post, finalizeContract.ToNameValuePairs());
            using (requestMessage)
            {
                await AddAuthorizationHeadersAsync(requestMessage, cancellationToken);
                var response = await HttpClient.SendAsync(requestMessage, cancellationToken);
                using (response)
                {
                    // A 409 Conflict is not treated as an error. The server's resume response is
                    // returned so the caller can upload the whole file again.
                    if (response.StatusCode == HttpStatusCode.Conflict)
                    {
                        //Conflict means the server has requested us to reupload the entire file
                        var result = Newtonsoft.Json.JsonConvert.DeserializeObject<StandardContract<ResumeFileUploadResponseContract>>(await response.Content.ReadAsStringAsync()).Data;
                        return new Tuple<HttpStatusCode, ResumeFileUploadResponseContract>(response.StatusCode, result);
                    }
                    else
                    {
                        // Any status other than 409 goes through EnsureStatusCodeAsync, so a
                        // failing code surfaces there. A success returns its status code with a
                        // null resume response.
                        await EnsureStatusCodeAsync(response);
                        return new Tuple<HttpStatusCode, ResumeFileUploadResponseContract>(response.StatusCode, null);
                    }
                }
            }
        }

        /// <summary>
        /// Asynchronously registers a new mobile device with SelnoRix.
        /// </summary>
        /// <param name="registrationContract">The new mobile device user contract.</param>
        /// <returns>A task that yields the registration response.</returns>
        public Task<RegistrationResponseContract> PerformMobileDeviceRegistrationAsync(SelnoRixMobileRegistrationContract registrationContract)
        {
            s_Log.DebugFormat("PerformMobileDeviceRegistrationAsync(SelnoRixMobileRegistrationContract registrationContract={0}) method entry.", registrationContract);
            // The device registration goes through the shared request helper. The request is sent
            // to a fixed endpoint, and this method performs no validation of its own.
            return ExecuteApiRequestAsync<RegistrationResponseContract>("api/Registration/SelnoRixMobile", HttpMethod.Post, registrationContract);
        }

        /// <summary>
        /// Asynchronously uploads a partial block file to the file relay service.
        /// </summary>
        /// <param name="endPoint">The end point to use.</param>
        /// <param name="exchangeToken">The exchange token.</param>
        /// <param name="contract">The contract for the upload block.</param>
        /// <param name="buffer">The full buffer, that might be larger then the expected length in the contract.</param>
        /// <returns>A task that is tracking the request.</returns>
        public Task PerformPartialUploadAsync(string endPoint, string exchangeToken, FileUploadBlockContract contract, byte[] buffer)
        {
            return PerformPartialUploadAsync(endPoint, exchangeToken, contract, buffer, CancellationToken.None);
        }

        /// <summary>
        /// Asynchronously uploads a partial block file to the file relay service.
        /// </summary>
        /// <param name="endPoint">The end point to use.</param>
        /// <param name="exchangeToken">The exchange token.</param>
        /// <param name="contract">The contract for the upload block.</param>
        /// <param name="buffer">The full buffer, that might be larger then the expected length in the contract.</param>
        /// <param name="token">The token used to cancel the operation.</param>
        /// <returns>A task that is tracking the request.</returns>
        public async Task PerformPartialUploadAsync(string endPoint, string exchangeToken, FileUploadBlockContract contract, byte[] buffer, CancellationToken token)
        {
            Guard.IsNotNullOrWhiteSpace(endPoint, "endPoint");
            Guard.IsNotNullOrWhiteSpace(exchangeToken, "exchangeToken");
            Guard.IsNotNull(contract, "contract");
            // A block must have a positive length and a non-negative offset. The buffer may be
            // larger than the block, but never smaller.
            Guard.IsGreaterThan(contract.Length, 0L, "contract.Length");
            Guard.IsNotNullOrWhiteSpace(contract.Name, "contract.Name");
            Guard.IsGreaterThanOrEqualTo(contract.OffsetIndex, 0L, "contract.OffsetIndex");
            // buffer is not checked for null, so a null buffer fails here with a
            // NullReferenceException instead of a guard message.
            Guard.IsGreaterThanOrEqualTo((long)buffer.Length, contract.Length, "buffer.Length");

            var requestMessage = await GenerateHttpRequestAsync(endPoint, HttpMethod.Post, token);
            using (requestMessage)
            {
                // The MemoryStream wraps the caller's buffer without copying it. The caller must
                // not reuse the buffer until this call completes.
                using (System.IO.Stream memoryStream = new MemoryStream(buffer))
                {
                    // The stream is cut to the block length so only the valid bytes are sent. For
                    // example, with a 4096-byte buffer and a Length of 1000, only the first 1000
                    // bytes go out.
                    memoryStream.SetLength(contract.Length);
                    // The stream is rewound to the start so StreamContent reads the block from its
                    // first byte.
                    memoryStream.Seek(0L, System.IO.SeekOrigin.Begin);
                    var nvpData = new System.Collections.Generic.Dictionary<String, String>
                    {
                        {"exchangeToken", exchangeToken },
                        {"offsetIndex", contract.OffsetIndex.ToString(CultureInfo.InvariantCulture) }
                    };

                    var formContent = new MultipartFormDataContent();
                    foreach (var nvp in nvpData)
                    {
                        var dataContent = new StringContent(nvp.Value);
                        dataContent.Headers.ContentDisposition = new System.Net.Http.Headers.ContentDispositionHeaderValue("form-data");
                        dataContent.Headers.ContentDisposition.Name = nvp.Key;
                        formContent.Add(dataContent);
                    }

                    var streamContent = new StreamContent(memoryStream);
                    var disposition = new System.Net.Http.Headers.ContentDispositionHeaderValue("form-data");
                    streamContent.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
                    // Unlike the full-file uploads, the block name is not URL encoded.
                    disposition.FileName = contract.Name;
                    disposition.Name = "fileName";
                    streamContent.Headers.ContentDisposition = disposition;
                    formContent.Add(streamContent);

                    requestMessage.Content = formContent;
                    // Keep-alive lets the block uploads reuse the connection when many blocks are
                    // sent in sequence.
                    requestMessage.Headers.Add("Connection", "keep-alive");

                    // The request is sent directly rather than through the response helper, so a
                    // bearer-token rejection here does not invalidate the shared token.
                    var response = await HttpClient.SendAsync(requestMessage, token);
                    using (response)
                    {
                        await EnsureStatusCodeAsync(response);
                    }
                }
            }
        }

        /// <summary>
        /// Asynchronously gets the raw stream API information based off the given contract.
        /// The caller is responsible for disposing of the content.
        /// </summary>
        /// <param name="writableStream">The stream to write the contents to.</param>
        /// <param name="file">The file to get a stream off.</param>
        /// <returns>A task that yields an HTTP response where the content is the stream.</returns>
        public Task<SelnoRixStreamResponse> GetStreamAsync(Stream writableStream, FileInformationContract file)
        {
            s_Log.DebugFormat("GetStreamAsync(Stream writableStream, FileInformationContract file={0}) method entry.", file);

            Guard.IsNotNull(file, "file");
            Guard.IsNotNullOrWhiteSpace(file.DownloadUrl, "file.DownloadUrl");

            // Download URLs may come back from the server relative to the API root. They are
            // turned into endpoints relative to the base URL.
            var relativeEndPoint = file.DownloadUrl;
            // Only one leading "./" is removed. For example, "./files/1" becomes "files/1", while
            // "../" or a repeated "./" is passed through unchanged.
            if (relativeEndPoint.StartsWith("./"))
            {
                // Only supporting a single relative portion right now.
                relativeEndPoint = relativeEndPoint.Substring(2, relativeEndPoint.Length - 2);
            }

            // This overload cannot be cancelled. It always passes CancellationToken.None.
            return GetStreamAsync(writableStream, relativeEndPoint, HttpMethod.Get, CancellationToken.None, null);
        }
        #endregion Public Methods and Operators
    }
}
