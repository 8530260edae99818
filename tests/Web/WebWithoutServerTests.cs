/*
 * Unit tests for the shared web library that run entirely in memory, without a server. They cover
 * the attribute binder that copies reply status and headers onto contract properties,
 * ApiResponseException built from error contracts and through serialization, and the exception log
 * handlers registered by AddBrateRelSharedWebDefaultDependencies. They also cover the bearer token
 * and consumer key value types. Inputs are built directly, for example an HttpResponseMessage with
 * raw headers, and the resulting objects are asserted on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.Serialization;
using BrateRel.Common.Logging;
using BrateRel.Shared.Web;
using BrateRel.Shared.Web.OAuth2;
using BrateRel.Shared.Web.SelnoRix;
using Microsoft.Extensions.DependencyInjection;
using SelnoRix.WebPlatform.Services.Contracts;
using SelnoRix.WebPlatform.Services.Contracts.Errors;
using SelnoRix.WebPlatform.Services.Contracts.Security;
using Xunit;

namespace LanvoTro.Tests.Web
{
    public class WebWithoutServerTests
    {
        /// <summary>
        /// Several properties share one source, so a single reply fills each in a different type.
        /// The status lands as int, enum and name, X-Tags as an array and a joined string, and X-V
        /// as int and bool.
        /// </summary>
        public class PageContract : BaseContract, IComplexBindingContract
        {
            [HttpStatus] public int Status { get; set; }
            [HttpStatus] public HttpStatusCode Code { get; set; }
            [HttpStatus] public string StatusName { get; set; }
            [HttpHeader("X-Tags")] public string[] Tags { get; set; }
            [HttpHeader("X-Tags")] public string Joined { get; set; }
            [HttpHeader("X-When")] public DateTime? When { get; set; }
            /// <summary>
            /// No reply ever carries X-Missing; Bind presets the property to "stale" so the tests
            /// show the binder overwrites it with null rather than leaving the old value.
            /// </summary>
            [HttpHeader("X-Missing")] public string Missing { get; set; }
            [HttpHeader("X-V")] public int Number { get; set; }
            [HttpHeader("X-V")] public bool Flag { get; set; }
        }

        /// <summary>
        /// Long for a header and bool for the status are types the binder refuses, used to trigger
        /// FatalBindingException.
        /// </summary>
        public class LongHeaderContract { [HttpHeader("X-V")] public long Value { get; set; } }
        public class BoolStatusContract { [HttpStatus] public bool Value { get; set; } }

        /// <summary>
        /// Headers are added without validation so raw values such as " TRUE" reach the binder
        /// unchanged.
        /// </summary>
        private static PageContract Bind(HttpStatusCode status, params (string Name, string Value)[] headers)
        {
            using var response = new HttpResponseMessage(status);
            foreach (var h in headers) response.Headers.TryAddWithoutValidation(h.Name, h.Value);
            var contract = new PageContract { Missing = "stale" };
            new AttributeContractBinder().BindStatusAndHeaderValuesToProperties(contract, response.StatusCode, response.Headers);
            return contract;
        }

        [Fact]
        public void Binder_puts_reply_status_and_headers_on_the_contract()
        {
            // Two X-Tags values become ["a","b"] for the array and "a,b" for the string. The date
            // header is compared with a DateTime built from the same fields, and DateTime equality
            // ignores Kind.
            var c = Bind(HttpStatusCode.PartialContent, ("X-Tags", "a"), ("X-Tags", "b"), ("X-When", "Sun, 06 Nov 1994 08:49:37 GMT"));

            Assert.Equal((206, HttpStatusCode.PartialContent, "PartialContent"), (c.Status, c.Code, c.StatusName));
            Assert.Equal(new[] { "a", "b" }, c.Tags);
            Assert.Equal("a,b", c.Joined);
            Assert.Equal(new DateTime(1994, 11, 6, 8, 49, 37), c.When);
            Assert.Null(c.Missing);
        }

        /// <summary>
        /// A missing header leaves both defaults. "42" fills the int but not the bool. " TRUE"
        /// still reads as true despite its leading space, while "t" and "yes" give false. No
        /// non-numeric value disturbs the int, which stays 0.
        /// </summary>
        [Theory]
        [InlineData(null, 0, false)]
        [InlineData("42", 42, false)]
        [InlineData(" TRUE", 0, true)]
        [InlineData("t", 0, false)]
        [InlineData("yes", 0, false)]
        public void Binder_reads_numbers_and_flags_leniently(string value, int number, bool flag)
        {
            var c = value == null ? Bind(HttpStatusCode.OK) : Bind(HttpStatusCode.OK, ("X-V", value));
            Assert.Equal((number, flag), (c.Number, c.Flag));
        }

        [Fact]
        public void Binder_refuses_property_types_it_cannot_fill()
        {
            // The reply has no headers, so the exceptions can come only from the property types.
            var headers = new HttpResponseMessage().Headers;
            var binder = new AttributeContractBinder();
            Assert.Throws<FatalBindingException>(() => binder.BindStatusAndHeaderValuesToProperties(new LongHeaderContract(), HttpStatusCode.OK, headers));
            Assert.Throws<FatalBindingException>(() => binder.BindStatusAndHeaderValuesToProperties(new BoolStatusContract(), HttpStatusCode.OK, headers));
        }

        [Fact]
        public void Api_exception_carries_the_contract_it_was_built_from_also_through_serialization()
        {
            var contract = new ErrorContract { OAuthTwoErrorCode = OAuthTwoErrorCode.InvalidToken, HttpStatusCode = 401, ErrorCode = "T1", ErrorMessage = "expired" };
            var ex = new ApiResponseException(contract);
#pragma warning disable SYSLIB0050, SYSLIB0051
            // The exception is written into a SerializationInfo and rebuilt through the
            // serialization constructor; the loop below checks that the copy keeps every field.
            var info = new SerializationInfo(typeof(ApiResponseException), new FormatterConverter());
            ex.GetObjectData(info, new StreamingContext());
            var back = new ApiResponseException(info, new StreamingContext());
#pragma warning restore SYSLIB0050, SYSLIB0051

            foreach (var e in new[] { ex, back })
            {
                // The mapping from the contract: status 401 becomes HttpStatusCode.Unauthorized,
                // ErrorCode "T1" becomes SelnoRixErrorCode, ErrorMessage becomes Message, and the
                // OAuth code becomes ErrorCode.
                Assert.Equal((OAuthTwoErrorCode.InvalidToken, HttpStatusCode.Unauthorized, "T1", "expired"), (e.ErrorCode, e.HttpStatusCode, e.SelnoRixErrorCode, e.Message));
                Assert.Equal(("T1", 401), (e.ErrorContract.ErrorCode, ((ErrorContract)e.RawErrorContract).HttpStatusCode));
            }
            // Built from an ErrorContract, both properties are the same object. ToString starts
            // with the status number and name. Built from a plain OAuth2ResponseContract,
            // ErrorContract is null.
            Assert.Same(ex.ErrorContract, ex.RawErrorContract);
            Assert.StartsWith("{HTTP:401:Unauthorized} ", ex.ToString());
            Assert.Null(new ApiResponseException(new OAuth2ResponseContract { HttpStatusCode = 500 }).ErrorContract);
        }

        [Theory]
        [InlineData(true, OAuthTwoErrorCode.AAuthTokenRequired, 401, true)]
        [InlineData(true, OAuthTwoErrorCode.InvalidToken, 401, false)]
        [InlineData(true, OAuthTwoErrorCode.AAuthTokenRequired, 403, false)]
        [InlineData(false, OAuthTwoErrorCode.AAuthTokenRequired, 401, false)]
        public void Reply_is_a_bearer_token_error_only_for_a_401_token_required_error(bool isError, OAuthTwoErrorCode code, int status, bool expected)
        {
            // Only the first row counts as a bearer-token error; switching to InvalidToken, to
            // status 403, or to IsError false each gives false, while the exception is built
            // identically in every row.
            var reply = new ApiResponseData<UserBasicContract> { ErrorContract = new ErrorContract { IsError = isError, OAuthTwoErrorCode = code, HttpStatusCode = status, ErrorMessage = "m" } };
            var ex = reply.ToApiResponseException();

            Assert.Equal(expected, reply.IsSelnoRixBearerTokenError);
            Assert.Equal((code, (HttpStatusCode)status, "m"), (ex.ErrorCode, ex.HttpStatusCode, ex.Message));
            Assert.Same(reply.ErrorContract, ex.ErrorContract);
        }

        [Fact]
        public void Reply_without_error_contract_gives_an_ok_exception_with_unknown_code()
        {
            // With no error contract, the exception falls back to code None, status OK, "?" as
            // error code and an empty message.
            var ex = new ApiResponseData<UserBasicContract>().ToApiResponseException();
            Assert.Equal((OAuthTwoErrorCode.None, HttpStatusCode.OK, "?", ""), (ex.ErrorCode, ex.HttpStatusCode, ex.SelnoRixErrorCode, ex.Message));
        }

        [Fact]
        public void Precondition_failed_is_found_inside_aggregates_and_inner_exceptions()
        {
            var failed = new SimpleApiException("gone") { HttpStatusCode = HttpStatusCode.PreconditionFailed };
            // The 412 exception sits as the inner exception of the aggregate's second member, so
            // the search must walk both aggregate members and inner exceptions; a 404 alone yields
            // false.
            Assert.True(new AggregateException(new Exception("x"), new InvalidOperationException("o", failed)).IsPreconditionFailedException());
            Assert.False(new SimpleApiException("nf") { HttpStatusCode = HttpStatusCode.NotFound }.IsPreconditionFailedException());
        }

        /// <summary>
        /// Each row pairs an exception with a fragment its handler must write; the last two types
        /// add no fields of their own, so only the common exception data appears.
        /// </summary>
        public static IEnumerable<object[]> Exceptions() => new[]
        {
            new object[] { new ApiResponseException(OAuthTwoErrorCode.InvalidGrant, HttpStatusCode.BadRequest, "S9", "no"), "\"ErrorCode\":\"invalid_grant\",\"SelnoRixErrorCode\":\"S9\"" },
            new object[] { new SimpleApiException("s") { HttpStatusCode = HttpStatusCode.Conflict }, "\"HttpStatusCode\":409" },
            new object[] { new SelnoRixErrorResponseException("e", HttpStatusCode.BadGateway), "\"StatusCode\":502" },
            new object[] { new SelnoRixLogoutException("l"), "{\"ExceptionData\":{},\"HelpLink\":null,\"HResult\":-2146233088}" },
            new object[] { new FatalBindingException("f"), "{\"ExceptionData\":{},\"HelpLink\":null,\"HResult\":-2146233088}" },
        };

        [Theory]
        [MemberData(nameof(Exceptions))]
        public void Registered_log_handlers_pick_and_format_their_exception(Exception ex, string expected)
        {
            using var provider = new ServiceCollection().AddBrateRelSharedWebDefaultDependencies().BuildServiceProvider();
            var handlers = provider.GetServices<ILogExceptionHandler>().ToList();
            // Exactly one handler must claim each exception type, and the count of 5 ties the
            // registrations to the five types listed above.
            var handler = Assert.Single(handlers, h => h.GetExceptionType() == ex.GetType());

            Assert.Equal(5, handlers.Count);
            Assert.Contains(expected, handler.GetExceptionMetadataString(ex));
            // Handlers for a non-matching type answer with text starting "The supplied exception:"
            // instead of throwing.
            Assert.All(handlers.Where(h => !h.GetExceptionType().IsInstanceOfType(ex)), h => Assert.StartsWith("The supplied exception:", h.GetExceptionMetadataString(ex)));
        }

        [Theory]
        [InlineData("Bearer", "new-refresh", "new-refresh")]
        [InlineData("bearer", null, "old-refresh")]
        public void Bearer_token_expires_a_second_early_and_keeps_a_refresh_token(string type, string refresh, string kept)
        {
            var start = DateTime.UtcNow;
            // With 3600 seconds the expiry becomes start plus 3599. The type matches "bearer" in
            // any case. When the reply has no refresh token, the third argument is kept.
            var token = new BearerTokenData(start, new RawOAuth2ResponseContract { AccessToken = "at", TokenType = type, TokenExpirationTimeInSeconds = 3600, RefreshToken = refresh }, "old-refresh");
            // Cloning before InvalidateToken shows the copy is independent: the clone stays valid,
            // while the original loses its bearer token but keeps the refresh token.
            var clone = token.ConcreteClone();
            token.InvalidateToken();

            Assert.Equal((start.AddSeconds(3599), kept), (clone.BearerTokenExpirationDate, clone.RefreshToken));
            Assert.True(clone.IsValid);
            Assert.Equal((false, null, kept), (token.IsValid, token.BearerToken, token.RefreshToken));
            // Any token type other than bearer is refused.
            Assert.Throws<InvalidOperationException>(() => new BearerTokenData(start, new RawOAuth2ResponseContract { TokenType = "mac" }));
        }

        [Fact]
        public void Consumer_key_masks_its_private_key_and_clones_equal()
        {
            var key = ConsumerKeyData.Create("abc", "xyz");
            var clone = (ConsumerKeyData)key.Clone();

            // ToString masks the private key so the value can be logged.
            Assert.Equal("{\"PublicKey\":\"abc\",\"PrivateKey\":\"*****\"}", key.ToString());
            // The digest key depends on both keys in order, so swapping them gives a different
            // object; equality and hash code compare by value, not reference.
            Assert.Equal("YWJjOnh5eg==", key.GetConsumerDigestKey());
            Assert.NotSame(key, clone);
            Assert.Equal(key, clone);
            Assert.Equal(key.GetHashCode(), clone.GetHashCode());
            Assert.NotEqual(key, ConsumerKeyData.Create("xyz", "abc"));
            // A blank private key is accepted by Create and only fails when the digest key is
            // requested.
            Assert.ThrowsAny<ArgumentException>(() => ConsumerKeyData.Create("abc", " ").GetConsumerDigestKey());
        }
    }
}
