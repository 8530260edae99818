using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using SelnoRix.WebPlatform.Services.Contracts;
using SelnoRix.WebPlatform.Services.Contracts.Errors;
using BrateRel.Shared.Core;
using BrateRel.Shared.Core.Attributes;
using BrateRel.Shared.Core.Events;
using BrateRel.Shared.Web.SelnoRix;
using Newtonsoft.Json;
using log4net;

namespace BrateRel.Shared.Web
{
    public abstract class BaseApiManager<TDefaultContractBase, TErrorContract> : Disposable
        where TDefaultContractBase : BaseContract
        where TErrorContract : BaseContract, new()
    {
        private long m_LastRequestResponseContentLength;

        protected const string JSON_MEDIA_TYPE = "application/json";
        protected abstract ILog Log { get; }
        protected abstract Task AddAuthorizationHeadersAsync(HttpRequestMessage requestMessage, CancellationToken cancellationToken);

        /// <summary>
        /// A copy of the last ApiResponseData if it exists;
        /// </summary>
        public IApiResponseData LastResponseContract { get; private set; }

        public long LastRequestResponseContentLength => Interlocked.Read(ref m_LastRequestResponseContentLength);

        protected virtual bool IsSuccessStatusCode(HttpStatusCode status)
        {
            switch (status)
            {
                case HttpStatusCode.OK:
                case HttpStatusCode.PartialContent:
                    return true;
                default:
                    return false;
            }
        }

        protected virtual HttpMessageHandler GetSpecificHttpMessageHandler()
        {
            return null;
        }

        [JsonObject(
#if DOTNETCORE
            MemberSerialization = Newtonsoft.Json.MemberSerialization.OptIn
#else
            MemberSerialization = MemberSerialization.OptIn
#endif
        ), UsedImplicitly]
        private class EmptyErrorContract : BaseStandardContract { }

        private readonly MediaTypeWithQualityHeaderValue m_AcceptJsonHeaderValue = MediaTypeWithQualityHeaderValue.Parse(JSON_MEDIA_TYPE);
        private readonly bool m_DisposeHttpClientOnDispose = true;

        /// <summary>
        /// Gets the HTTP client.
        /// </summary>
        /// <value>
        /// The HTTP client.
        /// </value>
        protected HttpClient HttpClient { get; }
        [CanBeNull] protected IComplexContractBinder ComplexContractBinder { get; }

        /// <summary>
        /// Gets the base URL, always ending with a '/'.
        /// </summary>
        public string BaseUrl { get; }

        /// <summary>
        /// The media type used for JSON request content.
        /// </summary>
        protected virtual string OverrideJsonMediaType => JSON_MEDIA_TYPE;

        protected bool ExpectingBaseStandardContracts { get; } = IsExpectingBaseStandardContracts();

        /// <summary>
        ///     Initializes a new instance of the <see cref="BaseApiManager{TDefaultContractBase, TErrorContract}" /> class.
        /// </summary>
        /// <param name="baseUrl">The base URL.</param>
        /// <param name="connectionTimeout">The connection timeout.</param>
        /// <param name="userAgent">The user agent for requests</param>
        /// <param name="complexContractBinder"></param>
        protected BaseApiManager(string baseUrl, TimeSpan? connectionTimeout, string userAgent = null, IComplexContractBinder complexContractBinder = null)
        {
            baseUrl.IsNotNullOrWhiteSpace(nameof(baseUrl));
            ValidateBaseUrl(baseUrl);
            if (connectionTimeout != null)
            {
                var timeout = connectionTimeout.Value;
                timeout.TotalSeconds.IsGreaterThan(1d, $"{nameof(connectionTimeout)}.{nameof(TimeSpan.TotalSeconds)}");
            }

            BaseUrl = baseUrl;
            if (BaseUrl[BaseUrl.Length - 1] != '/')
            {
                BaseUrl += "/";
            }

            var specificHandler = GetSpecificHttpMessageHandler();
            if (specificHandler != null)
            {
                HttpClient = new HttpClient(specificHandler, true);
            }
            else
            {
                HttpClient = new HttpClient();
            }
            HttpClient.Timeout = connectionTimeout ?? TimeSpan.FromSeconds(30);
            HttpClient.BaseAddress = new Uri(BaseUrl);
            if (string.IsNullOrWhiteSpace(userAgent))
                userAgent = $"{GetType().Name} {Assembly.GetExecutingAssembly().GetName().Version}";
            HttpClient.DefaultRequestHeaders.Add("User-Agent", userAgent);

            ComplexContractBinder = complexContractBinder;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="BaseApiManager{TDefaultContractBase, TErrorContract}" /> class.
        /// </summary>
        /// <param name="httpClient">The HttpClient.</param>
        /// <param name="disposeHttpClientOnDispose">Indicates whether the HttpClient should be disposed when the manager is disposed of.</param>
        /// <param name="complexContractBinder"></param>
        protected BaseApiManager(HttpClient httpClient, bool disposeHttpClientOnDispose, IComplexContractBinder complexContractBinder = null)
        {
            httpClient.IsNotNull(nameof(httpClient));
            m_DisposeHttpClientOnDispose = disposeHttpClientOnDispose;
            HttpClient = httpClient;
            BaseUrl = httpClient.BaseAddress?.ToString();
            BaseUrl.IsNotNullOrWhiteSpace($@"{nameof(httpClient)}.{nameof(httpClient.BaseAddress)}");
            ValidateBaseUrl(BaseUrl);
            if (BaseUrl[BaseUrl.Length - 1] != '/')
            {
                BaseUrl += "/";
                httpClient.BaseAddress = new Uri(BaseUrl);
            }

            ComplexContractBinder = complexContractBinder;
        }

        private void ValidateBaseUrl(string baseUrl)
        {
            if (!(baseUrl.StartsWith("http://") || baseUrl.StartsWith("https://")))
            {
                throw new ArgumentOutOfRangeException(nameof(baseUrl), baseUrl, @"The supplied base URL does not start with https:// or http://");
            }
        }

        /// <summary>
        /// Determines if the expected contract is based upon BaseStandardContract
        /// </summary>
        /// <returns></returns>
        private static bool IsExpectingBaseStandardContracts()
        {
            var expectedType = typeof(TDefaultContractBase);
            var baseStandardContractType = typeof(BaseStandardContract);
            return expectedType.IsSubclassOf(baseStandardContractType) || expectedType == baseStandardContractType;
        }

        protected HttpRequestMessage GetHttpRequestMessage(string relativeUri, HttpMethod method, IDictionary<string, string> nameValuePairs = null)
        {
            var hasParams = nameValuePairs != null && nameValuePairs.Count > 0;

            var modifiedParams = false;
            // If we have params and it's a GET or HEAD then we want to modify the Uri instead of the Content.
            if (hasParams && (method == HttpMethod.Get || method == HttpMethod.Head))
            {
                // Build a Uri instead...
                var sb = new StringBuilder(2048);
                sb.Append(relativeUri);
                sb.Append("?");
                foreach (var pair in nameValuePairs)
                {
                    sb.AppendFormat("{0}={1}&", pair.Key, System.Web.HttpUtility.UrlEncode(pair.Value));
                }
                sb.Remove(sb.Length - 1, 1);
                modifiedParams = true;

                relativeUri = sb.ToString();
            }

            HttpRequestMessage requestMessage = null;

            try
            {
                requestMessage = new HttpRequestMessage(method, relativeUri);

                // Only assign the content if we have parameters that we didn't modify the Uri for.
                if (hasParams && !modifiedParams)
                {
                    requestMessage.Content = new FormUrlEncodedContent(nameValuePairs);
                }

                requestMessage.Headers.Accept.Clear();
                requestMessage.Headers.Accept.Add(m_AcceptJsonHeaderValue);
            }
            catch (Exception ex)
            {
                Log.Warn("Failed to create HttpRequestMessage.", ex);
                requestMessage?.Dispose();
                throw;
            }

            return requestMessage;
        }

        /// <summary>
        ///     Gets the API response helper async.
        /// </summary>
        /// <typeparam name="TResponseContract">The type of the response contract.</typeparam>
        /// <param name="message">The message.</param>
        /// <param name="cancellationToken"></param>
        /// <returns>
        ///     A task result of <see cref="ApiResponseData{TResponseContract}" />
        /// </returns>
        protected async Task<ApiResponseData<TResponseContract>> GetApiResponseHelperAsync<TResponseContract>(HttpRequestMessage message, CancellationToken cancellationToken)
                        where TResponseContract : BaseContract, new()
                    => await GetApiResponseHelperAsync<TResponseContract, TErrorContract>(
                        message,
                        cancellationToken
                        );

        protected virtual void SendingMessage(HttpRequestMessage message)
        {
        }

        protected async Task<ApiResponseData<TResponseContract>> GetApiResponseHelperAsync<TResponseContract, TRawErrorContract>(HttpRequestMessage message, CancellationToken cancellationToken)
                        where TResponseContract : BaseContract, new()
                        where TRawErrorContract : BaseContract, new()
       {
            cancellationToken.ThrowIfCancellationRequested();
            AddAdditionalHeaders(message.Headers);

            var utcStartRequest = DateTime.UtcNow;
            ErrorContract errorContract = null;
            TResponseContract responseContract = default;
            BaseContract rawErrorContract = null;

            SendingMessage(message);

            HttpStatusCode statusCode;
            using (var response = await HttpClient.SendAsync(message, cancellationToken))
            {
                TryLogResponseContentLength(response.Content);

                // HTTP 204 indicates the operation was a success, not that there was no content.
                // The client code attempting to use success status of the request is expecting
                // the TResponseContract to be the response. In this case, we construct one and
                // set a couple properties.
                statusCode = response.StatusCode;
                var data = await response.Content.ReadAsStringAsync();
                Log.DebugFormat(@"Response from '{0}': {1}", message.RequestUri, data);
                var utcReceivedResponse = DateTime.UtcNow;

                try
                {
                    var contractType = typeof(TResponseContract);


                    if (response.StatusCode == HttpStatusCode.NoContent)
                    {
                        responseContract = new TResponseContract();
                        if (responseContract is ErrorContract noContentErrorContract)
                        {
                            noContentErrorContract.IsError = false;
                            noContentErrorContract.HttpStatusCode = (int)HttpStatusCode.NoContent;
                            noContentErrorContract.OAuthTwoErrorCode = OAuthTwoErrorCode.None;
                        }
                    }
                    // If we have a failure status (400 or 500 class), there may be two issues...
                    //    - the contract data did not match the contract
                    //    - the contract provided indicates a failure
                    else if (IsSuccessStatusCode(response.StatusCode) || contractType.IsSubclassOf(typeof(ErrorContract)))
                    {
                        // If the TResponseContract derived from BaseStandardContract then we have additional error checking capabilities.
                        if (ExpectingBaseStandardContracts && !contractType.IsSubclassOf(typeof(BaseStandardContract)))
                        {
                            var standardContract = GetContractFromResponse<StandardContract<TResponseContract>>(data, response);
                            responseContract = standardContract.Data;
                            errorContract = new ErrorContract(standardContract);
                        }
                        else
                        {
                            responseContract = GetContractFromResponse<TResponseContract>(data, response);

                            // This is a weird case where they used our derived class (i.e. methods that expect BaseStandardContract have been deprecated)
                            if (!(responseContract is BaseStandardContract baseStandardContract))
                            {
                                if (ExpectingBaseStandardContracts)
                                {
                                    Log.WarnFormat("The response was not a BaseStandardContract:{0}", responseContract);
                                    errorContract = new ErrorContract
                                    {
                                        IsError = true,
                                        HttpStatusCode = 500,
                                        ErrorMessage = "The contract should be a subclass of BaseStandardContract"
                                    };
                                }

                            }
                            else
                            {
                                if (baseStandardContract.RequestStartTime == DateTime.MinValue)
                                {
                                    baseStandardContract.RequestStartTime = utcStartRequest;
                                    baseStandardContract.RequestEndTime = utcReceivedResponse;
                                }
                                errorContract = new ErrorContract(baseStandardContract);
                            }
                        }

                    }

                    if (ExpectingBaseStandardContracts)
                    {
                        // If we are here then the response wasn't a BaseStandardContract and there could still be an error...
                        if (responseContract == null && data.Contains(@"""isError"""))
                        {
                            if (data.Contains(@"""errorType"""))
                            {
                                if (statusCode >= HttpStatusCode.InternalServerError && data.Contains(@"""stackTrace"""))
                                {
                                    errorContract = GetContractFromResponse<InternalErrorContract>(data, response);
                                }
                                else
                                {
                                    errorContract = GetContractFromResponse<ErrorContract>(data, response);
                                }
                            }
                            else
                            {
                                var ec = GetContractFromResponse<EmptyErrorContract>(data, response);
                                errorContract = new ErrorContract(ec)
                                {
                                    AdditionalErrorInformation = data
                                };
                            }
                        }
                    }
                    else if (responseContract == null)
                    {
                        var httpStatusCode = (int)statusCode;
                        errorContract = new ErrorContract
                        {
                            HttpStatusCode = httpStatusCode
                        };

                        try
                        {
                            rawErrorContract = GetContractFromResponse<TRawErrorContract>(data, response);
                        }
                        catch (Exception ex)
                        {
                            if (httpStatusCode >= 400 && httpStatusCode < 500)
                            {
                                Log.Error($"Failed to deserialize error type:{typeof(TRawErrorContract)}.  Data:{data}", ex);
                                errorContract.ErrorMessage = "Failed to deserialize error contract";
                            }
                        }

                    }
                }
                catch (Exception ex)
                {
                    Log.Warn($"Failed to deserialize correctly type:{typeof(TResponseContract)}. Data:{data}", ex);
                    throw;
                }
            }

            if (responseContract is null && errorContract is null)
            {
                errorContract = new ErrorContract
                {
                    IsError = true,
                    ErrorMessage = "No response contract was received.",
                    HttpStatusCode = (int)statusCode
                };
            }

            var apiResult = new ApiResponseData<TResponseContract>
            {
                ErrorContract = errorContract,
                ResponseContract = responseContract,
                RawErrorContract = rawErrorContract
            };

            // cache a copy for the caller if desired
            LastResponseContract = apiResult;

            Log.DebugFormat("GetApiResponseHelperAsync method exit. URI={0} Result={1}", message.RequestUri, apiResult);

            return apiResult;
        }

        private T GetContractFromResponse<T>(string data, HttpResponseMessage response)
            where T : new()
        {
            T result;
            try
            {
                if (string.IsNullOrWhiteSpace(data) && ShouldAllowEmptyResponseForStatusCode(response.StatusCode))
                {
                    result = new T();
                }
                else
                {
                    result = DeserializeStringToContract<T>(data);
                }
            }
            catch (Exception ex)
            {
                Log.WarnFormat("Deserialization exception {0} (message = {1}) in response={2} to request={3}", ex.GetType(), ex.Message, response.StatusCode, response.RequestMessage);
                throw;
            }

            TryComplexContractBinding(result, response);

            return result;
        }

        /// <summary>
        /// Decoupled from GetContractFromResponse so it can be overridden and allow the data to be a bit cleaned up before deserializing.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="data"></param>
        /// <returns></returns>
        protected virtual T DeserializeStringToContract<T>(string data) where T : new()
        {
            data.IsNotNull(nameof(data));
            return JsonConvert.DeserializeObject<T>(data);
        }

        private void TryComplexContractBinding<T>(T contract, HttpResponseMessage response)
        {
            if (ComplexContractBinder != null && contract is IComplexBindingContract)
            {
                try
                {
                    ComplexContractBinder
                        .BindStatusAndHeaderValuesToProperties(contract, response.StatusCode, response.Headers);
                }
                catch (Exception ex)
                {
                    Log.Error($"Exception in {nameof(ComplexContractBinder)}.{nameof(ComplexContractBinder.BindStatusAndHeaderValuesToProperties)}", ex);
                    if (ex is FatalBindingException)
                        throw;
                }

            }
        }

        protected virtual void AddAdditionalHeaders(HttpRequestHeaders headers)
        {
        }

        protected virtual bool ShouldAllowEmptyResponseForStatusCode(HttpStatusCode statusCode)
        {
            return false;
        }

        /// <summary>
        /// Gets the API response helper asynchronous.
        /// </summary>
        /// <typeparam name="TResponseContract">The type of the response contract.</typeparam>
        /// <param name="message">The message.</param>
        /// <param name="cancellationToken"></param>
        /// <returns>
        /// A task result  of <see cref="SimpleApiResponseData{TResponseContract}" />
        /// </returns>
        protected async Task<SimpleApiResponseData<TResponseContract>> GetSimpleContractApiResponseHelperAsync<TResponseContract>(HttpRequestMessage message, CancellationToken cancellationToken)
            where TResponseContract : new()
        {
            cancellationToken.ThrowIfCancellationRequested();
            AddAdditionalHeaders(message.Headers);
            var apiResponse = new SimpleApiResponseData<TResponseContract>();

            SendingMessage(message);

            using (var response = await HttpClient.SendAsync(message, cancellationToken))
            {
                CleanResponseContentTypeHeader(response);
                apiResponse.StatusCode = response.StatusCode;
                if (!apiResponse.IsAuthenticationError)
                {
                    var data = await response.Content.ReadAsStringAsync();
                    Log.DebugFormat(@"Response from '{0}': {1}", message.RequestUri, data);
                    try
                    {
                        apiResponse.ResponseContract = GetContractFromResponse<TResponseContract>(data, response);
                    }
                    catch (Exception ex)
                    {
                        Log.Warn($"Failed to deserialize correctly type:{typeof(TResponseContract)}. Data:{data}", ex);
                        throw;
                    }
                }
            }

            Log.DebugFormat("GetSimpleContractApiResponseHelperAsync method exit. Result={0}", apiResponse);
            return apiResponse;

        }

        private static void CleanResponseContentTypeHeader(HttpResponseMessage response)
        {
            if (response?.Content != null
             && response.Content.Headers != null
             && response.Content.Headers.ContentType != null
             && response.Content.Headers.ContentType.CharSet != null)
            {
                // Added in conjunction with a bug fix where the double quotes were being used in the charset, or its value.
                response.Content.Headers.ContentType.CharSet = response.Content.Headers.ContentType.CharSet.Replace(@"""", "");
            }
        }

        #region Stream helper files
        /// <summary>
        /// This allows you to provide the class writeableStream that you'd like the contents of the remote stream copied/written to asynchronously.
        /// </summary>
        /// <param name="writeableStream"></param>
        /// <param name="relativeUri"></param>
        /// <param name="httpMethod"></param>
        /// <param name="rangeLength"></param>
        /// <returns></returns>
        public Task<SelnoRixStreamResponse> GetStreamAsync(Stream writeableStream, string relativeUri, HttpMethod httpMethod, long? rangeLength = default) => GetStreamAsync(writeableStream, relativeUri, httpMethod, CancellationToken.None, rangeLength);

        public Task<SelnoRixStreamResponse> GetStreamAsync(Stream writeableStream, string relativeUri, HttpMethod httpMethod, CancellationToken cancellationToken, long? rangeLength = default)
            => GetStreamAsync(writeableStream, relativeUri, httpMethod, null, cancellationToken,
                rangeLength);

        // This method unlike the base doesn't return another stream because we want the user to have already allocated a stream for us to utilize.
        public Task<SelnoRixStreamResponse> GetStreamUsingPostAsync(Stream writeableStream, string relativeUri, [CanBeNull] BaseContract requestData, CancellationToken cancellationToken)
            => GetStreamAsync(writeableStream, relativeUri, HttpMethod.Post, requestData, cancellationToken);

        private async Task<SelnoRixStreamResponse> GetStreamAsync(Stream writeableStream, string relativeUri, HttpMethod httpMethod, BaseContract requestData, CancellationToken cancellationToken, long? rangeLength = default)
        {
            Log.DebugFormat("GetStreamAsync(Stream writeableStream, string relativeUri={0}, HttpMethod httpMethod={1}, BaseContract requestData={2}, CancellationToken cancellationToken) method entry.", relativeUri, httpMethod, requestData);
            this.IsNotDisposed();
            writeableStream.IsNotNull(nameof(writeableStream));
            writeableStream.CanWrite.IsTrue($"{nameof(writeableStream)}.{nameof(writeableStream.CanWrite)}");
            relativeUri.IsNotNullOrWhiteSpace(nameof(relativeUri));
            using (var requestMessage = new HttpRequestMessage(httpMethod, relativeUri))
            {

                if (httpMethod == HttpMethod.Post)
                {
                    if (requestData != null)
                    {
                        requestMessage.Content = new StringContent(JsonConvert.SerializeObject(requestData));
                        requestMessage.Content.Headers.ContentType = new MediaTypeHeaderValue(OverrideJsonMediaType);
                    }
                }

                await AddAuthorizationHeadersAsync(requestMessage, cancellationToken);

                if (rangeLength > 0)
                {
                    requestMessage.Headers.Range = new RangeHeaderValue(0, rangeLength.Value - 1);
                }
                AddAdditionalHeaders(requestMessage.Headers);
                SendingMessage(requestMessage);

                using (var response = await HttpClient.SendAsync(requestMessage, cancellationToken))
                {
                    if (!IsSuccessStatusCode(response.StatusCode))
                    {
                        await EnsureStatusCodeAsync(response);
                        var data = await response.Content.ReadAsStringAsync();
                        throw new ApiResponseException(OAuthTwoErrorCode.None, response.StatusCode, string.Empty, data);
                    }

                    var result = new SelnoRixStreamResponse();
                    var contentHeaders = response.Content.Headers;
                    result.ContentLength = contentHeaders.ContentLength;
                    if (rangeLength.HasValue && rangeLength.Value != result.ContentLength)
                    {
                        var info = $"An unexpected size mismatch has occurred. rangeLength:{rangeLength.Value} result.ContentLength:{result.ContentLength}";
                        Log.WarnFormat("GetStreamUsingResumableAsync method exit. {0}", info);
                        throw new ApiResponseException(OAuthTwoErrorCode.None, response.StatusCode, string.Empty, info);
                    }
                    if (contentHeaders.ContentType != null)
                    {
                        result.ContentType = response.Content.Headers.ContentType.ToString();
                    }

                    using (var toPopulate = await response.Content.ReadAsStreamAsync())
                    {
                        await toPopulate.CopyToAsync(writeableStream);
                    }

                    result.ResponseStream = writeableStream;

                    Log.DebugFormat("GetStreamAsync method exit. Result={0}", result);
                    return result;
                }
            }
        }

        // These return a string result as a proper JSON formatted result with additional metadata could/should be returned.
        public Task<string> PutStreamAsync([NotNull] Stream contentStream, [NotNull] string relativeUri, CancellationToken cancellationToken) => UploadStreamAsync(contentStream, HttpMethod.Put, relativeUri, cancellationToken);
        public Task<string> PostStreamAsync([NotNull] Stream contentStream, [NotNull] string relativeUri, CancellationToken cancellationToken) => UploadStreamAsync(contentStream, HttpMethod.Post, relativeUri, cancellationToken);
        public async Task<string> UploadStreamAsync([NotNull] Stream contentStream, HttpMethod uploadMethod, [NotNull] string relativeUri, CancellationToken cancellationToken)
        {
            Log.DebugFormat("UploadStreamAsync(Stream contentStream, HttpMethod uploadMethod={0}, string relativeUri={1}, CancellationToken cancellationToken) method entry.", uploadMethod, relativeUri);
            this.IsNotDisposed();
            contentStream.IsNotNull(nameof(contentStream));
            contentStream.CanRead.IsTrue(nameof(contentStream.CanRead));
            relativeUri.IsNotNullOrWhiteSpace(nameof(relativeUri));
            using (var requestMessage = new HttpRequestMessage(uploadMethod, relativeUri))
            {
                await AddAuthorizationHeadersAsync(requestMessage, cancellationToken);
                AddAdditionalHeaders(requestMessage.Headers);

                using (var streamContent = new StreamContent(contentStream))
                {
                    streamContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                    requestMessage.Content = streamContent;

                    using (var response = await HttpClient.SendAsync(requestMessage, cancellationToken))
                    {
                        var data = await response.Content.ReadAsStringAsync();

                        if (!IsSuccessStatusCode(response.StatusCode))
                        {
                            throw new ApiResponseException(OAuthTwoErrorCode.None, response.StatusCode, string.Empty, data);
                        }

                        Log.DebugFormat("UploadStreamAsync method exit. Result.Length:{0}", data.Length);
                        return data;
                    }
                }
            }
        }

        /// <summary>
        /// Checks the content of the response message to be of a certain Json contract.
        /// This method throws an exception when the content is JSON with an 'iserror' property
        /// and that property is true. When conditions apply where the status code is not success
        /// this method throws an exception as well as logs the error. Otherwise this method 
        /// returns if the contract isn't as expected but there is no other error.
        /// </summary>
        /// <returns></returns>
        protected async Task EnsureStatusCodeAsync(HttpResponseMessage responseMessage)
        {
            if (!IsSuccessStatusCode(responseMessage.StatusCode))
            {
                var contentType = responseMessage.Content.Headers.ContentType?.ToString().ToLowerInvariant() ?? string.Empty;
                if (contentType.Contains("json") || contentType.Contains("javascript"))
                {
                    var data = await responseMessage.Content.ReadAsStringAsync();
                    try
                    {
                        var response = GetContractFromResponse<TErrorContract>(data, responseMessage);
                        Log.WarnFormat("Error with download. {0}", response);
                        if (response is BaseStandardContract erroredContract)
                            throw new ApiResponseException(erroredContract);
                        throw new ApiResponseException(OAuthTwoErrorCode.None, responseMessage.StatusCode,
                            "Not SelnoRix", "Error in EnsureStatusCodeAsync with a non-contract API") { RawErrorContract = response /* This MAY be populated correctly... */ };
                    }
                    catch (Exception ex) when (!(ex is ApiResponseException))
                    {
                        Log.Error("Response is not string/JSON. " + data, ex);
                    }
                    return;
                }

                // Not JSON or JavaScript but is unsuccessful so let them know about it.
                // Could be a network outage or timeout etc but it's a bad status that we'd
                // like to know about.
                if (!responseMessage.IsSuccessStatusCode)
                {
                    var em = new TErrorContract();
                    TryComplexContractBinding(em, responseMessage);
                    throw new ApiResponseException(OAuthTwoErrorCode.None, responseMessage.StatusCode,
                        "Not SelnoRix", "Error in EnsureStatusCodeAsync with a non-JSON response")
                    {
                        RawErrorContract = em /* This MAY be populated correctly... */
                    };
                }
            }
        }

        private void TryLogResponseContentLength(HttpContent content)
        {
            try
            {
                var value = content?.Headers?.ContentLength ?? 0;
                if (value > 0)
                {
                    Interlocked.Exchange(ref m_LastRequestResponseContentLength, value);
                    Log.DebugFormat("TryLogResponseContentLength method exit. Length:{0}", value);
                }
            }
            catch (Exception ex)
            {
                Log.Info("Failed to log response content length.\r\n", ex);
            }
        }

        #endregion

        /// <summary>
        /// Disposes managed resources such as the HTTP client.
        /// </summary>
        protected override void DisposeManagedResources()
        {
            Log.DebugFormat("BaseApiManager.DisposeManagedResources() method entry.");
            if (m_DisposeHttpClientOnDispose)
            {
                SafeDispose(Log, HttpClient, nameof(HttpClient));
            }
        }
    }
}
