// Stands in for the SelnoRix web platform server: its file areas (FileRelay, CloudSync, DisplaySync) with uploads, listing, metadata, download and processing status, and the real-time map's file parts.
namespace SelnoRixServer
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Net;
    using System.Security.Cryptography;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Builder;
    using Microsoft.AspNetCore.Http;
    using Microsoft.Net.Http.Headers;
    using SelnoRix.WebPlatform.Services.Contracts;
    using SelnoRix.WebPlatform.Services.Contracts.DisplaySync;
    using SelnoRix.WebPlatform.Services.Contracts.Errors;
    using SelnoRix.WebPlatform.Services.Contracts.FileRelay;
    using Newtonsoft.Json;

    /// <summary>
    /// Files are kept in memory per user and area, named as uploaded; an upload of a name the area
    /// already holds is refused (409) unless it asks to overwrite (PUT). A collection is kept as
    /// one zip of its files; a resumable upload as its blocks put together in order.
    /// </summary>
    public static partial class SelnoRixServerHost
    {
        private const string DOWNLOAD_PATH = "api/FileRelay/Download";

        private static void MapFileAreas(WebApplication app, ServerState state)
        {
            foreach (var area in new[] { "FileRelay", "CloudSync", "DisplaySync" })
            {
                MapApi(app, state, "POST,PUT", $"api/{area}/Upload", (ctx, s, grant) => UploadAsync(ctx, s, grant, area));
            }

            // CloudSync's resumable uploads go through FileRelay's routes, as the client sends them.
            foreach (var area in new[] { "FileRelay", "DisplaySync" })
            {
                MapApi(app, state, "POST,PUT", $"api/{area}/BeginUpload", (ctx, s, grant) => BeginUploadAsync(ctx, s, grant, area));
                MapApi(app, state, "POST", $"api/{area}/PartialUpload", PartialUploadAsync);
                MapApi(app, state, "POST", $"api/{area}/FinalizeUpload", FinalizeUploadAsync);
            }

            MapApi(app, state, "GET", "api/FileRelay/AllowedFileTypes", (ctx, s, grant) =>
                ReplyAsync(ctx, grant.User.AllowedFileTypes, $"ALLOWED FILE TYPES user={grant.User.UserName}"));
            MapApi(app, state, "GET", "api/FileRelay/Listing", ListingAsync);
            MapApi(app, state, "GET", "api/FileRelay/DownloadMetadata", DownloadMetadataAsync);
            MapApi(app, state, "GET,HEAD", DOWNLOAD_PATH, DownloadAsync);
            MapApi(app, state, "POST", "api/FileRelay/FileProcessingStatus", ProcessingStatusAsync);
            MapApi(app, state, "GET", "api/RealTimeMap/MlfFilePart", MlfFilePartAsync);
        }

        /// <summary>
        /// A single or collection upload: multipart form fields of DirectFileUploadContract, its
        /// metadata as the JSON part "fileMetadata", and the file parts "fileName" (names URL encoded).
        /// </summary>
        private static async Task UploadAsync(HttpContext ctx, ServerState state, Grant grant, string area)
        {
            var form = ctx.Request.HasFormContentType ? await ctx.Request.ReadFormAsync() : null;
            var files = form?.Files.GetFiles("fileName");
            if (files == null || files.Count == 0)
            {
                await ErrorAsync(ctx, 400, OAuthTwoErrorCode.InvalidRequest, "The upload must be multipart form data with a file part named fileName.");
                return;
            }

            string metadata = form["fileMetadata"];
            var upload = new DirectFileUploadContract
            {
                FileType = form["fileType"],
                FileSource = form["fileSource"],
                Version = form["version"],
                Description = form["description"],
                FileCollectionName = form["fileCollectionName"],
                UniqueId = Guid.TryParse((string)form["uniqueId"], out var uniqueId) ? uniqueId : (Guid?)null,
                MetadataContract = string.IsNullOrEmpty(metadata) ? null : JsonConvert.DeserializeObject<FileMetadataContract>(metadata)
            };
            var name = upload.FileCollectionName ?? WebUtility.UrlDecode(files[0].FileName);
            if (!await CheckOverwriteAsync(ctx, state, grant, area, name))
            {
                return;
            }

            using (var content = new MemoryStream())
            {
                if (upload.FileCollectionName == null)
                {
                    await files[0].CopyToAsync(content);
                }
                else
                {
                    using (var zip = new ZipArchive(content, ZipArchiveMode.Create, true))
                    {
                        foreach (var file in files)
                        {
                            using (var entry = zip.CreateEntry(WebUtility.UrlDecode(file.FileName)).Open())
                            {
                                await file.CopyToAsync(entry);
                            }
                        }
                    }
                }

                var contentType = upload.FileCollectionName == null ? files[0].ContentType : "application/zip";
                var info = Store(state, grant.User, area, upload, name, contentType, content.ToArray());
                await WriteAsync(ctx, 200, new StandardContract<FileInformationContract> { Data = info });
            }
        }

        /// <summary>False after a 409 reply when the area holds the name and the request (not a PUT) does not overwrite.</summary>
        private static async Task<bool> CheckOverwriteAsync(HttpContext ctx, ServerState state, Grant grant, string area, string name)
        {
            if (HttpMethods.IsPut(ctx.Request.Method) || FindByName(state.For(grant.User), area, name) == null)
            {
                return true;
            }

            Console.WriteLine(Invariant($"UPLOAD REFUSED user={grant.User.UserName} area={area} file=\"{name}\" exists"));
            await ErrorAsync(ctx, 409, OAuthTwoErrorCode.InvalidRequest, $"{area} already holds {name}; upload with overwrite to replace it.");
            return false;
        }

        private static StoredFile FindByName(UserData data, string area, string name)
        {
            return data.Files.Values.FirstOrDefault(f => f.Area == area && string.Equals(f.Info.FileName, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Keeps the file (an overwrite keeps the file's id and upload date) and prints its line.</summary>
        private static FileInformationContract Store(ServerState state, UserEntry user, string area, DirectFileUploadContract upload, string name, string contentType, byte[] content)
        {
            var data = state.For(user);
            var existing = FindByName(data, area, name);
            var id = existing?.Id ?? upload.UniqueId ?? Guid.NewGuid();
            var now = DateTime.UtcNow;
            var info = new FileInformationContract
            {
                FileName = name,
                FileType = upload.FileType,
                FileSource = upload.FileSource,
                FileVersion = upload.Version,
                UniqueId = id.ToString().ToUpperInvariant(),
                Description = upload.Description,
                UploadDate = existing?.Info.UploadDate ?? now,
                ModifiedDate = now,
                Size = content.Length,
                StorageSize = content.Length,
                DownloadUrl = $"./{DOWNLOAD_PATH}?fileId={id}",
                Md5Hash = new Guid(MD5.HashData(content)),
                Metadata = upload.MetadataContract
            };
            data.Files[id] = new StoredFile { Id = id, Area = area, ContentType = contentType, Content = content, Info = info };
            Console.WriteLine(Invariant($"FILE STORED user={user.UserName} area={area} file=\"{name}\" id={id} size={content.Length} type={info.FileType} replaced={existing != null}"));
            return info;
        }

        private static async Task BeginUploadAsync(HttpContext ctx, ServerState state, Grant grant, string area)
        {
            var contract = await ReadContractAsync<ResumeFileUploadContract>(ctx);
            if (contract == null || !await CheckOverwriteAsync(ctx, state, grant, area, contract.FileName))
            {
                return;
            }

            var token = ServerState.NewToken();
            state.Uploads[token] = new PendingUpload { UserName = grant.User.UserName, Area = area, Contract = contract };
            await ReplyAsync(ctx, new ResumeFileUploadResponseContract { ExchangeToken = token },
                $"BEGIN UPLOAD user={grant.User.UserName} area={area} file=\"{contract.FileName}\" size={contract.FileSize}");
        }

        /// <summary>The user's pending upload for the exchange token, or a 404 reply and null.</summary>
        private static async Task<PendingUpload> FindUploadAsync(HttpContext ctx, ServerState state, Grant grant, string token)
        {
            if (token != null && state.Uploads.TryGetValue(token, out var upload) && upload.UserName == grant.User.UserName)
            {
                return upload;
            }

            Console.WriteLine(Invariant($"UPLOAD NOT FOUND user={grant.User.UserName} path={ctx.Request.Path}"));
            await ErrorAsync(ctx, 404, OAuthTwoErrorCode.InvalidRequest, "The exchange token names no upload in progress.");
            return null;
        }

        /// <summary>One block: multipart fields exchangeToken and offsetIndex, and the block as the file part fileName.</summary>
        private static async Task PartialUploadAsync(HttpContext ctx, ServerState state, Grant grant)
        {
            var form = ctx.Request.HasFormContentType ? await ctx.Request.ReadFormAsync() : null;
            var upload = await FindUploadAsync(ctx, state, grant, form == null ? null : (string)form["exchangeToken"]);
            if (upload == null)
            {
                return;
            }

            var file = form.Files.GetFile("fileName");
            if (file == null || !long.TryParse((string)form["offsetIndex"], NumberStyles.None, CultureInfo.InvariantCulture, out var offset))
            {
                await ErrorAsync(ctx, 400, OAuthTwoErrorCode.InvalidRequest, "A block needs its offsetIndex and its bytes as the file part fileName.");
                return;
            }

            using (var block = new MemoryStream())
            {
                await file.CopyToAsync(block);
                upload.Blocks[offset] = block.ToArray();
            }

            await ReplyAsync(ctx, new FileUploadBlockContract { OffsetIndex = offset, Length = file.Length, Name = file.FileName },
                $"PARTIAL UPLOAD user={grant.User.UserName} area={upload.Area} file=\"{upload.Contract.FileName}\" offset={offset} length={file.Length}");
        }

        /// <summary>
        /// Puts the blocks together in order and stores the file; gaps (and a shortfall against the
        /// declared file size) are answered 409 with the missing blocks, which the client sends again.
        /// </summary>
        private static async Task FinalizeUploadAsync(HttpContext ctx, ServerState state, Grant grant)
        {
            var form = ctx.Request.HasFormContentType ? await ctx.Request.ReadFormAsync() : null;
            var token = form == null ? null : (string)form["exchangeToken"];
            var upload = await FindUploadAsync(ctx, state, grant, token);
            if (upload == null)
            {
                return;
            }

            var blocks = upload.Blocks.OrderBy(b => b.Key).ToList();
            var missing = new List<FileUploadBlockContract>();
            long end = 0;
            foreach (var block in blocks)
            {
                if (block.Key > end)
                {
                    missing.Add(new FileUploadBlockContract { OffsetIndex = end, Length = block.Key - end });
                }

                end = Math.Max(end, block.Key + block.Value.Length);
            }

            if (upload.Contract.FileSize > end)
            {
                missing.Add(new FileUploadBlockContract { OffsetIndex = end, Length = upload.Contract.FileSize - end });
            }

            if (missing.Count > 0)
            {
                Console.WriteLine(Invariant($"FINALIZE UPLOAD user={grant.User.UserName} file=\"{upload.Contract.FileName}\" missing={missing.Count} blocks"));
                await WriteAsync(ctx, 409, new StandardContract<ResumeFileUploadResponseContract>
                {
                    Data = new ResumeFileUploadResponseContract { ExchangeToken = token, MissingBlocks = missing }
                });
                return;
            }

            var content = new byte[end];
            foreach (var block in blocks)
            {
                block.Value.CopyTo(content, block.Key);
            }

            state.Uploads.TryRemove(token, out _);
            var info = Store(state, grant.User, upload.Area, new DirectFileUploadContract(upload.Contract), upload.Contract.FileName, "application/octet-stream", content);
            await WriteAsync(ctx, 200, new StandardContract<FileInformationContract> { Data = info });
        }

        /// <summary>The user's FileRelay files that the search contract (sent as the query) selects; the stand-in has no shared files.</summary>
        private static async Task ListingAsync(HttpContext ctx, ServerState state, Grant grant)
        {
            var search = await ReadContractAsync<FileRelaySearchContract>(ctx);
            if (search == null)
            {
                return;
            }

            var files = state.For(grant.User).Files.Values
                .Where(f => f.Area == "FileRelay" && search.FileShareSearchType <= FileRelayFileShareSearchType.All)
                .Where(f => search.UniqueId == Guid.Empty || f.Id == search.UniqueId)
                .Select(f => f.Info)
                .Where(f => Matches(search.FileType, f.FileType) && Matches(search.FileName, f.FileName) && Matches(search.FileVersion, f.FileVersion))
                .Where(f => (search.UploadPriorDate == default || f.UploadDate < search.UploadPriorDate)
                    && (search.UploadAfterDate == default || f.UploadDate > search.UploadAfterDate))
                .OrderBy(f => f.UploadDate)
                .ToList();
            Console.WriteLine(Invariant($"FILE LISTING user={grant.User.UserName} shares={search.FileShareSearchType} type={search.FileType ?? "-"} name={search.FileName ?? "-"} found={files.Count}"));
            await WriteAsync(ctx, 200, new FileRelayListingContract { Files = files });
        }

        private static bool Matches(string wanted, string value)
        {
            return string.IsNullOrEmpty(wanted) || string.Equals(wanted, value, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The user's file with the given id, or a 404 reply and null.</summary>
        private static async Task<StoredFile> FindFileAsync(HttpContext ctx, ServerState state, Grant grant, string fileId)
        {
            if (Guid.TryParse(fileId, out var id) && state.For(grant.User).Files.TryGetValue(id, out var file))
            {
                return file;
            }

            Console.WriteLine(Invariant($"FILE NOT FOUND user={grant.User.UserName} path={ctx.Request.Path} id={fileId ?? "-"}"));
            await ErrorAsync(ctx, 404, OAuthTwoErrorCode.InvalidRequest, $"There is no file {fileId}.");
            return null;
        }

        private static async Task DownloadMetadataAsync(HttpContext ctx, ServerState state, Grant grant)
        {
            var file = await FindFileAsync(ctx, state, grant, ctx.Request.Query["fileId"]);
            if (file != null)
            {
                await ReplyAsync(ctx, file.Info.Metadata ?? new FileMetadataContract { Tags = new List<MetadataTagContract>() },
                    $"FILE METADATA user={grant.User.UserName} file=\"{file.Info.FileName}\" id={file.Id}");
            }
        }

        /// <summary>
        /// The file's bytes; HEAD gives its size (SelnoRixFileSize), ETag and Accept-Ranges, and a
        /// Range request gets that range, as the client's chunked download asks.
        /// </summary>
        private static async Task DownloadAsync(HttpContext ctx, ServerState state, Grant grant)
        {
            var file = await FindFileAsync(ctx, state, grant, ctx.Request.Query["fileId"]);
            if (file == null)
            {
                return;
            }

            Console.WriteLine(Invariant($"FILE DOWNLOAD user={grant.User.UserName} {ctx.Request.Method} file=\"{file.Info.FileName}\" id={file.Id} range={(string)ctx.Request.Headers.Range ?? "-"}"));
            ctx.Response.Headers["SelnoRixFileSize"] = file.Content.Length.ToString(CultureInfo.InvariantCulture);
            await Results.Bytes(file.Content, file.ContentType, file.Info.FileName, true, null, new EntityTagHeaderValue($"\"{file.Info.Md5Hash:N}\"")).ExecuteAsync(ctx);
        }

        private static async Task ProcessingStatusAsync(HttpContext ctx, ServerState state, Grant grant)
        {
            var request = await ReadContractAsync<FileProcessingStatusRequestContract>(ctx);
            if (request == null)
            {
                return;
            }

            // The stand-in processes nothing: a stored file is NoProcessing, any other NotFound.
            var status = state.For(grant.User).Files.ContainsKey(request.UniqueId) ? FileProcessingStatusConstants.NO_PROCESSING : FileProcessingStatusConstants.NOT_FOUND;
            await ReplyAsync(ctx, new FileProcessingStatusResponseContract { UniqueId = request.UniqueId, FileType = request.FileType, Status = status },
                $"FILE PROCESSING STATUS user={grant.User.UserName} id={request.UniqueId} status={status}");
        }

        /// <summary>
        /// A map log file part: the stored file whose id is the MLF id, whole, with the headers the
        /// client checks (file name and ETag from the MLF id, byte and packet ranges, Content-MD5).
        /// </summary>
        private static async Task MlfFilePartAsync(HttpContext ctx, ServerState state, Grant grant)
        {
            var request = await ReadContractAsync<MlfFilePartRequestContract>(ctx);
            var file = request == null ? null : await FindFileAsync(ctx, state, grant, request.MlfId.ToString());
            if (file == null)
            {
                return;
            }

            var length = file.Content.Length;
            Console.WriteLine(Invariant($"MLF FILE PART user={grant.User.UserName} mlf={request.MlfId} packets={request.StartLogicalPacketId}-{request.EndLogicalPacketId} bytes={length}"));
            ctx.Response.ContentType = "application/vnd.braterel.mlf-part";
            ctx.Response.ContentLength = length;
            ctx.Response.Headers.ETag = $"\"{request.MlfId:B}\"";
            ctx.Response.Headers.ContentDisposition = $"attachment; filename={request.MlfId}";
            ctx.Response.Headers.ContentRange = Invariant($"bytes 0-{length - 1}/{length}");
            ctx.Response.Headers["LogicalContent-Range"] = Invariant($"packets={request.StartLogicalPacketId}-{request.EndLogicalPacketId}");
            ctx.Response.Headers["Content-MD5"] = Convert.ToBase64String(file.Info.Md5Hash.ToByteArray());
            await ctx.Response.Body.WriteAsync(file.Content);
        }
    }
}
