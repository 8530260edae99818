namespace BrateRel.Shared.Web.SelnoRix
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Web;

    using global::SelnoRix.WebPlatform.Services.Contracts;
    using global::SelnoRix.WebPlatform.Services.Contracts.Accounts;
    using global::SelnoRix.WebPlatform.Services.Contracts.Agronomic.Transfer;
    using global::SelnoRix.WebPlatform.Services.Contracts.CloudSync;
    using global::SelnoRix.WebPlatform.Services.Contracts.Contacts;
    using global::SelnoRix.WebPlatform.Services.Contracts.Diagnostic;
    using global::SelnoRix.WebPlatform.Services.Contracts.DisplaySync;
    using global::SelnoRix.WebPlatform.Services.Contracts.Errors;
    using global::SelnoRix.WebPlatform.Services.Contracts.FileRelay;
    using global::SelnoRix.WebPlatform.Services.Contracts.RealTime;
    using global::SelnoRix.WebPlatform.Services.Contracts.Registration;
    using global::SelnoRix.WebPlatform.Services.Contracts.ThirdParty;

    using log4net;

    using BrateRel.Shared.Core;
    using BrateRel.Shared.Core.Attributes;
    using NotNullAttribute = BrateRel.Shared.Core.Attributes.NotNullAttribute;

    /// <summary>
    /// Defines the <see cref="SelnoRixApiManagerExtensions" />.
    /// </summary>
    public static class SelnoRixApiManagerExtensions
    {
        #region Class Variables

        private static readonly ILog s_Log = LogManager.GetLogger(typeof(SelnoRixApiManagerExtensions));

        #endregion

        /// <summary>
        /// Gets the allowed file types async.
        /// </summary>
        /// <param name="apiManager">The API manager.</param>
        /// <returns>The <see cref="Task{Contract}"/>.</returns>
        public static Task<AllowedFileTypesContract> GetAllowedFileTypesAsync(this ISelnoRixApiManager apiManager)
        {
            return apiManager.ExecuteApiRequestAsync<AllowedFileTypesContract>("api/FileRelay/AllowedFileTypes", HttpMethod.Get, apiManager.EmptyContract);
        }

        /// <summary>
        /// Gets the file relay listing async.
        /// </summary>
        /// <param name="apiManager">The API manager.</param>
        /// <param name="searchContract">The search contract.</param>
        /// <returns>The <see cref="Task"/>.</returns>
        public static Task<FileRelayListingContract> GetFileRelayListingAsync(this ISelnoRixApiManager apiManager, FileRelaySearchContract searchContract)
        {
            return apiManager.GetFileRelayListingAsync(searchContract, CancellationToken.None);
        }

        /// <summary>
        /// Gets the file relay listing async.
        /// </summary>
        /// <param name="apiManager">The API manager.</param>
        /// <param name="searchContract">The search contract.</param>
        /// <param name="token">The token.</param>
        /// <returns>The <see cref="Task"/>.</returns>
        public static Task<FileRelayListingContract> GetFileRelayListingAsync(this ISelnoRixApiManager apiManager, FileRelaySearchContract searchContract, CancellationToken token)
        {
            if (searchContract == null)
            {
                // A null search contract becomes a search over all file share types instead of
                // failing.
                searchContract = new FileRelaySearchContract { FileShareSearchType = FileRelayFileShareSearchType.All };
            }

            return apiManager.ExecuteApiRequestAsync<FileRelayListingContract>("api/FileRelay/Listing", HttpMethod.Get, searchContract, token);
        }

        /// <summary>
        /// Downloads the file metadata by unique identifier.
        /// </summary>
        /// <param name="apiManager">The API manager.</param>
        /// <param name="uniqueId">The unique identifier.</param>
        /// <returns>The <see cref="Task"/>.</returns>
        public static Task<FileMetadataContract> DownloadFileMetadataAsync(this ISelnoRixApiManager apiManager, Guid uniqueId)
        {
            return DownloadFileMetadataAsync(apiManager, uniqueId, CancellationToken.None);
        }

        /// <summary>
        /// Downloads the file metadata by unique identifier.
        /// </summary>
        /// <param name="apiManager">The API manager.</param>
        /// <param name="uniqueId">The unique identifier.</param>
        /// <param name="token">The token.</param>
        /// <returns>The <see cref="Task"/>.</returns>
        public static Task<FileMetadataContract> DownloadFileMetadataAsync(this ISelnoRixApiManager apiManager, Guid uniqueId, CancellationToken token)
        {
            // The file id is sent as an upper-case string with dashes.
            var endPoint =
                "api/FileRelay/DownloadMetadata" +
                "?fileId=" +
                HttpUtility.UrlEncode(uniqueId.ToString().ToUpperInvariant());

            return apiManager.ExecuteApiRequestAsync<FileMetadataContract>(endPoint, HttpMethod.Get, apiManager.EmptyContract, token);
        }

        /// <summary>
        /// Gets the partners async.
        /// </summary>
        /// <param name="apiManager">The API manager.</param>
        /// <returns>The <see cref="Task"/>.</returns>
        public static Task<PartnersResponseContract> GetPartnersAsync(this ISelnoRixApiManager apiManager)
        {
            return apiManager.GetPartnersAsync(CancellationToken.None);
        }

        /// <summary>
        /// Gets the partners async.
        /// </summary>
        /// <param name="apiManager">The API manager.</param>
        /// <param name="token">The token.</param>
        /// <returns>The <see cref="Task"/>.</returns>
        public static Task<PartnersResponseContract> GetPartnersAsync(this ISelnoRixApiManager apiManager, CancellationToken token)
        {
            return apiManager.ExecuteApiRequestAsync<PartnersResponseContract>("api/Contacts/Partners", HttpMethod.Get, apiManager.EmptyContract, token);
        }

        /// <summary>
        /// Gets the partner contact verification response async.
        /// </summary>
        /// <param name="apiManager">The API manager.</param>
        /// <param name="uniqueId">The unique identifier.</param>
        /// <param name="email">The email.</param>
        /// <returns>The <see cref="Task"/>.</returns>
        public static Task<ContactVerificationResponseContract> GetContactVerificationResponseAsync(this ISelnoRixApiManager apiManager, Guid? uniqueId = null, string email = null)
        {
            return apiManager.GetContactVerificationResponseAsync(uniqueId, email, CancellationToken.None);
        }

        /// <summary>
        /// Gets the partner contact verification response async.
        /// </summary>
        /// <param name="apiManager">The API manager.</param>
        /// <param name="uniqueId">The unique identifier.</param>
        /// <param name="email">The email.</param>
        /// <param name="token">The token.</param>
        /// <returns>The <see cref="Task"/>.</returns>
        public static Task<ContactVerificationResponseContract> GetContactVerificationResponseAsync(this ISelnoRixApiManager apiManager, Guid? uniqueId, string email, CancellationToken token)
        {
            BaseContract contract = apiManager.EmptyContract;

            // The request contract is sent only when an id or a non-blank email is given.
            // Otherwise the shared empty contract is sent.
            if (uniqueId.HasValue || !string.IsNullOrWhiteSpace(email))
            {
                contract = new ContactVerificationRequestContract
                               {
                                   UniqueId = uniqueId,
                                   EmailAddress = email,
                               };
            }

            return apiManager.ExecuteApiRequestAsync<ContactVerificationResponseContract>("api/Contacts/VerifyPartnerContact", HttpMethod.Get, contract, token);
        }

        /// <summary>
        /// Gets the John Deere organizations allowing upload async.
        /// </summary>
        /// <param name="apiManager">The API manager.</param>
        /// <returns>The <see cref="Task{BaseContract}"/>.</returns>
        public static Task<JohnDeereOrganizationsResponseContract> JohnDeereOrganizationsAllowingUploadAsync(this ISelnoRixApiManager apiManager)
        {
            return apiManager.JohnDeereOrganizationsAllowingUploadAsync(CancellationToken.None);
        }

        /// <summary>
        /// Gets the John Deere organizations allowing upload async.
        /// </summary>
        /// <param name="apiManager">The API manager.</param>
        /// <param name="token">The token.</param>
        /// <returns>The <see cref="Task{BaseContract}"/>.</returns>
        public static Task<JohnDeereOrganizationsResponseContract> JohnDeereOrganizationsAllowingUploadAsync(this ISelnoRixApiManager apiManager, CancellationToken token)
        {
            return apiManager.ExecuteApiRequestAsync<JohnDeereOrganizationsResponseContract>("api/ThirdParty/JohnDeereOrganizationsAllowingUpload", HttpMethod.Get, apiManager.EmptyContract, token);
        }

        /// <summary>
        /// Gets the file processing status async.
        /// </summary>
        /// <param name="apiManager">The API manager.</param>
        /// <param name="request">The request.</param>
        /// <returns>The <see cref="Task{FileProcessingStatusResponseContract}"/>.</returns>
        public static Task<FileProcessingStatusResponseContract> GetFileProcessingStatusAsync(this ISelnoRixApiManager apiManager, FileProcessingStatusRequestContract request)
        {
            return apiManager.GetFileProcessingStatusAsync(request, CancellationToken.None);
        }

        /// <summary>
        /// Gets the file processing status async.
        /// </summary>
        /// <param name="apiManager">The API manager.</param>
        /// <param name="request">The request.</param>
        /// <param name="token">The token.</param>
        /// <returns>The <see cref="Task{FileProcessingStatusResponseContract}"/>.</returns>
        public static Task<FileProcessingStatusResponseContract> GetFileProcessingStatusAsync(this ISelnoRixApiManager apiManager, FileProcessingStatusRequestContract request, CancellationToken token)
        {
            return apiManager.ExecuteApiRequestAsync<FileProcessingStatusResponseContract>(
                "api/FileRelay/FileProcessingStatus", HttpMethod.Post, request, token);
        }

        /// <summary>
        /// Perform Display Registration Async.
        /// </summary>
        /// <param name="apiManager"> API Manager.</param>
        /// <param name="contract">Request Contract.</param>
        /// <returns>Registration Response.</returns>
        public static Task<RegistrationResponseContract> PerformDisplayRegistrationAsync(
            this ISelnoRixApiManager apiManager,
            BrateRelDisplayRegistrationContract contract)
        {
            return apiManager.PerformDisplayRegistrationAsync(contract, CancellationToken.None);
        }

        /// <summary>
        /// Perform Display Registration Async.
        /// </summary>
        /// <param name="apiManager"> API Manager.</param>
        /// <param name="contract">Request Contract.</param>
        /// <param name="token">Cancellation Token.</param>
        /// <returns>Registration Response.</returns>
        public static Task<RegistrationResponseContract> PerformDisplayRegistrationAsync(
            this ISelnoRixApiManager apiManager,
            BrateRelDisplayRegistrationContract contract,
            CancellationToken token)
        {
            // Both the manager and the contract are required before the registration POST.
            Guard.IsNotNull(apiManager, nameof(apiManager));
            Guard.IsNotNull(contract, nameof(contract));

            return apiManager.ExecuteApiRequestAsync<RegistrationResponseContract>(
                "api/Registration/BrateRelDisplay",
                HttpMethod.Post,
                contract,
                token);
        }

        /// <summary>
        /// Performs the direct single file upload async.
        /// </summary>
        /// <param name="apiManager">The API manager.</param>
        /// <param name="fileArea">The target area to upload to.</param>
        /// <param name="fileToUpload">The file to upload.</param>
        /// <param name="fileName">Name of the file name to be used as the server name on FileRelay/CloudSync.</param>
        /// <param name="fileContentType">cContent type you wish to save on FileRelay/CloudSync. Example: multipart/form-data.</param>
        /// <param name="fileUploadContract">The file upload contract.</param>
        /// <param name="enableOverwrite">if set to <c>true</c> [enable overwrite].</param>
        /// <returns>The <see cref="Task{NewUploadedFileResponseContract}"/>.</returns>
        public static Task<FileInformationContract> PerformDirectSingleFileUploadAsync(
            this ISelnoRixApiManager apiManager,
            SelnoRixFileAreaType fileArea,
            FileInfo fileToUpload,
            string fileName,
            string fileContentType,
            DirectFileUploadContract fileUploadContract,
            bool enableOverwrite)
        {
            return apiManager.PerformDirectSingleFileUploadAsync(
                fileArea,
                fileToUpload,
                fileName,
                fileContentType,
                fileUploadContract,
                enableOverwrite,
                CancellationToken.None);
        }

        /// <summary>
        /// Performs the direct single file upload async.
        /// </summary>
        /// <param name="apiManager">The API manager.</param>
        /// <param name="fileArea">The target area to upload to.</param>
        /// <param name="fileToUpload">The file to upload.</param>
        /// <param name="fileName">Name of the file name to be used as the server name on FileRelay/CloudSync.</param>
        /// <param name="fileContentType">cContent type you wish to save on FileRelay/CloudSync. Example: multipart/form-data.</param>
        /// <param name="fileUploadContract">The file upload contract.</param>
        /// <param name="enableOverwrite">if set to <c>true</c> [enable overwrite].</param>
        /// <param name="token">The token.</param>
        /// <returns>The <see cref="Task{FileInformationContract}"/>.</returns>
        public static Task<FileInformationContract> PerformDirectSingleFileUploadAsync(
            this ISelnoRixApiManager apiManager,
            SelnoRixFileAreaType fileArea,
            FileInfo fileToUpload,
            string fileName,
            string fileContentType,
            DirectFileUploadContract fileUploadContract,
            bool enableOverwrite,
            CancellationToken token)
        {
            switch (fileArea)
            {
                case SelnoRixFileAreaType.FileRelay:
                    return apiManager.PerformDirectSingleFileUploadAsync(
                        "api/FileRelay/Upload",
                        fileToUpload,
                        fileName,
                        "application/octet-stream",
                        fileUploadContract,
                        enableOverwrite,
                        token);
                case SelnoRixFileAreaType.CloudSync:
                    return apiManager.PerformDirectSingleFileUploadAsync(
                        "api/CloudSync/Upload",
                        fileToUpload,
                        fileName,
                        "application/octet-stream",
                        fileUploadContract,
                        enableOverwrite,
                        token);
                case SelnoRixFileAreaType.DisplayCast:
                    return apiManager.PerformDirectSingleFileUploadAsync(
                        "api/DisplaySync/Upload",
                        fileToUpload,
                        fileName,
                        "application/octet-stream",
                        fileUploadContract,
                        enableOverwrite,
                        token);
                default:
                    // Any file area other than FileRelay, CloudSync or DisplayCast is rejected.
                    throw new ArgumentOutOfRangeException(nameof(fileArea), $"Unsupported file area:'{fileArea}'");
            }
        }

        /// <summary>
        /// Performs the direct single file upload async.
        /// </summary>
        /// <param name="apiManager">The API manager.</param>
        /// <param name="fileArea">The target area to upload to.</param>
        /// <param name="fileUploadContract">The file upload contract.</param>
        /// <param name="enableOverwrite">If enabled, expect files with same file name to be overwritten without an error being thrown.</param>
        /// <param name="filesToUpload">The files to upload.</param>
        /// <param name="cancellationToken">The token.</param>
        /// <returns>The <see cref="Task"/>.</returns>
        public static Task<FileInformationContract> PerformDirectSingleFileCollectionUploadAsync(
            this ISelnoRixApiManager apiManager,
            SelnoRixFileAreaType fileArea,
            DirectFileUploadContract fileUploadContract,
            bool enableOverwrite,
            ICollection<FileInfo> filesToUpload,
            CancellationToken cancellationToken)
        {
            switch (fileArea)
            {
                case SelnoRixFileAreaType.FileRelay:
                    return apiManager.PerformDirectSingleFileCollectionUploadAsync(
                        "api/FileRelay/Upload",
                        fileUploadContract,
                        enableOverwrite,
                        filesToUpload,
                        cancellationToken);
                case SelnoRixFileAreaType.CloudSync:
                    return apiManager.PerformDirectSingleFileCollectionUploadAsync(
                        "api/CloudSync/Upload",
                        fileUploadContract,
                        enableOverwrite,
                        filesToUpload,
                        cancellationToken);
                case SelnoRixFileAreaType.DisplayCast:
                    return apiManager.PerformDirectSingleFileCollectionUploadAsync(
                        "api/DisplaySync/Upload",
                        fileUploadContract,
                        enableOverwrite,
                        filesToUpload,
                        cancellationToken);
                default:
                    throw new ArgumentOutOfRangeException(nameof(fileArea), $"Unsupported file area:'{fileArea}'");
            }
        }

        /// <summary>
        /// Performs the resumable file upload async.
        /// </summary>
        /// <param name="apiManager">The API manager.</param>
        /// <param name="file">The file info.</param>
        /// <param name="uploadContract">The upload contract.</param>
        /// <param name="enableOverwrite">if set to <c>true</c> [enable overwrite].</param>
        /// <param name="fileArea">The target area to upload to.</param>
        /// <param name="token">The token.</param>
        /// <returns>The <see cref="Task"/>.</returns>
        public static Task<FileInformationContract> PerformResumableFileUploadAsync(this ISelnoRixApiManager apiManager, FileInfo file, ResumeFileUploadContract uploadContract, bool enableOverwrite, SelnoRixFileAreaType fileArea, CancellationToken token)
        {
            // The default block size is 524288 bytes (512 KiB).
            return apiManager.PerformResumableFileUploadAsync(file, uploadContract, enableOverwrite, fileArea, 524288, token);
        }

        /// <summary>
        /// Performs the resumable file upload async.
        /// </summary>
        /// <param name="apiManager">The API manager.</param>
        /// <param name="file">The file info.</param>
        /// <param name="uploadContract">The upload contract.</param>
        /// <param name="enableOverwrite">if set to <c>true</c> [enable overwrite].</param>
        /// <param name="fileArea">The target area to upload to.</param>
        /// <param name="blockSize">Size of a individual upload block.</param>
        /// <param name="token">The token.</param>
        /// <returns>The <see cref="Task"/>.</returns>
        public static Task<FileInformationContract> PerformResumableFileUploadAsync(
            this ISelnoRixApiManager apiManager,
            FileInfo file,
            ResumeFileUploadContract uploadContract,
            bool enableOverwrite,
            SelnoRixFileAreaType fileArea,
            int blockSize,
            CancellationToken token)
        {
            return apiManager.PerformResumableFileUploadAsync(file, uploadContract, enableOverwrite, fileArea, blockSize, token, null);
        }

        /// <summary>
        /// Performs the resumable file upload async.
        /// </summary>
        /// <param name="apiManager">The API manager.</param>
        /// <param name="file">The file info.</param>
        /// <param name="uploadContract">The upload contract.</param>
        /// <param name="enableOverwrite">if set to <c>true</c> [enable overwrite].</param>
        /// <param name="fileArea">The target area to upload to.</param>
        /// <param name="progressAction">File Progress Action.</param>
        /// <param name="token">The token.</param>
        /// <returns>The <see cref="Task"/>.</returns>
        public static Task<FileInformationContract> PerformResumableFileUploadAsync(
            this ISelnoRixApiManager apiManager,
            FileInfo file,
            ResumeFileUploadContract uploadContract,
            bool enableOverwrite,
            SelnoRixFileAreaType fileArea,
            Action<ResumableUploadEventArgs> progressAction,
            CancellationToken token)
        {
            return apiManager.PerformResumableFileUploadAsync(file, uploadContract, enableOverwrite, fileArea, 524288, token, progressAction);
        }

        /// <summary>
        /// Performs the resumable file upload async.
        /// </summary>
        /// <param name="apiManager">The API manager.</param>
        /// <param name="file">The file info.</param>
        /// <param name="uploadContract">The upload contract.</param>
        /// <param name="enableOverwrite">if set to <c>true</c> [enable overwrite].</param>
        /// <param name="fileArea">The target area to upload to.</param>
        /// <param name="blockSize">Size of a individual upload block.</param>
        /// <param name="token">The token.</param>
        /// <param name="progressAction">File Progress Action.</param>
        /// <returns>The <see cref="Task{FileInformationContract}"/>.</returns>
        [SuppressMessage("ReSharper", "FunctionComplexityOverflow")]
        [SuppressMessage("ReSharper", "HeuristicUnreachableCode")]
        public static async Task<FileInformationContract> PerformResumableFileUploadAsync(
            this ISelnoRixApiManager apiManager,
            FileInfo file,
            ResumeFileUploadContract uploadContract,
            bool enableOverwrite,
            SelnoRixFileAreaType fileArea,
            int blockSize,
            CancellationToken token,
            Action<ResumableUploadEventArgs> progressAction)
        {
            Guard.IsNotNull(apiManager, nameof(apiManager));
            Guard.IsNotNull(file, nameof(file));
            Guard.IsNotNull(uploadContract, nameof(uploadContract));
            // Block size must lie between 1024 and 2097152 bytes inclusive. That caps the buffer
            // at 2 MiB per upload and prevents a zero or negative size from stalling the block
            // loop.
            Guard.IsWithinInclusiveRange(blockSize, 1024, 2097152, nameof(blockSize));
            Guard.IsTrue(file.Exists, "file.Exists");

            // A single event-args instance is mutated and passed to every progress callback. A
            // callback that keeps it will see later phases overwrite its fields, so it must copy
            // any values it needs.
            var statusEventArgs = new ResumableUploadEventArgs();
            statusEventArgs.RetryCount = 0;
            statusEventArgs.FileArea = fileArea;

            // Only a file strictly smaller than one block takes the direct path. A file exactly
            // blockSize long still goes through the resumable protocol as a single block.
            if (file.Length < blockSize)
            {
                // if the file is less than the size of one block, turn it into a direct upload.
                var adjustUploadContract = new DirectFileUploadContract(uploadContract, false);
                statusEventArgs.Contract = adjustUploadContract;
                statusEventArgs.UploadPhase = ResumableUploadEventArgs.ResumableUploadPhase.PerformingDirectFileUploadInstead;
                progressAction?.Invoke(statusEventArgs);

                return await apiManager.PerformDirectSingleFileUploadAsync(
                    fileArea,
                    file,
                    uploadContract.FileName,
                    "application/octet-stream",
                    adjustUploadContract,
                    enableOverwrite,
                    token);
            }

            string beginUploadPath;
            string partialUploadPath;
            string finalizeUploadPath;

            switch (fileArea)
            {
                // CloudSync shares the FileRelay begin, partial and finalize endpoints. Only
                // DisplayCast has its own set.
                case SelnoRixFileAreaType.FileRelay:
                case SelnoRixFileAreaType.CloudSync:
                    beginUploadPath = "api/FileRelay/BeginUpload";
                    partialUploadPath = "api/FileRelay/PartialUpload";
                    finalizeUploadPath = "api/FileRelay/FinalizeUpload";
                    break;
                case SelnoRixFileAreaType.DisplayCast:
                    beginUploadPath = "api/DisplaySync/BeginUpload";
                    partialUploadPath = "api/DisplaySync/PartialUpload";
                    finalizeUploadPath = "api/DisplaySync/FinalizeUpload";
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(fileArea), $"Unsupported file area:'{fileArea}'");
            }

            var fileLength = file.Length;
            long offsetIndex = 0;

            var fileBlocks = new List<FileUploadBlockContract>(12);

            // The file is split into fixed-size blocks from offset 0. For example, a
            // 1,200,000-byte file with 524288-byte blocks gives offsets 0, 524288 and 1048576,
            // with lengths 524288, 524288 and 151424. Block names carry the offset so each one is
            // distinct.
            while (offsetIndex < fileLength)
            {
                var block =
                    new FileUploadBlockContract
                    {
                        OffsetIndex = offsetIndex,
                        Length = blockSize,
                        Name = "Block_" + offsetIndex,
                    };

                // The offset advances before the length is trimmed, so the test below detects the
                // final block. That block is shortened to end at the last byte of the file.
                offsetIndex += blockSize;

                // set last block to finish at the byte that's filesize -1 
                if (offsetIndex >= fileLength)
                {
                    block.Length = fileLength - block.OffsetIndex;
                }

                fileBlocks.Add(block);
            }

            // With overwrite enabled, the begin call uses PUT instead of POST. That choice of verb
            // is the only way the overwrite flag reaches the server on this path.
            var beginUploadHttpMethod = (enableOverwrite) ? HttpMethod.Put : HttpMethod.Post;
            var beginUploadResponse =
                await
                    apiManager.ExecuteApiRequestAsync<ResumeFileUploadResponseContract>(
                        beginUploadPath,
                        beginUploadHttpMethod,
                        uploadContract,
                        token);

            statusEventArgs.Contract = beginUploadResponse;
            statusEventArgs.UploadPhase = ResumableUploadEventArgs.ResumableUploadPhase.BeginUpload;
            progressAction?.Invoke(statusEventArgs);

            // Every partial upload and finalize call needs the exchange token. If the begin
            // response lacks one, the guard throws before the file is opened.
            Guard.IsNotNullOrWhiteSpace(beginUploadResponse.ExchangeToken, "beginUploadResponse.ExchangeToken");
            var exchangeToken = beginUploadResponse.ExchangeToken;

            // One buffer of blockSize bytes is reused for every block and every re-sent chunk. Its
            // size therefore bounds every read below.
            var buffer = new byte[blockSize];
            using (var stream = file.OpenRead())
            {
                foreach (var block in fileBlocks)
                {
                    // The buffer is cleared before each read. Bytes past the block length in a
                    // short final block are then zero rather than left over from the previous
                    // block.
                    Array.Clear(buffer, 0, blockSize);
                    // Seeking to the block offset makes each read independent of where the
                    // previous one stopped.
                    stream.Seek(block.OffsetIndex, SeekOrigin.Begin);

                    var byteCountToRead = (int)block.Length;
                    var readCount = stream.Read(buffer, 0, byteCountToRead);
                    // A short read throws. That would happen if the file shrank after its length
                    // was captured above.
                    Guard.AreEqual(readCount, byteCountToRead, nameof(readCount));

                    // The full buffer is passed along with the block. The block's Length tells how
                    // many bytes of the buffer belong to it.
                    await apiManager.PerformPartialUploadAsync(partialUploadPath, exchangeToken, block, buffer, token);

                    statusEventArgs.Contract = block;
                    statusEventArgs.UploadPhase = ResumableUploadEventArgs.ResumableUploadPhase.SendBlocks;
                    statusEventArgs.TotalBlocks = fileBlocks.Count;
                    progressAction?.Invoke(statusEventArgs);
                }

                var finalizeContract = new ResumeFileUploadFinalizeContract { ExchangeToken = exchangeToken };
                // This counter limits how many finalize rounds will resend missing blocks.
                int missingBlockRetryCount = 0;
                ResumeFileUploadResponseContract finalizeResponseContract;
                statusEventArgs.Contract = null;
                statusEventArgs.UploadPhase = ResumableUploadEventArgs.ResumableUploadPhase.PreFinalize;
                statusEventArgs.RetryCount = 0;
                // PreFinalize is raised before each finalize call, and Finalize after it with the
                // server's response. RetryCount is 0 for the first attempt.
                progressAction?.Invoke(statusEventArgs);
                (_, finalizeResponseContract) =
                    await
                        apiManager.PerformResumeFileUploadFinalizeAsync(finalizeUploadPath, finalizeContract, token);

                statusEventArgs.Contract = finalizeResponseContract;
                statusEventArgs.UploadPhase = ResumableUploadEventArgs.ResumableUploadPhase.Finalize;
                statusEventArgs.RetryCount = 0;
                statusEventArgs.TotalBlocks = null;
                progressAction?.Invoke(statusEventArgs);

                // A non-null finalize response means the server still reports missing blocks. A
                // null response means the upload is complete, so the loop runs only while data is
                // outstanding.
                while (finalizeResponseContract != null)
                {
                    // Guard. We have a max retry count of 10
                    if (missingBlockRetryCount >= 10)
                    {
                        break;
                    }

                    missingBlockRetryCount++;

                    statusEventArgs.RetryCount = missingBlockRetryCount;
                    // TotalBlocks reports how many missing blocks the server listed. It is null if
                    // the list is absent.
                    statusEventArgs.TotalBlocks = finalizeResponseContract.MissingBlocks?.Count;

                    // A null MissingBlocks list is treated as empty. In that case the round only
                    // calls finalize again and still counts toward the 10-round limit.
                    foreach (var block in finalizeResponseContract.MissingBlocks.EmptyIfNull())
                    {
                        // The shared offset variable is reused to walk each missing range.
                        offsetIndex = block.OffsetIndex;
                        // A missing range may be longer than blockSize, so it is resent in chunks
                        // no larger than the buffer. For example, a range at offset 0 with length
                        // 1,100,000 and 524288-byte blocks is sent as chunks of 524288, 524288 and
                        // 51424 bytes.
                        while (offsetIndex < block.OffsetIndex + block.Length)
                        {
                            Array.Clear(buffer, 0, blockSize);
                            var byteCount = block.OffsetIndex + block.Length - offsetIndex;
                            // The remaining byte count is a long. It is capped at blockSize before
                            // the cast to int, so the cast cannot overflow.
                            var byteCountToRead = (int)Math.Min(blockSize, byteCount);

                            stream.Seek(offsetIndex, SeekOrigin.Begin);

                            var readCount = stream.Read(buffer, 0, byteCountToRead);
                            Guard.AreEqual(readCount, byteCountToRead, nameof(readCount));

                            var reattemptBlock = new FileUploadBlockContract();
                            reattemptBlock.OffsetIndex = offsetIndex;
                            reattemptBlock.Length = byteCountToRead;
                            // Re-sent chunk names include the offset and the round number, so
                            // chunks from different rounds get different names.
                            reattemptBlock.Name = $"ReattemptedBlock_{offsetIndex}_{missingBlockRetryCount}";

                            await apiManager.PerformPartialUploadAsync(partialUploadPath, exchangeToken, reattemptBlock, buffer, token);

                            statusEventArgs.Contract = reattemptBlock;
                            statusEventArgs.UploadPhase = ResumableUploadEventArgs.ResumableUploadPhase.SendBlocks;
                            progressAction?.Invoke(statusEventArgs);

                            offsetIndex += blockSize;
                        }
                    }

                    statusEventArgs.Contract = null;
                    statusEventArgs.UploadPhase = ResumableUploadEventArgs.ResumableUploadPhase.PreFinalize;
                    statusEventArgs.RetryCount = missingBlockRetryCount;
                    progressAction?.Invoke(statusEventArgs);

                    (_, finalizeResponseContract) =
                        await
                            apiManager.PerformResumeFileUploadFinalizeAsync(finalizeUploadPath, finalizeContract, token);

                    statusEventArgs.Contract = finalizeResponseContract;
                    statusEventArgs.UploadPhase = ResumableUploadEventArgs.ResumableUploadPhase.Finalize;
                    statusEventArgs.RetryCount = missingBlockRetryCount;
                    statusEventArgs.TotalBlocks = null;
                    progressAction?.Invoke(statusEventArgs);
                }

                // This throws with the upload contract in the message when 10 rounds were not
                // enough. It passes only when the last finalize returned null.
                Guard.IsTrue(finalizeResponseContract == null, "Hit max retries while attempting resumable-upload of file: {0}", uploadContract);
            }

            // Complete is raised only after a successful finalize, with TotalBlocks set to 0. The
            // stream has already been closed at this point.
            statusEventArgs.Contract = null;
            statusEventArgs.UploadPhase = ResumableUploadEventArgs.ResumableUploadPhase.Complete;
            statusEventArgs.TotalBlocks = 0;
            progressAction?.Invoke(statusEventArgs);

            // return null for now.
            return null;
        }

        /// <summary>
        /// Performs the file download async.
        /// </summary>
        /// <param name="apiManager">The API manager.</param>
        /// <param name="fileContract">The file contract.</param>
        /// <param name="streamToPopulate">The stream to populate.</param>
        /// <param name="cancellationToken">The token.</param>
        /// <param name="performChunkInfoLogging">If true, log all the range requests performed at DEBUG level.</param>
        /// <returns>The <see cref="Task{SelnoRixStreamResponse}"/> for downloading a stream.</returns>
        public static async Task<SelnoRixStreamResponse> PerformFileDownloadAsync(
            [NotNull]this ISelnoRixApiManager apiManager,
            [NotNull]FileInformationContract fileContract,
            [NotNull]Stream streamToPopulate,
            CancellationToken cancellationToken,
            bool performChunkInfoLogging = false)
        {
            s_Log.Debug(
                $"{nameof(PerformFileDownloadAsync)}(ISelnoRixApiManager apiManager, {nameof(FileInformationContract)} {nameof(fileContract)}={fileContract}, Stream {nameof(streamToPopulate)}, bool {nameof(performChunkInfoLogging)}={performChunkInfoLogging}) method entry.");

            // The manager must not be disposed, because this method issues one or more requests
            // through it.
            Guard.IsNotNull(apiManager, nameof(apiManager));
            Guard.IsNotDisposed(apiManager, nameof(apiManager));
            Guard.IsNotNull(fileContract, nameof(fileContract));
            Guard.IsNotNullOrWhiteSpace(fileContract.DownloadUrl, "fileContract.DownloadUrl");

            // build the end point request
            var endPoint = fileContract.DownloadUrl.Replace("./", string.Empty);

            SelnoRixStreamResponse result;

            // Files under 6291456 bytes (6 MiB) are fetched with a single GET. Larger files use
            // ranged segments of 2097152 bytes (2 MiB), so a 10 MiB file takes five segments.
            if (fileContract.Size < 6291456L)
            {
                result =
                    await
                        apiManager.GetStreamAsync(
                            streamToPopulate,
                            endPoint,
                            HttpMethod.Get,
                            cancellationToken);
            }
            else
            {
                // else, if the file is larger than our segmented download size limit (to minimize memory usage) then use segments.
                try
                {
                    result =
                        await
                            apiManager.GetStreamUsingResumableAsync(
                                streamToPopulate,
                                endPoint,
                                cancellationToken,
                                2097152,
                                performChunkInfoLogging);
                }
                catch (InvalidOperationException ex)
                {
                    // Firewall could be blocking HEAD requests, so just fallback to GET if HEAD fails to return expected data.
                    if (ex.Message.ContainsOrdinalIgnoreCase("HEAD request"))
                    {
                        s_Log.Warn($"{nameof(PerformFileDownloadAsync)} - there was a problem getting resumable download header information.");
                        result =
                            await
                                apiManager.GetStreamAsync(
                                    streamToPopulate,
                                    endPoint,
                                    HttpMethod.Get,
                                    cancellationToken);
                    }
                    else
                    {
                        // if the exception was something else, then we didn't expect it.
                        throw;
                    }
                }
            }

            s_Log.Debug($"{nameof(PerformFileDownloadAsync)} method exit. Result={result}");

            return result;
        }

        /// <summary>
        /// Gets the product transfer async.
        /// </summary>
        /// <param name="apiManager">The API manager.</param>
        /// <param name="dataRequest">The data request.</param>
        /// <returns>The <see cref="Task"/>.</returns>
        public static Task<ProductTransferContract> AgronomicTransferGetProductTransferAsync(this ISelnoRixApiManager apiManager, GenerateAgTransferRequestContract dataRequest)
        {
            return apiManager.AgronomicTransferGetProductTransferAsync(dataRequest, CancellationToken.None);
        }

        /// <summary>
        /// Gets the product transfer async.
        /// </summary>
        /// <param name="apiManager">The API manager.</param>
        /// <param name="dataRequest">The data request.</param>
        /// <param name="token">The token.</param>
        /// <returns>The <see cref="Task"/>.</returns>
        public static Task<ProductTransferContract> AgronomicTransferGetProductTransferAsync(this ISelnoRixApiManager apiManager, GenerateAgTransferRequestContract dataRequest, CancellationToken token)
        {
            Guard.IsNotNull(apiManager, nameof(apiManager));
            Guard.IsNotNull(dataRequest, nameof(dataRequest));
            // At least one physical identifier is required before the transfer request is sent.
            Guard.IsNotNullOrEmpty<PhysicalIdentifierContract>(dataRequest.PhysicalIdentifiers, nameof(dataRequest.PhysicalIdentifiers));

            return apiManager.ExecuteApiRequestAsync<ProductTransferContract>(
                "api/AgronomicTransfer/ProductTransferData",
                HttpMethod.Post,
                dataRequest,
                token);
        }

        /// <summary>
        /// Gets the active map information async.
        /// </summary>
        /// <param name="apiManager">The API manager.</param>
        /// <returns>The <see cref="Task"/>.</returns>
        public static Task<RealTimeMapInformationContract> GetActiveMapInformationAsync(this ISelnoRixApiManager apiManager)
        {
            return apiManager.GetActiveMapInformationAsync(CancellationToken.None);
        }

        /// <summary>
        /// Gets the active map information async.
        /// </summary>
        /// <param name="apiManager">The API manager.</param>
        /// <param name="token">The token.</param>
        /// <returns>The <see cref="Task"/>.</returns>
        public static Task<RealTimeMapInformationContract> GetActiveMapInformationAsync(this ISelnoRixApiManager apiManager, CancellationToken token)
        {
            Guard.IsNotNull(apiManager, nameof(apiManager));

            return
                apiManager.ExecuteApiRequestAsync<RealTimeMapInformationContract>(
                    "api/RealTimeMap/ActiveMapInformation",
                    HttpMethod.Post,
                    apiManager.EmptyContract,
                    token);
        }

        /// <summary>
        /// Gets the agronomic field transfer async.
        /// </summary>
        /// <param name="apiManager">The API manager.</param>
        /// <param name="dataRequest">The data request.</param>
        /// <returns>AgronomicTransferGetFieldTransferAsync.</returns>
        public static Task<SelnoRixTransferContract> AgronomicTransferGetFieldTransferAsync(this ISelnoRixApiManager apiManager, GenerateAgTransferRequestContract dataRequest)
        {
            return apiManager.AgronomicTransferGetFieldTransferAsync(dataRequest, CancellationToken.None);
        }

        /// <summary>
        /// Gets the agronomic field transfer async.
        /// </summary>
        /// <param name="apiManager">The API manager.</param>
        /// <param name="dataRequest">The data request.</param>
        /// <param name="cancellationToken">The token.</param>
        /// <returns>AgronomicTransferGetFieldTransferAsync.</returns>
        public static Task<SelnoRixTransferContract> AgronomicTransferGetFieldTransferAsync(this ISelnoRixApiManager apiManager, GenerateAgTransferRequestContract dataRequest, CancellationToken cancellationToken)
        {
            Guard.IsNotNull(apiManager, nameof(apiManager));
            Guard.IsNotNull(dataRequest, nameof(dataRequest));
            // At least one physical identifier is required here as well.
            Guard.IsNotNullOrEmpty<PhysicalIdentifierContract>(dataRequest.PhysicalIdentifiers, nameof(dataRequest.PhysicalIdentifiers));

            return apiManager.ExecuteApiRequestAsync<SelnoRixTransferContract>(
                "api/AgronomicTransfer/FieldTransferData",
                HttpMethod.Post,
                dataRequest,
                cancellationToken);
        }

        /// <summary>
        /// Returns an ML file part.
        /// </summary>
        /// <param name="apiManager">The api manager.</param>
        /// <param name="requestContract">The request contract.</param>
        /// <param name="getStreamToWriteToFromContentLengthFunction">The stream to write with length function.</param>
        /// <returns>The <see cref="Task"/> expected contract. .</returns>
        public static Task<MlfFilePartResponseContract> RealTimeMapGetMapLogFilePartAsync(
            this ISelnoRixApiManager apiManager,
            MlfFilePartRequestContract requestContract,
            Func<long, Stream> getStreamToWriteToFromContentLengthFunction)
        {
            return apiManager.RealTimeMapGetMapLogFilePartAsync(requestContract, getStreamToWriteToFromContentLengthFunction, CancellationToken.None);
        }

        /// <summary>
        /// Gets a Map Log File Part and returns the result as a Stream. Caller is responsible for disposing the stream.
        /// Will check the ETAG, CONTENT-RANGE, CONTENT-MD5 and LOGICAL-CONTENT-RANGE. Will compute the MD5 and compare against a hash provided by server.
        /// </summary>
        /// <param name="apiManager">The api manager.</param>
        /// <param name="requestContract">The request contract.</param>
        /// <param name="getStreamToWriteToFromContentLengthFunction">The function to get a stream to write to.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The <see cref="Task"/> expected contract. .</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:Do not catch general exception types")]
        [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations")]
        public static async Task<MlfFilePartResponseContract> RealTimeMapGetMapLogFilePartAsync(
            this ISelnoRixApiManager apiManager,
            MlfFilePartRequestContract requestContract,
            Func<long, Stream> getStreamToWriteToFromContentLengthFunction,
            CancellationToken cancellationToken)
        {
            Guard.IsNotNull(apiManager, nameof(apiManager));
            Guard.IsNotNull(requestContract, nameof(requestContract));
            Guard.IsNotNull(getStreamToWriteToFromContentLengthFunction, nameof(getStreamToWriteToFromContentLengthFunction));

            var result = new MlfFilePartResponseContract();

            using (
                var httpResponse = await
                    apiManager.ExecuteApiRequestAndGetResponseMessageAsync(
                        "api/RealTimeMap/MlfFilePart",
                        HttpMethod.Get,
                        requestContract,
                        cancellationToken))
            {
                var httpContent = httpResponse.Content;
                // A response with no content throws with a numbered code. Each check in this
                // method uses its own code, so a failure identifies which header or step was
                // rejected.
                if (httpContent == null)
                {
                    throw new ApiResponseException(
                        OAuthTwoErrorCode.None,
                        HttpStatusCode.InternalServerError,
                        "RealTimeMapGetMapLogFilePart-01",
                        "Missing stream content in response.");
                }

                var fileName = httpContent.Headers.ContentDisposition?.FileName;

                if (!string.IsNullOrWhiteSpace(fileName))
                {
                    fileName = HttpUtility.UrlDecode(fileName);
                }

                if (string.IsNullOrWhiteSpace(fileName))
                {
                    // this is a required processing step in our API
                    throw new ApiResponseException(
                        OAuthTwoErrorCode.None,
                        HttpStatusCode.InternalServerError,
                        "RealTimeMapGetMapLogFilePart-02",
                        "Missing stream content file name.");
                }

                Guid mlfIdAsGuid;
                // The content-disposition file name, URL-decoded, must parse as the MLF id that
                // was requested. A missing name, an unparsable name or a different id all throw.
                if (!Guid.TryParse(fileName, out mlfIdAsGuid) || mlfIdAsGuid != requestContract.MlfId)
                {
                    // the server must respond with the correct MLF ID.
                    throw new ApiResponseException(
                        OAuthTwoErrorCode.None,
                        HttpStatusCode.InternalServerError,
                        "RealTimeMapGetMapLogFilePart-03",
                        $"Content file name could not be parsed or does not match expected request contract MLF ID. {fileName} | {mlfIdAsGuid} != {requestContract.MlfId}.");
                }

                result.MlfId = mlfIdAsGuid;

                HttpContentHeaders contentHeaders = httpContent.Headers;

                string entityTag = null;
                if (httpResponse.Headers.TryGetValues("ETag", out var values))
                {
                    entityTag = values.EmptyIfNull().FirstOrDefault();
                }

                // The ETag must equal the requested MLF id, quoted and in braces format, for
                // example "\"{00000000-0000-0000-0000-000000000000}\"" for an all-zero id. The
                // comparison ignores case.
                var fileDataHashEtag = $"\"{mlfIdAsGuid:B}\"";
                if (string.IsNullOrWhiteSpace(entityTag) || !fileDataHashEtag.EqualsOrdinalIgnoreCase(entityTag))
                {
                    // this is a required processing step in our API
                    throw new ApiResponseException(
                        OAuthTwoErrorCode.None,
                        HttpStatusCode.InternalServerError,
                        "RealTimeMapGetMapLogFilePart-04",
                        $"Content entity tag header is not expected. {fileDataHashEtag} != {entityTag}.");
                }

                var contentRangeHeader = contentHeaders.ContentRange;
                if (contentRangeHeader == null || !"bytes".EqualsOrdinalIgnoreCase(contentRangeHeader.Unit))
                {
                    // this is a required processing step in our API
                    throw new ApiResponseException(
                        OAuthTwoErrorCode.None,
                        HttpStatusCode.InternalServerError,
                        "RealTimeMapGetMapLogFilePart-05",
                        $"Content range header is missing or has invalid units. bytes != {contentRangeHeader?.Unit}.");
                }

                // A missing From, To or Length becomes -1, so the range check below rejects it.
                var headerContentRangeFrom = contentRangeHeader.From ?? -1;
                var headerContentRangeTo = contentRangeHeader.To ?? -1;
                var headerContentRangeLength = contentRangeHeader.Length ?? -1;

                // this is a required processing step in our API
                if (headerContentRangeFrom < 0 || headerContentRangeTo < 0 || headerContentRangeTo < headerContentRangeFrom ||
                    headerContentRangeLength <= 0)
                {
                    throw new ApiResponseException(
                        OAuthTwoErrorCode.None,
                        HttpStatusCode.InternalServerError,
                        "RealTimeMapGetMapLogFilePart-06",
                        $"Content range header indicates invalid range. From:{headerContentRangeFrom} To:{headerContentRangeTo} Length:{headerContentRangeLength}.");
                }

                result.StartByteIndex = (ulong)headerContentRangeFrom;
                result.EndByteIndex = (ulong)headerContentRangeTo;
                result.TotalMlfSize = (ulong)headerContentRangeLength;

                // as defined at http://tools.ietf.org/html/rfc2616#section-3.12 - both from and to are inclusive and zero based.
                var expectedContentLength = headerContentRangeTo - headerContentRangeFrom + 1;

                // The expected logical range is built from the request, for example "packets=5-9"
                // for packets 5 through 9. The server must echo it exactly, ignoring case.
                var expectedLogicalContentRange = $"packets={requestContract.StartLogicalPacketId.ToInvariantString()}-{requestContract.EndLogicalPacketId.ToInvariantString()}";
                string returnedLogicalContentRange = null;

                // The logical range header is looked for first among the content headers. Only if
                // it is missing or blank there are the response headers checked.
                if (contentHeaders.TryGetValues("LogicalContent-Range", out values))
                {
                    returnedLogicalContentRange = values.EmptyIfNull().FirstOrDefault();
                }

                if (string.IsNullOrWhiteSpace(returnedLogicalContentRange) && httpResponse.Headers.TryGetValues("LogicalContent-Range", out values))
                {
                    returnedLogicalContentRange = values.EmptyIfNull().FirstOrDefault();
                }

                if (!expectedLogicalContentRange.EqualsOrdinalIgnoreCase(returnedLogicalContentRange))
                {
                    // this is a required processing step in our API
                    throw new ApiResponseException(
                        OAuthTwoErrorCode.None,
                        HttpStatusCode.InternalServerError,
                        "RealTimeMapGetMapLogFilePart-07",
                        $"Logical content range header is not expected. {expectedLogicalContentRange} != {returnedLogicalContentRange}.");
                }

                // The logical packet ids are copied from the request only after the server has
                // confirmed them above.
                result.StartLogicalPacketId = requestContract.StartLogicalPacketId;
                result.EndLogicalPacketId = requestContract.EndLogicalPacketId;

                // check the MD5 header as expected.
                Guid contentHash;
                var md5Bytes = contentHeaders.ContentMD5;

                // The Content-MD5 header must hold exactly 16 bytes. Those bytes are wrapped in a
                // Guid so they can be compared with the Guid-shaped hash computed after the copy.
                if (md5Bytes.GetSafeCount() == 16)
                {
                    contentHash = new Guid(md5Bytes);
                }
                else
                {
                    throw new ApiResponseException(
                        OAuthTwoErrorCode.None,
                        HttpStatusCode.InternalServerError,
                        "RealTimeMapGetMapLogFilePart-08",
                        $"Content MD5 hash is missing. Actual length of content hash bytes:{md5Bytes.GetSafeCount()}.");
                }

                // check the media type of the result.
                var mediaType = contentHeaders.ContentType?.MediaType;
                // Only the mlf-part media type is accepted. The check ignores case and rejects a
                // missing content type.
                if (!"application/vnd.braterel.mlf-part".EqualsOrdinalIgnoreCase(mediaType))
                {
                    throw new ApiResponseException(
                        OAuthTwoErrorCode.None,
                        HttpStatusCode.InternalServerError,
                        "RealTimeMapGetMapLogFilePart-09",
                        $"Stream content type is not expected. application/vnd.braterel.mlf-part != {mediaType}");
                }

                // check the byte[] content length is as expected.
                var contentLength = httpContent.Headers.ContentLength ?? -1;
                // A missing or zero Content-Length is rejected, and the declared length must match
                // the Content-Range span. This happens before the caller is asked for a stream.
                if (contentLength <= 0 || contentLength != expectedContentLength)
                {
                    throw new ApiResponseException(
                        OAuthTwoErrorCode.None,
                        HttpStatusCode.InternalServerError,
                        "RealTimeMapGetMapLogFilePart-10",
                        $"Stream content has invalid length:{contentLength}. Expected:{expectedContentLength}");
                }

                // align the stream from the received contract into a writeable stream as expected by the caller.
                var writeAbleStream = getStreamToWriteToFromContentLengthFunction(contentLength);
                Guard.IsNotNull(writeAbleStream, nameof(writeAbleStream));
                Guard.IsTrue(writeAbleStream.CanWrite, "writeAbleStream.CanWrite");
                Guard.IsTrue(writeAbleStream.CanSeek, "writeAbleStream.CanSeek");

                // The caller's stream may not start at position 0. Every length and hash check
                // below is therefore measured from this starting position.
                var startPosition = writeAbleStream.Position;

                // re-align the requestStream here. We cannot guarantee that the provided write stream will be at position 0.
                using (var readableStream = await httpContent.ReadAsStreamAsync())
                {
                    readableStream.CopyTo(writeAbleStream);
                }

                // The byte count actually copied is compared with the Content-Range span. This
                // catches a body that was truncated or padded.
                var streamCopyLength = writeAbleStream.Position - startPosition;
                if (streamCopyLength != expectedContentLength)
                {
                    throw new ApiResponseException(
                        OAuthTwoErrorCode.None,
                        HttpStatusCode.InternalServerError,
                        "RealTimeMapGetMapLogFilePart-11",
                        $"The length of the stream actually read differs from expected {expectedContentLength} != {streamCopyLength}.");
                }

                // The stream is rewound to where the copy began, so the hash covers exactly the
                // received bytes.
                writeAbleStream.Seek(startPosition, SeekOrigin.Begin);

                var calculatedContentHash = GuidGenerator.ComputeMd5HashFromSeekableStream(writeAbleStream);
                if (!calculatedContentHash.Equals(contentHash))
                {
                    throw new ApiResponseException(
                        OAuthTwoErrorCode.None,
                        HttpStatusCode.InternalServerError,
                        "RealTimeMapGetMapLogFilePart-12",
                        $"The MD5 hash of the stream differs from expected {contentHash} != {calculatedContentHash}.");
                }

                // The caller's stream is returned undisposed and remains the caller's
                // responsibility. Only the HTTP response and the content stream are disposed here.
                result.MlfStream = writeAbleStream;
            }

            return result;
        }

        /// <summary>
        /// Gets the diagnostic hello world contract async.
        /// </summary>
        /// <param name="apiManager">The API manager.</param>
        /// <param name="cancellationToken">The token.</param>
        /// <returns>The <see cref="Task{HelloWorldContract}"/>.</returns>
        public static Task<HelloWorldContract> GetHelloWorldContractAsync(this ISelnoRixApiManager apiManager, CancellationToken cancellationToken)
        {
            return apiManager.ExecuteApiRequestAsync<HelloWorldContract>("api/Diagnostic/HelloWorld", HttpMethod.Get, apiManager.EmptyContract, cancellationToken);
        }

        /// <summary>
        /// Gets the basic SMS maintenance status async.
        /// </summary>
        /// <param name="apiManager">The API manager.</param>
        /// <returns>The <see cref="Task{SmsMaintenanceStatusContract}"/>.</returns>
        public static Task<SmsMaintenanceStatusContract> GetSmsBasicMaintenanceStatusAsync([NotNull]this ISelnoRixApiManager apiManager)
        {
            return apiManager.GetSmsMaintenanceStatusAsync("SMS_Basic_1.0.0.0");
        }

        /// <summary>
        /// Gets the advanced SMS maintenance status async.
        /// </summary>
        /// <param name="apiManager">The API manager.</param>
        /// <returns>The <see cref="Task{SmsMaintenanceStatusContract}"/>.</returns>
        public static Task<SmsMaintenanceStatusContract> GetSmsAdvancedMaintenanceStatusAsync([NotNull]this ISelnoRixApiManager apiManager)
        {
            return apiManager.GetSmsMaintenanceStatusAsync("SMS_Advanced_1.0.0.0");
        }

        /// <summary>
        /// Gets the SMS maintenance status async.
        /// </summary>
        /// <param name="apiManager">The API manager.</param>
        /// <param name="smsVersion">The SMS version.</param>
        /// <returns>The <see cref="Task{SmsMaintenanceStatusContract}"/>.</returns>
        public static Task<SmsMaintenanceStatusContract> GetSmsMaintenanceStatusAsync([NotNull]this ISelnoRixApiManager apiManager, string smsVersion)
        {
            var endPoint = "api/Account/SmsMaintenanceStatus";
            // The version is trimmed first. A blank version leaves the query string off entirely,
            // and a non-blank one is URL-encoded.
            smsVersion = smsVersion.SafeTrim();

            if (!string.IsNullOrWhiteSpace(smsVersion))
            {
                endPoint = endPoint + "?smsVersion=" + HttpUtility.UrlEncode(smsVersion);
            }

            return apiManager.ExecuteApiRequestAsync<SmsMaintenanceStatusContract>(endPoint, HttpMethod.Get, apiManager.EmptyContract);
        }
    }
}
