// Stands in for the SelnoRix web platform server: display and import-service registrations, the import service's work reports, contacts, third-party organizations, agronomic transfers, the real-time map, diagnostics, maintenance status and test agent licences.
namespace SelnoRixServer
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Builder;
    using Microsoft.AspNetCore.Http;
    using Microsoft.Extensions.Primitives;
    using SelnoRix.WebPlatform.Services.Contracts;
    using SelnoRix.WebPlatform.Services.Contracts.Accounts;
    using SelnoRix.WebPlatform.Services.Contracts.Agronomic.Transfer;
    using SelnoRix.WebPlatform.Services.Contracts.Contacts;
    using SelnoRix.WebPlatform.Services.Contracts.Diagnostic;
    using SelnoRix.WebPlatform.Services.Contracts.Errors;
    using SelnoRix.WebPlatform.Services.Contracts.ImportService;
    using SelnoRix.WebPlatform.Services.Contracts.Licenses;
    using SelnoRix.WebPlatform.Services.Contracts.RealTime;
    using SelnoRix.WebPlatform.Services.Contracts.Registration;
    using SelnoRix.WebPlatform.Services.Contracts.ThirdParty;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    // CloudSync also has a WorkResponseContract; only its transfer request is needed here.
    using GenerateAgTransferRequestContract = SelnoRix.WebPlatform.Services.Contracts.CloudSync.GenerateAgTransferRequestContract;

    /// <summary>
    /// The routes besides sign-in, the mobile device and the file areas. Each answers from the
    /// request, from what it has recorded for the user, or from the users file; none processes data.
    /// </summary>
    public static partial class SelnoRixServerHost
    {
        private const string SELNORIX_VERSION = "1.0.0";

        /// <summary>The import service's work report steps; each answers with its name.</summary>
        private static readonly string[] s_WorkSteps =
        {
            "ValidateWork", "WorkRequestDownloadedAndProcessingStarted", "WorkRequestIsBeingProcessed", "WorkRequestDataGenerationComplete",
            "WorkRequestComplete", "WorkRequestHasNoData", "WorkRequestFailed", "WorkRequestRetryLater"
        };

        private static void MapPlatform(WebApplication app, ServerState state)
        {
            MapApi(app, state, "POST", "api/Registration/BrateRelDisplay", RegisterDisplayAsync);
            MapApi(app, state, "POST", "api/Registration/SmsImportService", RegisterImportServiceAsync);
            foreach (var step in s_WorkSteps)
            {
                MapApi(app, state, "POST", "api/ImportService/" + step, (ctx, s, grant) => WorkReportAsync(ctx, s, grant, step));
            }

            MapApi(app, state, "POST", "api/ImportService/ImportWorkerRoleHeartbeat", RoleHeartbeatAsync);
            MapApi(app, state, "GET", "api/Contacts/Partners", (ctx, s, grant) => ReplyAsync(ctx,
                new PartnersResponseContract { Partners = grant.User.Partners },
                $"PARTNERS user={grant.User.UserName} count={grant.User.Partners.Count}"));
            MapApi(app, state, "GET", "api/Contacts/VerifyPartnerContact", VerifyPartnerAsync);
            MapApi(app, state, "GET", "api/ThirdParty/JohnDeereOrganizationsAllowingUpload", (ctx, s, grant) => ReplyAsync(ctx,
                new JohnDeereOrganizationsResponseContract { Organizations = grant.User.JohnDeereOrganizations },
                $"JOHN DEERE ORGANIZATIONS user={grant.User.UserName} count={grant.User.JohnDeereOrganizations.Count}"));
            MapApi(app, state, "POST", "api/AgronomicTransfer/ProductTransferData", (ctx, s, grant) =>
                TransferAsync(ctx, grant, "products", grant.User.Products, payload => new ProductTransferContract { ProductTransferPayload = payload }));
            MapApi(app, state, "POST", "api/AgronomicTransfer/FieldTransferData", (ctx, s, grant) =>
                TransferAsync(ctx, grant, "fields", grant.User.Fields, payload => new SelnoRixTransferContract { AgronomicDataPayload = payload }));
            MapApi(app, state, "POST", "api/RealTimeMap/ActiveMapInformation", ActiveMapAsync);
            MapApi(app, state, "GET", "api/Diagnostic/HelloWorld", (ctx, s, grant) => ReplyAsync(ctx,
                new HelloWorldContract
                {
                    UserName = grant.User.UserName, UserEmail = grant.User.Email, AccountDomainName = grant.User.AccountName,
                    BillingAccountName = grant.User.AccountName, ConsumerApplicationName = grant.Client.Name,
                    ConsumerPublicKey = grant.Client.PublicKey, SelnoRixVersion = SELNORIX_VERSION
                },
                $"HELLO WORLD user={grant.User.UserName} consumer=\"{grant.Client.Name}\""));
            MapApi(app, state, "GET", "api/Account/SmsMaintenanceStatus", MaintenanceStatusAsync);
            MapApi(app, state, "POST", "api/Test/ModifyAgentLicenses", ModifyLicensesAsync);
        }

        /// <summary>
        /// Maps a route (methods comma separated) whose handler runs only after the bearer token
        /// check passes; a failed check has already answered.
        /// </summary>
        private static void MapApi(WebApplication app, ServerState state, string methods, string pattern, Func<HttpContext, ServerState, Grant, Task> handler)
        {
            app.MapMethods(pattern, methods.Split(','), async ctx =>
            {
                var grant = await BearerAsync(ctx, state);
                if (grant != null)
                {
                    await handler(ctx, state, grant);
                }
            });
        }

        /// <summary>Prints the call's line and answers 200 with the data wrapped in StandardContract.</summary>
        private static Task ReplyAsync<T>(HttpContext ctx, T data, FormattableString line) where T : BaseContract
        {
            Console.WriteLine(Invariant(line));
            return WriteAsync(ctx, 200, new StandardContract<T> { Data = data });
        }

        /// <summary>
        /// The request's contract, or a 400 reply and null. The client sends a contract's name-value
        /// pairs (a GET's in its query, a body's as a form) when its properties are all plain
        /// values, and JSON otherwise; empty values are left to the contract's defaults.
        /// </summary>
        private static async Task<T> ReadContractAsync<T>(HttpContext ctx) where T : BaseContract
        {
            IEnumerable<KeyValuePair<string, StringValues>> pairs = HttpMethods.IsGet(ctx.Request.Method) ? ctx.Request.Query
                : ctx.Request.HasFormContentType ? await ctx.Request.ReadFormAsync() : null;
            if (pairs == null)
            {
                return await ReadJsonAsync<T>(ctx);
            }

            var values = new JObject();
            foreach (var pair in pairs.Where(p => !string.IsNullOrEmpty(p.Value)))
            {
                values[pair.Key] = (string)pair.Value;
            }

            try
            {
                return values.ToObject<T>();
            }
            catch (JsonException)
            {
            }

            await ErrorAsync(ctx, 400, OAuthTwoErrorCode.InvalidRequest, $"The request must carry a {typeof(T).Name}.");
            return null;
        }

        private static async Task RegisterDisplayAsync(HttpContext ctx, ServerState state, Grant grant)
        {
            var display = await ReadContractAsync<BrateRelDisplayRegistrationContract>(ctx);
            if (display == null)
            {
                return;
            }

            // As with the mobile device, a display without a serial number has nothing to be registered by.
            var registered = !string.IsNullOrWhiteSpace(display.SerialNumber);
            await ReplyAsync(ctx,
                new RegistrationResponseContract
                {
                    SchemaVersion = 1, IsRegistered = registered, IsTermsOfUseAccepted = registered, ExpirationDate = DateTime.UtcNow.AddYears(1),
                    ConsumerName = grant.Client.Name, ConsumerVersion = display.FirmwareVersion, SelnoRixVersion = SELNORIX_VERSION
                },
                $"REGISTER DISPLAY user={grant.User.UserName} serial={display.SerialNumber ?? "-"} name=\"{display.DisplayName}\" product={display.ProductId} firmware={display.FirmwareVersion} registered={registered}");
        }

        private static async Task RegisterImportServiceAsync(HttpContext ctx, ServerState state, Grant grant)
        {
            var role = await ReadContractAsync<SmsImportServiceRegistrationContract>(ctx);
            if (role == null)
            {
                return;
            }

            var reply = new RoleRegistrationResponseContract
            {
                IsRegistered = true, RoleEventId = state.NextRoleEventId(), ConsumerName = grant.Client.Name,
                ConsumerVersion = role.AssemblyVersion, SelnoRixVersion = SELNORIX_VERSION
            };
            await ReplyAsync(ctx, reply,
                $"REGISTER IMPORT SERVICE user={grant.User.UserName} role={role.RoleId} machine={role.MachineName} mode={role.RunMode} roleEvent={reply.RoleEventId}");
        }

        private static async Task WorkReportAsync(HttpContext ctx, ServerState state, Grant grant, string step)
        {
            var report = await ReadContractAsync<WorkReportContract>(ctx);
            if (report == null)
            {
                return;
            }

            await ReplyAsync(ctx, new WorkResponseContract(WorkResponseType.Valid) { ResponseMessage = step },
                $"WORK REPORT user={grant.User.UserName} report={report.ReportId} file={report.FileUniqueId} state={step}");
        }

        private static async Task RoleHeartbeatAsync(HttpContext ctx, ServerState state, Grant grant)
        {
            var heartbeat = await ReadContractAsync<WorkHeartbeatContract>(ctx);
            if (heartbeat == null)
            {
                return;
            }

            await ReplyAsync(ctx, heartbeat,
                $"IMPORT WORKER HEARTBEAT user={grant.User.UserName} roleEvent={heartbeat.RoleEventId} task={heartbeat.TaskName} success={heartbeat.IsSuccess} time={heartbeat.ProcessDate:o}");
        }

        /// <summary>
        /// Verifies a contact by unique id or email against the user's partners; a contact that is
        /// not one is answered with CONTACT_NOT_FOUND, as the contract describes.
        /// </summary>
        private static async Task VerifyPartnerAsync(HttpContext ctx, ServerState state, Grant grant)
        {
            var request = await ReadContractAsync<ContactVerificationRequestContract>(ctx);
            if (request == null)
            {
                return;
            }

            var partner = grant.User.Partners.FirstOrDefault(p => p.UniqueId == request.UniqueId
                || (!string.IsNullOrEmpty(request.EmailAddress) && string.Equals(p.EmailAddress, request.EmailAddress, StringComparison.OrdinalIgnoreCase)));
            var reply = new ContactVerificationResponseContract
            {
                UniqueId = request.UniqueId ?? Guid.Empty,
                EmailAddress = request.EmailAddress,
                CurrentUserContactInfo = new ContactContract { DisplayName = grant.User.DisplayName, EmailAddress = grant.User.Email }
            };
            if (partner != null)
            {
                reply.CloneFrom(partner);
                reply.IsAbleToReceiveData = true;
                reply.AllowedFileTypes = grant.User.AllowedFileTypes?.UploadFileTypes;
            }
            else
            {
                reply.VerificationErrorConstant = ContactVerificationResponseContract.CONTACT_NOT_FOUND;
                reply.VerificationErrorMessage = "The contact is not one of your partners.";
            }

            await ReplyAsync(ctx, reply,
                $"VERIFY PARTNER user={grant.User.UserName} contact={(object)request.UniqueId ?? request.EmailAddress ?? "-"} partner={partner != null}");
        }

        /// <summary>
        /// A transfer of the user's products or fields from the users file: the payload is the JSON
        /// array of the entries whose uniqueId the request's physical identifiers name (by UniqueId or UniqueString).
        /// </summary>
        private static async Task TransferAsync(HttpContext ctx, Grant grant, string kind, List<JObject> entries, Func<string, BaseStandardContract> reply)
        {
            var request = await ReadContractAsync<GenerateAgTransferRequestContract>(ctx);
            if (request == null)
            {
                return;
            }

            var ids = request.PhysicalIdentifiers.Select(p => p.UniqueId?.ToString() ?? p.UniqueString).ToList();
            var found = entries.Where(e => ids.Contains((string)e["uniqueId"], StringComparer.OrdinalIgnoreCase)).ToList();
            Console.WriteLine(Invariant($"AGRONOMIC TRANSFER user={grant.User.UserName} {kind} asked={ids.Count} found={found.Count}"));
            await WriteAsync(ctx, 200, reply(new JArray(found).ToString(Formatting.None)));
        }

        /// <summary>
        /// The real-time map from the recorded heartbeats: the user's devices that sent one, and
        /// each device's last heartbeat.
        /// </summary>
        private static Task ActiveMapAsync(HttpContext ctx, ServerState state, Grant grant)
        {
            var devices = state.ActiveDevices(grant.User.UserName);
            return ReplyAsync(ctx,
                new RealTimeMapInformationContract
                {
                    RealTimeMappableDatasetKeys = JsonConvert.SerializeObject(devices.Select(r => r.Device.UniqueId)),
                    MapLogFileIdToSummaryDataMap = JsonConvert.SerializeObject(devices.ToDictionary(r => r.Device.UniqueId, r => r.LastHeartbeat)),
                    MapLogFileIdToDdiMetadataMap = "{}"
                },
                $"ACTIVE MAP user={grant.User.UserName} devices={devices.Count}");
        }

        private static Task MaintenanceStatusAsync(HttpContext ctx, ServerState state, Grant grant)
        {
            string version = ctx.Request.Query["smsVersion"];
            var status = grant.User.SmsMaintenanceStatus.FirstOrDefault(m => string.Equals(m.SmsVersion, version, StringComparison.OrdinalIgnoreCase))
                ?? new SmsMaintenanceStatusContract { SmsVersion = version };
            return ReplyAsync(ctx, status, $"SMS MAINTENANCE STATUS user={grant.User.UserName} version={version ?? "-"} inMaintenance={status.IsInMaintenance}");
        }

        /// <summary>
        /// A test agent account's licences: with LicensesToModify null they are returned; otherwise
        /// each given licence replaces the one with its product code, or removes it when its
        /// expiration has passed. An account the users file does not name is refused.
        /// </summary>
        private static async Task ModifyLicensesAsync(HttpContext ctx, ServerState state, Grant grant)
        {
            var request = await ReadContractAsync<LicenseModificationContract>(ctx);
            if (request == null)
            {
                return;
            }

            if (!state.For(grant.User).Licenses.TryGetValue(request.TestAgentAccountId, out var licenses))
            {
                Console.WriteLine(Invariant($"TEST AGENT LICENCES user={grant.User.UserName} account={request.TestAgentAccountId} unknown"));
                await ErrorAsync(ctx, 404, OAuthTwoErrorCode.InvalidRequest, $"There is no test agent account {request.TestAgentAccountId}.");
                return;
            }

            List<TestAgentLicenseContract> current;
            lock (licenses)
            {
                foreach (var change in request.LicensesToModify ?? new List<TestAgentLicenseContract>())
                {
                    licenses.RemoveAll(l => string.Equals(l.ProductCode, change.ProductCode, StringComparison.OrdinalIgnoreCase));
                    if (change.ExpirationDate > DateTime.UtcNow)
                    {
                        licenses.Add(change);
                    }
                }

                current = licenses.ToList();
            }

            await ReplyAsync(ctx, new LicenseModificationContract { TestAgentAccountId = request.TestAgentAccountId, LicensesToModify = current },
                $"TEST AGENT LICENCES user={grant.User.UserName} account={request.TestAgentAccountId} changes={request.LicensesToModify?.Count ?? 0} now=[{string.Join(",", current.Select(l => l.ProductCode))}]");
        }
    }
}
