/*
 * Calls the shared web library's API client endpoints against the server fixture, signing in at
 * the start of each test, and checks that the answers match the data the fixture serves. Files for
 * uploading are written into a temporary folder that belongs to the test instance and is deleted
 * in Dispose. CountingApiManager supplies a handler that records the path of every request, so the
 * last test can count the requests a call makes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using BrateRel.Shared.Web;
using BrateRel.Shared.Web.SelnoRix;
using SelnoRix.WebPlatform.Services.Contracts.CloudSync;
using SelnoRix.WebPlatform.Services.Contracts.Contacts;
using SelnoRix.WebPlatform.Services.Contracts.Devices;
using SelnoRix.WebPlatform.Services.Contracts.DisplaySync;
using SelnoRix.WebPlatform.Services.Contracts.FileRelay;
using SelnoRix.WebPlatform.Services.Contracts.ImportService;
using SelnoRix.WebPlatform.Services.Contracts.Registration;
using Xunit;

namespace LanvoTro.Tests.Server
{
    /// <summary>BrateRel.Shared.Web's endpoint extensions, called as a caller does, against the server stand-in (data from its users.json).</summary>
    public class EndpointExtensionsTests : IClassFixture<ServerFixture>, IDisposable
    {
        private readonly ServerFixture m_Server;
        /// <summary>
        /// CreateTempSubdirectory gives each test instance a folder with a unique name.
        /// </summary>
        private readonly DirectoryInfo m_Folder = Directory.CreateTempSubdirectory("lanvotro-upload-");

        public EndpointExtensionsTests(ServerFixture server)
        {
            m_Server = server;
        }

        public void Dispose() => m_Folder.Delete(true);

        /// <summary>Keeps the path of each request it sends.</summary>
        private class CountingApiManager : SelnoRixApiManager
        {
            private class Recorder : DelegatingHandler
            {
                private readonly List<string> m_Paths;
                /// <summary>
                /// Wraps a plain HttpClientHandler, so requests still reach the server after their
                /// path is recorded.
                /// </summary>
                public Recorder(List<string> paths) : base(new HttpClientHandler()) { m_Paths = paths; }

                protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, System.Threading.CancellationToken cancellationToken)
                {
                    // Only the path is recorded, without host or query, so counts do not depend on
                    // the fixture's port.
                    m_Paths.Add(request.RequestUri.AbsolutePath);
                    return base.SendAsync(request, cancellationToken);
                }
            }

            public List<string> Paths { get; } = new List<string>();
            public CountingApiManager(string baseUrl) : base(baseUrl) { }
            /// <summary>
            /// Supplies the recording handler. The last test depends on it seeing the requests this
            /// manager sends.
            /// </summary>
            protected override HttpMessageHandler GetSpecificHttpMessageHandler() => new Recorder(Paths);
        }

        private FileInfo WriteFile(string name, int size)
        {
            var path = Path.Combine(m_Folder.FullName, name);
            // Byte i is i*7 + i/256 cut down to a byte, so the pattern does not repeat every 256
            // bytes. Byte 1 is 7, and byte 256 is (1792 + 1) mod 256 = 1 instead of 0.
            File.WriteAllBytes(path, Enumerable.Range(0, size).Select(i => (byte)(i * 7 + i / 256)).ToArray());
            return new FileInfo(path);
        }

        /// <summary>
        /// Leaves FileCollectionName null for single-file uploads. A collection upload passes the
        /// name that the response should carry back.
        /// </summary>
        private static DirectFileUploadContract Upload(string collection = null) =>
            new DirectFileUploadContract { FileType = "AgData", FileSource = "BrateRel", FileCollectionName = collection };

        /// <summary>
        /// Builds a transfer request holding one physical identifier of the given type, marked as
        /// coming from the web source.
        /// </summary>
        private static GenerateAgTransferRequestContract Transfer(PhysicalIdentifierContractType type, string id) => new GenerateAgTransferRequestContract
        {
            PhysicalIdentifiers = new List<PhysicalIdentifierContract> { PhysicalIdentifierContract.Create(type, PhysicalIdentifierContractSource.SelnoRixWeb, Guid.Parse(id)) }
        };

        [Fact]
        public async Task File_areas_take_single_collection_and_resumable_uploads_and_give_them_back()
        {
            var api = await m_Server.SignInAsync();
            var big = WriteFile("field log.bin", 2500); // three blocks of at most 1024 bytes
            var single = Upload();
            // This bounding box is read back from the file's metadata further down.
            single.MetadataContract = new FileMetadataContract { Tags = new List<MetadataTagContract>(), BoundingBox = "POLYGON((0 0,1 0,1 1,0 0))" };

            var setup = await api.PerformDirectSingleFileUploadAsync(SelnoRixFileAreaType.CloudSync, WriteFile("setup.txt", 10), "setup.txt", "text/plain", single, false);
            // Two small files are uploaded as one collection named "logs", and the response
            // carries that name as its FileName.
            var logs = await api.PerformDirectSingleFileCollectionUploadAsync(SelnoRixFileAreaType.DisplayCast, Upload("logs"), false, new[] { WriteFile("a.log", 5), WriteFile("b.log", 6) }, default);
            // 2500 bytes in blocks of 1024 go up as 1024, 1024 and 452.
            await api.PerformResumableFileUploadAsync(big, new ResumeFileUploadContract { FileType = "AgData", FileSource = "BrateRel", FileName = big.Name }, false, SelnoRixFileAreaType.FileRelay, 1024, default);
            // Assert.Single requires exactly one listed file with that name, so the listing shows
            // the upload finished as one file.
            var listed = Assert.Single((await api.GetFileRelayListingAsync(new FileRelaySearchContract { FileName = big.Name })).Files);
            using var download = new MemoryStream();
            await api.PerformFileDownloadAsync(listed, download, default);
            // The same file is downloaded again in blocks, to compare it with the single download.
            using var chunked = new MemoryStream();
            // Blocks of 833 bytes leave a last block of one byte.
            await api.GetStreamUsingResumableAsync(chunked, listed.DownloadUrl.Replace("./", string.Empty), 2500, 833, new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(30)).Token);
            var metadata = await api.DownloadFileMetadataAsync(Guid.Parse(setup.UniqueId));
            var status = await api.GetFileProcessingStatusAsync(new FileProcessingStatusRequestContract { UniqueId = Guid.Parse(listed.UniqueId), FileType = "AgData" });
            var types = await api.GetAllowedFileTypesAsync();
            // An id the server does not know raises ApiResponseException carrying 404, instead of
            // returning empty metadata.
            var unknown = await Assert.ThrowsAsync<ApiResponseException>(() => api.DownloadFileMetadataAsync(Guid.NewGuid()));

            Assert.Equal(10, setup.Size);
            Assert.Equal("logs", logs.FileName);
            Assert.Equal(File.ReadAllBytes(big.FullName), download.ToArray());
            Assert.Equal(download.ToArray(), chunked.ToArray());
            Assert.Equal("POLYGON((0 0,1 0,1 1,0 0))", metadata.BoundingBox);
            Assert.Equal(FileProcessingStatusConstants.NO_PROCESSING, status.Status);
            // The allowed types must include one that was never uploaded, so the list does not
            // come only from uploads.
            Assert.Contains("Iso11783XmlZip", types.UploadFileTypes);
            Assert.Equal(HttpStatusCode.NotFound, unknown.HttpStatusCode);
        }

        [Fact]
        public async Task Display_and_import_service_registrations_are_accepted()
        {
            var api = await m_Server.SignInAsync();

            // Display registration answers with the firmware version as ConsumerVersion.
            var display = await api.PerformDisplayRegistrationAsync(new BrateRelDisplayRegistrationContract { DisplayName = "Cab", SerialNumber = "VX-1001", ProductId = "Viper4", FirmwareVersion = "4.2" });
            // Import service registration answers with the assembly version as ConsumerVersion.
            var role = await api.PerformSmsImportServiceRegistrationAsync(new SmsImportServiceRegistrationContract
            {
                RoleId = "import-1", MachineName = "worker01", StartDate = DateTime.UtcNow, AssemblyVersion = "3.1.0", RunMode = "Service"
            }, default);

            Assert.True(display.IsRegistered);
            Assert.Equal("4.2", display.ConsumerVersion);
            Assert.Equal("3.1.0", role.ConsumerVersion);
        }

        [Fact]
        public async Task Import_service_work_reports_answer_with_the_state_reported()
        {
            var api = await m_Server.SignInAsync();
            var report = new WorkReportContract { ReportId = Guid.NewGuid(), AccountId = 7, Category = "AgData", FileId = 42, FileUniqueId = Guid.NewGuid(), FileSize = 100 };

            // The server answers each work-report call with the name of the operation as its
            // ResponseMessage.
            var valid = await api.ValidateWorkRequestAsync(report, default);
            var complete = await api.WorkRequestCompleteAsync(report, default);
            // The heartbeat answer gives back the task name that was sent.
            var heartbeat = await api.ImportWorkerRoleHeartbeatAsync(new WorkHeartbeatContract { RoleEventId = 3, TaskName = "Import", IsSuccess = true }, default);

            Assert.Equal("ValidateWork", valid.ResponseMessage);
            Assert.Equal("WorkRequestComplete", complete.ResponseMessage);
            Assert.Equal("Import", heartbeat.TaskName);
        }

        [Fact]
        public async Task Partners_verify_and_a_stranger_is_not_found()
        {
            var api = await m_Server.SignInAsync();

            var partners = (await api.GetPartnersAsync()).Partners;
            // Uses the second partner in the served list, whose saved email the verification must
            // return.
            var partner = await api.GetContactVerificationResponseAsync(partners[1].UniqueId);
            // An email address that is not in the served data gives CONTACT_NOT_FOUND and cannot
            // receive data.
            var stranger = await api.GetContactVerificationResponseAsync(email: "someone@elsewhere.example");
            var organizations = await api.JohnDeereOrganizationsAllowingUploadAsync();

            // Partners are listed in the order of the served data.
            Assert.Equal(new[] { "Prairie Agronomy Co-op", "Custom Application LLC" }, partners.Select(p => p.DisplayName));
            Assert.True(partner.IsAbleToReceiveData);
            Assert.Equal("dispatch@customapp.example", partner.EmailAddress);
            Assert.False(stranger.IsAbleToReceiveData);
            Assert.Equal(ContactVerificationResponseContract.CONTACT_NOT_FOUND, stranger.VerificationErrorConstant);
            Assert.Equal(new long[] { 412301, 412377 }, organizations.Organizations.Select(o => o.NativeId));
        }

        [Fact]
        public async Task Transfers_and_the_real_time_map_answer_from_the_users_file_heartbeats_and_stored_files()
        {
            var api = await m_Server.SignInAsync();
            // A fresh device id, so the map check below can only match this test's device.
            var device = new SelnoRixMobileRegistrationContract { Name = "Map phone", UniqueId = Guid.NewGuid(), MobileVersion = "1.0" };
            await api.PerformMobileDeviceRegistrationAsync(device);
            // The heartbeat is posted through the generic request call with a position. After
            // that, the map lists the device among its dataset keys.
            await api.ExecuteApiRequestAsync<ActiveDevicesResponseContract>("api/Telematics/MobileHeartbeat", HttpMethod.Post, new MobileHeartbeatContract { UniqueId = device.UniqueId, Position = "POINT(-93.5 41.6)" });
            var mlf = WriteFile("run.mlf", 300);
            // The uploaded file is the one the map log part request reads below.
            var stored = await api.PerformDirectSingleFileUploadAsync(SelnoRixFileAreaType.DisplayCast, mlf, mlf.Name, "application/octet-stream", Upload(), false);

            // The fixed Guids select a served product and a served field. The field payload must
            // contain one named field and leave out another.
            var products = await api.AgronomicTransferGetProductTransferAsync(Transfer(PhysicalIdentifierContractType.Product, "0c6a9e2f-5d41-4b8a-a3e7-6f2b18c94d05"));
            var fields = await api.AgronomicTransferGetFieldTransferAsync(Transfer(PhysicalIdentifierContractType.Field, "9a3d5f71-c2e8-4b06-8d4a-e1f7b0c63a28"));
            var map = await api.GetActiveMapInformationAsync();
            // The callback receives a length and returns the stream that the part is written into.
            // The test expects the whole 300-byte file back and a TotalMlfSize of 300.
            var part = await api.RealTimeMapGetMapLogFilePartAsync(MlfFilePartRequestContract.Create(Guid.Parse(stored.UniqueId), 5, 9), length => new MemoryStream());

            Assert.Contains("Corn seed P1197", products.ProductTransferPayload);
            Assert.Contains("North 80", fields.AgronomicDataPayload);
            Assert.DoesNotContain("Creek Bottom", fields.AgronomicDataPayload);
            Assert.Contains(device.UniqueId.ToString(), map.RealTimeMappableDatasetKeys);
            Assert.Equal(300UL, part.TotalMlfSize);
            Assert.Equal(File.ReadAllBytes(mlf.FullName), ((MemoryStream)part.MlfStream).ToArray());
        }

        [Fact]
        public async Task Diagnostics_say_who_is_signed_in_and_each_SMS_maintenance_status()
        {
            var api = await m_Server.SignInAsync();

            var hello = await api.GetHelloWorldContractAsync(default);
            var basic = await api.GetSmsBasicMaintenanceStatusAsync();
            var advanced = await api.GetSmsAdvancedMaintenanceStatusAsync();

            // The hello call reports the user and account domain of the signed-in session.
            Assert.Equal("jsmith", hello.UserName);
            Assert.Equal("Smith Farms", hello.AccountDomainName);
            // The basic status is not in maintenance, while the advanced status is and reports its
            // version.
            Assert.False(basic.IsInMaintenance);
            Assert.True(advanced.IsInMaintenance);
            Assert.Equal("SMS_Advanced_1.0.0.0", advanced.SmsVersion);
        }

        [Fact]
        public async Task Test_agent_licence_is_granted_then_removed_and_a_second_removal_posts_nothing()
        {
            // Signs in through the fixture with this manager, so every request it sends is
            // recorded.
            var api = new CountingApiManager(m_Server.BaseUrl);
            await m_Server.SignInAsync(api);

            // 1001 is the test agent account used for every licence call in this test.
            await api.AssignHaltDeleteAgronomicDataLicenseToTestAgentAccountAsync(1001, default);
            var granted = await api.GetTestAgentAccountLicensesAsync(1001, default);
            await api.RemoveHaltDeleteAgronomicDataLicenseFromTestAgentAccountAsync(1001, default);
            var removed = await api.GetTestAgentAccountLicensesAsync(1001, default);
            // Clears the recorded paths, so only the requests of the second removal are counted.
            api.Paths.Clear();
            await api.RemoveHaltDeleteAgronomicDataLicenseFromTestAgentAccountAsync(1001, default);

            // Granting adds HaltDeleteAgronomicData next to the existing FileTransfer licence, and
            // removing it leaves only FileTransfer.
            Assert.Equal(new[] { "FileTransfer", "HaltDeleteAgronomicData" }, granted.Select(l => l.ProductCode));
            Assert.Equal(new[] { "FileTransfer" }, removed.Select(l => l.ProductCode));
            Assert.Single(api.Paths); // the second removal only reads the licences
        }
    }
}
