namespace BrateRel.Shared.Web.SelnoRix
{
    using System;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;
    using BrateRel.Shared.Core;

    /// <summary>
    /// Public Interface ISelnoRixHttpManager
    /// Implements the <see cref="System.IDisposable" />
    /// </summary>
    /// <seealso cref="System.IDisposable" />
    public interface ISelnoRixHttpManager : IDisposable
    {
        /// <summary>
        /// Authenticates the password asynchronous.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="password">The password.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task.</returns>
        Task AuthenticatePasswordAsync(string userName, string password, CancellationToken cancellationToken);

        /// <summary>
        /// Gets the content asynchronous.
        /// </summary>
        /// <param name="relativeUri">The relative URI.</param>
        /// <param name="httpMethod">The HTTP method.</param>
        /// <param name="accept">The accept.</param>
        /// <param name="contract">The contract.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task&lt;System.String&gt;.</returns>
        Task<string> GetContentAsync(
            string relativeUri, HttpMethod httpMethod, string accept, BaseModel contract = null,
            CancellationToken cancellationToken = new CancellationToken());

        /// <summary>
        /// Gets the json content asynchronous.
        /// </summary>
        /// <typeparam name="TData">The type of the data.</typeparam>
        /// <param name="relativeUri">The relative URI.</param>
        /// <param name="httpMethod">The HTTP method.</param>
        /// <param name="contract">The contract.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task&lt;TData&gt;.</returns>
        Task<TData> GetJsonContentAsync<TData>(
            string relativeUri, HttpMethod httpMethod, BaseModel contract, CancellationToken cancellationToken);

        /// <summary>
        /// Gets the json content asynchronous.
        /// </summary>
        /// <typeparam name="TData">The type of the data.</typeparam>
        /// <param name="relativeUri">The relative URI.</param>
        /// <param name="httpMethod">The HTTP method.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task&lt;TData&gt;.</returns>
        Task<TData> GetJsonContentAsync<TData>(
            string relativeUri, HttpMethod httpMethod, CancellationToken cancellationToken);

        /// <summary>
        /// Gets the json content asynchronous.
        /// </summary>
        /// <typeparam name="TData">The type of the data.</typeparam>
        /// <param name="relativeUri">The relative URI.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task&lt;TData&gt;.</returns>
        Task<TData> GetJsonContentAsync<TData>(
            string relativeUri, CancellationToken cancellationToken);

        /// <summary>
        /// Gets the HTML content asynchronous.
        /// </summary>
        /// <param name="relativeUri">The relative URI.</param>
        /// <param name="contract">The contract.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task&lt;System.String&gt;.</returns>
        Task<string> GetHtmlContentAsync(string relativeUri, BaseModel contract, CancellationToken cancellationToken);

        /// <summary>
        /// Gets the HTML content asynchronous.
        /// </summary>
        /// <param name="relativeUri">The relative URI.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task&lt;System.String&gt;.</returns>
        Task<string> GetHtmlContentAsync(string relativeUri, CancellationToken cancellationToken);

        /// <summary>
        /// Downloads the image to a folder asynchronous.
        /// </summary>
        /// <param name="relativeUri">The relative URI.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task&lt;System.Int32&gt;.</returns>
        Task<int> GetImageAsync(string relativeUri, CancellationToken cancellationToken);

        /// <summary>
        /// Downloads the image asynchronous.
        /// </summary>
        /// <param name="relativeUri">The relative URI.</param>
        /// <param name="contract">The contract.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task&lt;System.Int32&gt;.</returns>
        Task<int> GetImageAsync(string relativeUri, BaseModel contract, CancellationToken cancellationToken);

        /// <summary>
        /// Downloads the image to a folder asynchronous.
        /// </summary>
        /// <param name="relativeUri">The relative URI.</param>
        /// <param name="contract">The contract.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="filePathToSaveTo">The file path to save to.</param>
        /// <returns>Task&lt;System.Int32&gt;.</returns>
        Task<int> GetImageAsync(
            string relativeUri, BaseModel contract, CancellationToken cancellationToken, string filePathToSaveTo);

        /// <summary>
        /// Posts the string asynchronous.
        /// </summary>
        /// <typeparam name="TData">The type of the response data.</typeparam>
        /// <param name="relativeUri">The relative URI.</param>
        /// <param name="payload">The payload.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>A <see cref="Task" /> representing the asynchronous operation.</returns>
        Task<TData> PostStringAsync<TData>(string relativeUri, string payload, CancellationToken cancellationToken);
    }
}
