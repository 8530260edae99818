namespace SelnoRix.WebPlatform.Services.Contracts.Security
{
    /// <summary>
    /// Contract outlines the response returned to clients requesting authorization.
    /// </summary>
    public interface IOAuth2ResponseContract
    {
        /// <summary>
        /// Members carry no JSON attributes here, so wire names are set by implementing classes.
        /// </summary>
        string AccessToken { get; set; }

        string TokenType { get; set; }

        /// <summary>
        /// Lifetime in seconds, not an absolute time.
        /// </summary>
        int TokenExpirationTimeInSeconds { get; set; }

        string RefreshToken { get; set; }

        string Scope { get; set; }
        /// <summary>
        /// IdToken may be absent when no identity scope is requested.
        /// </summary>
        string IdToken { get; set; }
    }
}
