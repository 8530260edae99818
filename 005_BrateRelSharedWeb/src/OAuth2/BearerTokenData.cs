/*
 * Holds a bearer token, its refresh token and an estimated expiry built from an OAuth2 response.
 * IsValid compares the expiry with DateTime.UtcNow, so callers should pass the request start time
 * in UTC. InvalidateToken clears only the bearer token, which leaves the refresh token free for a
 * later renewal.
 */
using System;
using SelnoRix.WebPlatform.Services.Contracts.Security;
using BrateRel.Shared.Core;
using Guard = BrateRel.Shared.Core.Guard;

namespace BrateRel.Shared.Web.OAuth2
{
    public class BearerTokenData : BaseModel, IConcreteCloneable<BearerTokenData>
    {

        #region Methods

        public BearerTokenData()
        {
        }

        public BearerTokenData ( DateTime oAuth2RequestStartTime, IOAuth2ResponseContract oAuth2Response, string currentRefreshToken = null)
        {
            s_Log.DebugFormat ( "BearerTokenData(DateTime oAuth2RequestStartTime={0}, OAuth2ResponseContract oAuth2Response={1}) construction entry.",oAuth2RequestStartTime,oAuth2Response);

            Guard.IsNotNull ( oAuth2Response, nameof ( oAuth2Response ) );

            // Rejects any response whose token type is not Bearer.
            Guard.IsTrue ( "Bearer".EqualsOrdinalIgnoreCase ( oAuth2Response.TokenType ), "Wrong token type." );

            BearerToken = oAuth2Response.AccessToken;
            // When the response carries a blank refresh token, the caller's current one is kept,
            // which may be null.
            RefreshToken = !string.IsNullOrWhiteSpace ( oAuth2Response.RefreshToken ) ? oAuth2Response.RefreshToken : currentRefreshToken;

            // The expiry is timed from when the request started, minus one second, so it falls
            // slightly early. Example: a start of 12:00:00 with 3600 seconds gives 12:59:59.
            BearerTokenExpirationDate = oAuth2RequestStartTime.AddSeconds(oAuth2Response.TokenExpirationTimeInSeconds-1);
        }

        public void InvalidateToken()
        {
            s_Log.DebugFormat("InvalidateToken() method entry.");

            // A past expiry plus a null token makes IsValid false on both counts.
            BearerTokenExpirationDate = DateTime.UtcNow.AddSeconds(-5);
            BearerToken = null;
        }
        #endregion

        #region Properties

        public string BearerToken { get; set; }
        public string RefreshToken { get; set; }

        /// <summary>
        ///     The UTC time in which the BearerToken is no longer valid.
        /// </summary>
        public DateTime BearerTokenExpirationDate { get; set; }

        /// <summary>
        ///     This checks to see if the bearer token is valid and has not expired.
        /// </summary>
        public bool IsValid => !string.IsNullOrWhiteSpace ( BearerToken ) && (DateTime.UtcNow < BearerTokenExpirationDate);

        #endregion

        #region Private Data Members

        private static readonly log4net.ILog s_Log = log4net.LogManager.GetLogger ( typeof ( BearerTokenData ) );

        #endregion

        /// <summary>
        /// The copy gets all three properties. Every one is a string or a DateTime, so the copy and
        /// the original share no mutable state.
        /// </summary>
        public BearerTokenData ConcreteClone ( )
        {
            return new BearerTokenData
                       {
                           BearerToken = BearerToken,
                           BearerTokenExpirationDate = BearerTokenExpirationDate,
                           RefreshToken = RefreshToken
                       };
        }

        public object Clone ( )
        {
            return ConcreteClone ( );
        }

    }
}
