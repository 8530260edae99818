/*
 * Round-trips the web service contracts through Json.NET to pin down their wire form. CodeHolder
 * puts the OAuth error code alone under an "error" property so its writing and reading rules can
 * be checked by themselves. The other tests cover the standard reply envelope, enum fields written
 * by name, required token fields, the error contract's type tag, masking of secrets in ToString,
 * and the name-value pair form.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SelnoRix.WebPlatform.Services.Contracts;
using SelnoRix.WebPlatform.Services.Contracts.Accounts;
using SelnoRix.WebPlatform.Services.Contracts.Errors;
using SelnoRix.WebPlatform.Services.Contracts.FileRelay;
using SelnoRix.WebPlatform.Services.Contracts.ImportService;
using SelnoRix.WebPlatform.Services.Contracts.Security;
using Xunit;

namespace LanvoTro.Tests.Contracts
{
    public class ContractJsonTests
    {
        /// <summary>
        /// Wraps one error code under the same "error" property name the standard reply uses, so
        /// its JSON is exactly one property.
        /// </summary>
        private class CodeHolder
        {
            [JsonProperty("error")]
            public OAuthTwoErrorCode Code { get; set; }
        }

        [Fact]
        public void Standard_contract_error_reply_reads_back_as_the_api_sends_it()
        {
            // Start and end differ by 1250 ms, and the reply derives responseDurationMs from them.
            var start = new DateTime(2024, 5, 1, 10, 0, 0, DateTimeKind.Utc);
            var sent = new StandardContract<UserBasicContract>
            {
                IsError = true, OAuthTwoErrorCode = OAuthTwoErrorCode.InvalidGrant, ErrorCode = "E42", ErrorMessage = "bad",
                HttpStatusCode = 400, RequestStartTime = start, RequestEndTime = start.AddMilliseconds(1250),
                Data = new UserBasicContract { UserName = "jsmith", EmailAddress = "j@x" }
            };

            var json = JsonConvert.SerializeObject(sent);
            var read = JsonConvert.DeserializeObject<StandardContract<UserBasicContract>>(json);

            Assert.Contains("\"error\":\"invalid_grant\"", json);
            // The duration is written as a double, so 1250 appears as 1250.0.
            Assert.Contains("\"responseDurationMs\":1250.0", json);
            Assert.Equal(OAuthTwoErrorCode.InvalidGrant, read.OAuthTwoErrorCode);
            Assert.Equal(("E42", "bad", 400, "jsmith", "j@x"), (read.ErrorCode, read.ErrorMessage, read.HttpStatusCode, read.Data.UserName, read.Data.EmailAddress));
            Assert.Equal(1250d, read.ResponseDurationMs);
        }

        [Theory]
        [InlineData(OAuthTwoErrorCode.None, "")]
        [InlineData(OAuthTwoErrorCode.UnsupportedGrantType, "unsupported_grant_type")]
        public void Error_code_is_written_snake_case_and_reads_back(OAuthTwoErrorCode code, string wire)
        {
            var json = JsonConvert.SerializeObject(new CodeHolder { Code = code });

            // None is written as an empty string, not omitted and not null.
            Assert.Equal($"{{\"error\":\"{wire}\"}}", json);
            Assert.Equal(code, JsonConvert.DeserializeObject<CodeHolder>(json).Code);
        }

        /// <summary>
        /// The reader trims the text, ignores case, and accepts the enum's numbers bare or quoted.
        /// Null and blank both become None.
        /// </summary>
        [Theory]
        [InlineData("null", OAuthTwoErrorCode.None)]
        [InlineData("\"  \"", OAuthTwoErrorCode.None)]
        [InlineData("\" PHONE_NOT_REGISTERED \"", OAuthTwoErrorCode.PhoneNotRegistered)]
        [InlineData("3", OAuthTwoErrorCode.InvalidGrant)]
        [InlineData("\"7\"", OAuthTwoErrorCode.InvalidToken)]
        public void Error_code_reads_null_blank_any_case_and_integers(string value, OAuthTwoErrorCode expected)
        {
            Assert.Equal(expected, JsonConvert.DeserializeObject<CodeHolder>($"{{\"error\":{value}}}").Code);
        }

        /// <summary>
        /// Text that names no code, and tokens that are neither strings nor numbers, surface as
        /// FormatException rather than as a Json.NET exception.
        /// </summary>
        [Theory]
        [InlineData("\"no_such_code\"")]
        [InlineData("true")]
        public void Error_code_from_bad_text_is_a_format_error(string value)
        {
            Assert.Throws<FormatException>(() => JsonConvert.DeserializeObject<CodeHolder>($"{{\"error\":{value}}}"));
        }

        [Fact]
        public void Enums_travel_by_name()
        {
            var json = JsonConvert.SerializeObject(new WorkResponseContract(WorkResponseType.RequestOutOfDate));
            // The tag is serialized and read back in one step so that both directions are covered.
            var tag = JsonConvert.DeserializeObject<MetadataTagContract>(JsonConvert.SerializeObject(MetadataTagContract.Create(FileTagType.Season, "2024")));

            Assert.Contains("\"responseCode\":\"RequestOutOfDate\"", json);
            Assert.Equal(WorkResponseType.RequestOutOfDate, JsonConvert.DeserializeObject<WorkResponseContract>(json).ResponseCode);
            Assert.Equal((FileTagType.Season, "2024"), (tag.TagType, tag.Value));
            // An unknown tag name falls back to Unknown, whereas an unknown OAuth error code
            // throws.
            Assert.Equal(FileTagType.Unknown, JsonConvert.DeserializeObject<MetadataTagContract>("{\"type\":\"NoSuchTag\"}").TagType);
        }

        [Fact]
        public void Required_token_fields_refuse_a_partial_reply_the_raw_contract_takes()
        {
            // This reply has the token type and expiry but no token, which the strict contract
            // requires.
            const string partial = "{\"token_type\":\"bearer\",\"expires_in\":60}";

            Assert.Throws<JsonSerializationException>(() => JsonConvert.DeserializeObject<OAuth2ResponseContract>(partial));
            // expires_in maps to TokenExpirationTimeInSeconds.
            Assert.Equal(60, JsonConvert.DeserializeObject<RawOAuth2ResponseContract>(partial).TokenExpirationTimeInSeconds);
        }

        [Fact]
        public void Error_contract_names_its_type_and_subclass_defaults()
        {
            var json = JsonConvert.SerializeObject(new InternalErrorContract { ErrorMessage = "boom" });
            var read = JsonConvert.DeserializeObject<InternalErrorContract>(json);

            // The error contract writes its own class name under errorType.
            Assert.Contains("\"errorType\":\"InternalErrorContract\"", json);
            // The subclass supplies IsError, status 500 and InvalidRequest without the test
            // setting them.
            Assert.Equal((true, 500, OAuthTwoErrorCode.InvalidRequest, "boom"), (read.IsError, read.HttpStatusCode, read.OAuthTwoErrorCode, read.ErrorMessage));
        }

        /// <summary>
        /// Each row gives a contract, its secret, and the masked text expected in ToString. The
        /// mask length differs between contracts, and a null password shows as an empty string.
        /// </summary>
        public static IEnumerable<object[]> SecureContracts() => new[]
        {
            new object[] { new OAuth2RequestContract { UserName = "u", Password = "s3cret!", GrantType = "password" }, "s3cret!", "\"password\":\"********\"" },
            new object[] { new AuthorizationCodeContract { AuthorizationCode = "c0de!" }, "c0de!", "\"authorization_code\":\"********\"" },
            new object[] { new UserContract { UserName = "u", WebServicePassword = "pw!" }, "pw!", "\"webPassword\":\"****\"" },
            new object[] { new UserContract { UserName = "u", WebServicePassword = null }, null, "\"webPassword\":\"\"" },
        };

        [Theory]
        [MemberData(nameof(SecureContracts))]
        public void Secure_contracts_mask_their_secret_in_ToString_only(BaseContract contract, string secret, string masked)
        {
            var text = contract.ToString();

            Assert.StartsWith(contract.GetType().FullName + ":", text);
            Assert.Contains(masked, text);
            // Only a real secret can be checked for absence; the null case checks instead that
            // ToJson keeps the null.
            if (secret != null)
            {
                Assert.DoesNotContain(secret, text);
                // ToJson is not masked, so the secret stays in the full JSON.
                Assert.Contains(secret, contract.ToJson());
            }
            else
            {
                Assert.Contains("\"webPassword\":null", contract.ToJson());
            }
        }

        [Fact]
        public void Name_value_pairs_hold_wire_names_and_invariant_values()
        {
            var start = new DateTime(2024, 5, 1, 10, 0, 0, DateTimeKind.Utc);
            // No password is set, yet the pairs still hold a password key.
            var pairs = new OAuth2RequestContract { UserName = "u", GrantType = "password" }.ToNameValuePairs();
            var error = new ErrorContract { RequestStartTime = start };

            // Keys are the wire names, and a missing value becomes an empty string.
            Assert.Equal(("u", "password", string.Empty), (pairs["username"], pairs["grant_type"], pairs["password"]));
            Assert.True(new OAuth2RequestContract().IsValidForNameValuePairs());
            // An error contract reports itself as not valid for the pair form, yet
            // ToNameValuePairs still builds pairs for it.
            Assert.False(error.IsValidForNameValuePairs());
            // Times use the round-trip format with seven fraction digits and a trailing Z.
            Assert.Equal("2024-05-01T10:00:00.0000000Z", error.ToNameValuePairs()["requestStartTime"]);
        }
    }
}
