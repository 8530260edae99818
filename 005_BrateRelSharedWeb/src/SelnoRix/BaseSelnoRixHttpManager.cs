/*
 * Wraps an HttpClient that talks to one server at a fixed base URL, building request messages and
 * turning responses into strings, deserialized data or image files. Text requests all pass through
 * GetContentHelperAsync, which throws SelnoRixErrorResponseException on a non-success status
 * unless told to ignore it, and SelnoRixLogoutException whenever the body contains the login page
 * title. Password login first reads the Account/Login page to scrape its verification token, then
 * posts that token with the credentials. When this class builds its own handler, the handler's
 * cookie container carries the resulting session to later calls. Subclasses provide the logger and
 * the image check.
 */
using BrateRel.Shared.Core;
using BrateRel.Shared.Core.Attributes;
using BrateRel.Shared.Web.SelnoRix.HttpContracts;
using log4net;
using Newtonsoft.Json;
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
using System.Web;

namespace BrateRel.Shared.Web.SelnoRix
{
    public abstract class BaseSelnoRixHttpManager : Disposable, ISelnoRixHttpManager
    {
        /// <summary>
        /// Accept values for requests; the JSON type is also the content type of raw string posts.
        /// </summary>
        protected const string HTML_MEDIA_TYPE = "text/html";
        protected const string JSON_MEDIA_TYPE = "application/json";

        [NotNull]
        private readonly HttpClient m_HttpClient;

        /// <summary>
        /// Set only by the wrapping constructor, so it stays false for a self-built client; when
        /// false, disposal also disposes the client and handler.
        /// </summary>
        private readonly bool m_LeaveOpen;

        [NotNull]
        protected abstract ILog Log { get; }

        [NotNull]
        private readonly string m_BaseUrl;

        /// <summary>
        /// Null when an outside client is wrapped, since that constructor creates no handler.
        /// </summary>
        [CanBeNull]
        private readonly HttpClientHandler m_HttpClientHandler;

        protected BaseSelnoRixHttpManager(string baseUrl, TimeSpan? connectionTimeout = null, string userAgent = null)
        {
            Guard.IsNotNullOrWhiteSpace(baseUrl, nameof(baseUrl));

            if (!baseUrl.StartsWith("http://") && !baseUrl.StartsWith("https://"))
            {
                throw new ArgumentOutOfRangeException(nameof(baseUrl), baseUrl, "The supplied base URL for SelnoRixHttpManager does not start with https:// or http://");
            }

            if (connectionTimeout.HasValue)
            {
                // A supplied timeout is checked against a one-second bound; without one, the
                // client uses 30 seconds.
                Guard.IsGreaterThan(connectionTimeout.Value.TotalSeconds, 1, "connectionTimeout.TotalSeconds");
            }

            // The cookie container keeps cookies set by the login post for every later request;
            // gzip and deflate bodies are decompressed before they are read.
            m_HttpClientHandler = new HttpClientHandler
            {
                CookieContainer = new CookieContainer(),
                AutomaticDecompression = DecompressionMethods.Deflate | DecompressionMethods.GZip,
            };

            m_HttpClient = new HttpClient(m_HttpClientHandler)
            {
                Timeout = connectionTimeout ?? TimeSpan.FromSeconds(30),
                BaseAddress = new Uri(baseUrl)
            };

            m_BaseUrl = baseUrl;

            if (string.IsNullOrWhiteSpace(userAgent))
            {
                // The default agent string carries this assembly's version.
                userAgent = $"SelnoRixHttpManager {Assembly.GetExecutingAssembly().GetName().Version}";
            }

            m_HttpClient.DefaultRequestHeaders.Add("User-Agent", userAgent);
        }

        /// <summary>
        /// Wraps a caller's client as it is: no scheme check, timeout, user agent or cookie
        /// container is set here, and leaveOpen decides whether disposing this manager disposes the
        /// client.
        /// </summary>
        protected BaseSelnoRixHttpManager(HttpClient httpClientToWrap, string baseUrl, bool leaveOpen)
        {
            Guard.IsNotNull(httpClientToWrap, nameof(httpClientToWrap));
            Guard.IsNotNullOrWhiteSpace(baseUrl, nameof(baseUrl));

            m_HttpClient = httpClientToWrap;
            m_BaseUrl = baseUrl;
            m_LeaveOpen = leaveOpen;
        }

        protected override void DisposeManagedResources()
        {
            // The client is disposed before the handler it was built on.
            if (!m_LeaveOpen)
            {
                SafeDispose(Log, m_HttpClient, nameof(m_HttpClient));
                SafeDispose(Log, m_HttpClientHandler, nameof(m_HttpClientHandler));
            }
        }

        /// <summary>
        /// Makes two requests: a GET of the login page to find the hidden
        /// __RequestVerificationToken, then a form post of that token with the user name and
        /// password.
        /// </summary>
        public async Task AuthenticatePasswordAsync(string userName, string password, CancellationToken cancellationToken)
        {
            string formToken = null;
            using (var message = GetHttpRequestMessage("Account/Login", HttpMethod.Get, HTML_MEDIA_TYPE))
            using (var response = await m_HttpClient.SendAsync(message, cancellationToken))
            {
                var stream = await response.Content.ReadAsStreamAsync();
                using (var reader = new StreamReader(stream))
                {
                    string line;
                    // Scans the page line by line, so the token's input tag must sit on one line
                    // with its attributes in exactly the order of lookFor.
                    while ((line = await reader.ReadLineAsync()) != null)
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        const string lookFor = "<input name=\"__RequestVerificationToken\" type=\"hidden\" value=\"";
                        int pos = line.IndexOf(lookFor, StringComparison.Ordinal);
                        if (pos != -1)
                        {
                            // Keeps the text between the value attribute's opening quote and the
                            // next quote; for a tag ending value="abc123" /> the token is abc123.
                            line = line.Substring(pos + lookFor.Length);
                            line = line.Substring(0, line.IndexOf("\"", StringComparison.Ordinal));
                            formToken = line;
                            break;
                        }
                    }
                }
            }

            // Fails here when the page ended without a matching tag.
            Guard.IsNotNull(formToken, "Could not parse __RequestVerificationToken from Login page.");

            IDictionary<string, string> loginData = new Dictionary<string, string>();
            loginData["__RequestVerificationToken"] = formToken;
            loginData["UserName"] = userName;
            loginData["Password"] = password;
            // Status codes are ignored for the login post, but a response body that still contains
            // the login page title raises SelnoRixLogoutException inside GetContentHelperAsync.
            await GetContentHelperAsync(GetHttpRequestMessage("Account/Login", HttpMethod.Post, HTML_MEDIA_TYPE, loginData), cancellationToken, ignoreStatusCode: true);
        }

        /// <summary>
        /// <para>Creates the URI (from <see cref="m_BaseUrl"/> and <param name="relativeUri" />) using name value pairs (<param name="nameValuePairs" />) as query string.</para>
        /// <para>The name value pair collection can be created from <see cref="BaseModelExtensions.ToNameValuePairs(BrateRel.Shared.Core.BaseModel)" />.</para>
        /// </summary>
        public HttpRequestMessage GetHttpRequestMessage(string relativeUri, HttpMethod method, string accept, IDictionary<string, string> nameValuePairs = null)
        {
            // 2048 is only the builder's starting capacity, not a length limit.
            var pathToThePage = new StringBuilder(2048);
            pathToThePage.Append(m_BaseUrl);
            pathToThePage.Append(relativeUri);

            bool hasNameValuePairs = nameValuePairs != null && nameValuePairs.Count > 0;
            bool areBeingSentAsQueryString = false;
            if (hasNameValuePairs)
            {
                //Web API 2, from the looks of it, does not allow us to create HttpContent, set the content of request to the HttpContent and pass this request
                //to POST or GET. It will throw an error stating that we cannot do such an operation (for Web API 2). BUT, if we set the URI
                //to what we want on the request and pass 'null' to the second parameter, it works as you'd expect (the name/value pairs will bind to the methods params.)
                //For PUT or POST, I'm not sure it matters. We use HttpMethod.Get or HttpMethod.Post to determine to put the query strings on the URI or not.
                if (method == HttpMethod.Get || method == HttpMethod.Head)
                {
                    pathToThePage.Append("?");
                    foreach (var nameValuePair in nameValuePairs)
                    {
                        // Values are URL-encoded, with a space becoming +, and keys are appended
                        // as they are; a trailing ampersand stays, so pairs a=x y and b=1 give
                        // ?a=x+y&b=1&.
                        pathToThePage.AppendFormat("{0}={1}&", nameValuePair.Key, HttpUtility.UrlEncode(nameValuePair.Value));
                    }

                    areBeingSentAsQueryString = true;
                }
            }

            var requestMessage = new HttpRequestMessage(method, pathToThePage.ToString());

            //See comment above. Conditionally set the content based on if we're using this request to GET / POST.
            if (hasNameValuePairs && !areBeingSentAsQueryString)
            {
                // FormUrlEncodedContent labels the body application/x-www-form-urlencoded.
                requestMessage.Content = new FormUrlEncodedContent(nameValuePairs);
            }

            requestMessage.Headers.Accept.Clear();
            // Replaces the Accept header with the single given value; Parse throws a
            // FormatException for a malformed media type.
            requestMessage.Headers.Accept.Add(System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse(accept));

            return requestMessage;
        }

        /// <summary>
        /// Unlike GetHttpRequestMessage, this always posts and sends the payload string unchanged
        /// as the body.
        /// </summary>
        private HttpRequestMessage GetHttpPostRequestMessage(string relativeUri, string accept, string payload)
        {
            var pathToThePage = new StringBuilder(2048);
            pathToThePage.Append(m_BaseUrl);
            pathToThePage.Append(relativeUri);

            var requestMessage = new HttpRequestMessage(HttpMethod.Post, pathToThePage.ToString());
            requestMessage.Content = new StringContent(payload);
            // Replaces StringContent's default text/plain header, so the body is labelled
            // application/json with no charset parameter.
            requestMessage.Content.Headers.ContentType = new MediaTypeHeaderValue(JSON_MEDIA_TYPE);
            requestMessage.Headers.Accept.Clear();
            requestMessage.Headers.Accept.Add(System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse(accept));

            return requestMessage;
        }

        public async Task<string> GetContentAsync(string relativeUri, HttpMethod httpMethod, string accept, BaseModel contract = null, CancellationToken cancellationToken = default)
        {
            // A null contract gives null pairs, so the request carries no query string and no
            // body.
            IDictionary<string, string> dataToSend = contract?.ToNameValuePairs();

            return await GetContentHelperAsync(GetHttpRequestMessage(relativeUri, httpMethod, JSON_MEDIA_TYPE, dataToSend), cancellationToken);
        }

        public async Task<TData> PostStringAsync<TData>(string relativeUri, string payload, CancellationToken cancellationToken)
        {
            var requestMessage = GetHttpPostRequestMessage(relativeUri, JSON_MEDIA_TYPE, payload);
            // The response must be a JSON object whose data property holds the result; an empty
            // body deserializes to null and fails the guard.
            var wrapper = JsonConvert.DeserializeObject<AjaxContractWrapper<TData>>(await GetContentHelperAsync(requestMessage, cancellationToken));
            Guard.IsNotNull(wrapper, nameof(wrapper));
            return wrapper.Data;
        }

        public async Task<TData> GetJsonContentAsync<TData>(string relativeUri, HttpMethod httpMethod, BaseModel contract, CancellationToken cancellationToken)
        {
            var wrapper = JsonConvert.DeserializeObject<AjaxContractWrapper<TData>>(await GetContentAsync(relativeUri, httpMethod, JSON_MEDIA_TYPE, contract, cancellationToken));
            Guard.IsNotNull(wrapper, nameof(wrapper));
            return wrapper.Data;
        }

        /// <summary>
        /// The shorter overloads fill in a null contract and then GET.
        /// </summary>
        public Task<TData> GetJsonContentAsync<TData>(string relativeUri, HttpMethod httpMethod, CancellationToken cancellationToken)
        {
            return GetJsonContentAsync<TData>(relativeUri, httpMethod, null, cancellationToken);
        }

        public Task<TData> GetJsonContentAsync<TData>(string relativeUri, CancellationToken cancellationToken)
        {
            return GetJsonContentAsync<TData>(relativeUri, HttpMethod.Get, cancellationToken);
        }

        /// <summary>
        /// HTML fetch by GET, going through the same error and logout checks as the JSON calls.
        /// </summary>
        public Task<string> GetHtmlContentAsync(string relativeUri, BaseModel contract, CancellationToken cancellationToken)
        {
            return GetContentAsync(relativeUri, HttpMethod.Get, HTML_MEDIA_TYPE, contract, cancellationToken);
        }

        public Task<string> GetHtmlContentAsync(string relativeUri, CancellationToken cancellationToken)
        {
            return GetHtmlContentAsync(relativeUri, null, cancellationToken);
        }

        public Task<int> GetImageAsync(string relativeUri, CancellationToken cancellationToken)
        {
            return GetImageAsync(relativeUri, null, cancellationToken);
        }
        public Task<int> GetImageAsync(string relativeUri, BaseModel contract, CancellationToken cancellationToken)
        {
            return GetImageAsync(relativeUri, contract, cancellationToken, null);
        }
        /// <summary>
        /// Returns the response's Content-Length, 1 when that header is absent, or 0 for 204 No
        /// Content. The body is either written to filePathToSaveTo or, when no path is given,
        /// handed to the subclass image check.
        /// </summary>
        public async Task<int> GetImageAsync(string relativeUri, BaseModel contract, CancellationToken cancellationToken, string filePathToSaveTo)
        {
            using (var request = GetHttpRequestMessage(relativeUri, HttpMethod.Get, "image/*", contract?.ToNameValuePairs()))
            using (var response = await m_HttpClient.SendAsync(request, cancellationToken))
            {
                // Checked first; a 204 counts as success and reaches the next check.
                if (!response.IsSuccessStatusCode)
                {
                    Log.ErrorFormat("Response error accessing image {0}", request.RequestUri);
                    throw new SelnoRixErrorResponseException("Response error while fetching image", response.StatusCode);
                }

                if (response.StatusCode == HttpStatusCode.NoContent)
                    return 0;

                // A non-image body is read as text to tell a lost session apart from any other
                // unexpected page; only its first 4096 characters are logged.
                if (response.Content.Headers.ContentType?.MediaType?.StartsWith("image/") != true)
                {
                    var results = await response.Content.ReadAsStringAsync();
                    if (ContainsLoginPrompt(results))
                    {
                        Log.ErrorFormat("Got logged out when accessing image {0}", request.RequestUri);
                        throw new SelnoRixLogoutException("Logged out of SelnoRix while fetching image");
                    }

                    if (results.Length > 4096)
                        results = results.Substring(0, 4096);
                    Log.ErrorFormat("Unexpected result when accessing image {0}. HTML:{1}", request.RequestUri, results);
                    throw new Exception("Invalid image response");
                }
                // The long length is cast to int.
                int responseSize = (int)(response.Content.Headers.ContentLength ?? 1);

                using (var responseStream = await response.Content.ReadAsStreamAsync())
                {
                    if (!string.IsNullOrWhiteSpace(filePathToSaveTo))
                    {
                        // File.Create replaces any existing file at that path.
                        using (var localFile = File.Create(filePathToSaveTo))
                        {
                            await responseStream.CopyToAsync(localFile);
                        }
                    }
                    else
                    {
                        CreateImageAndValidateItHasHeightAndWidth(responseStream);
                    }
                }

                return responseSize;
            }
        }

        /// <summary>
        /// Disposes the request it is given, so each call needs a fresh message. The body is read
        /// before the status check so that an error's content can be logged.
        /// </summary>
        private async Task<string> GetContentHelperAsync(HttpRequestMessage request, CancellationToken cancellationToken, bool ignoreStatusCode = false)
        {
            using (request)
            using (var response = await m_HttpClient.SendAsync(request, cancellationToken))
            {
                string results = await response.Content.ReadAsStringAsync();

                //201 has content to, we want to return the 201 content allow it to be returned if we have the content.
                if (!ignoreStatusCode && !response.IsSuccessStatusCode)
                {
                    Log.ErrorFormat("Error response: {0}. \r\n Error response's content: {1}", (int)response.StatusCode, results);
                    throw new SelnoRixErrorResponseException("Error response.", response.StatusCode);
                }

                //OK we got AN OK from the request, but this is just a 'login'. We're not supposed to have a login like content coming in from the server
                if (ContainsLoginPrompt(results))
                {
                    Log.ErrorFormat("Got logged out when accessing {0}", request.RequestUri);
                    throw new SelnoRixLogoutException("Logged out of SelnoRix");
                }

                return results;
            }
        }

        private static bool ContainsLoginPrompt(string content)
        {
            // Ordinal, case-sensitive search for the start of the login page title.
            return content.Contains("<title>Log in to SelnoRix", StringComparison.Ordinal);
        }

        /// <summary>
        /// Receives the still-open image stream only when no save path was given; GetImageAsync
        /// disposes the stream after this returns.
        /// </summary>
        protected abstract void CreateImageAndValidateItHasHeightAndWidth([NotNull] Stream imageStream);
    }
}
