/*
 * Tests the encryption utility, the binary writer and reader extensions, and the stream helpers.
 * Encryption is keyed by a Guid and a salt, and the first byte of the decoded output marks the
 * format. The binary test writes values in one order and reads them back in the same order from
 * the start of the stream.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using BrateRel.Shared.Core;
using BrateRel.Shared.Core.Cryptography;
using BrateRel.Shared.Core.IO;
using Xunit;

namespace LanvoTro.Tests.Core;

public class IoAndCryptoTests
{
    private static readonly Guid Id = new("5d0c6f0e-6a43-4b7e-9a55-0b6c2f4e1a01");
    /// <summary>
    /// 3000 bytes whose values repeat every 256.
    /// </summary>
    private static readonly byte[] Data = Enumerable.Range(0, 3000).Select(i => (byte)i).ToArray();

    /// <summary>
    /// Per the data rows, one copy of the text gives a first byte of 0x01 and twenty copies give
    /// 0x33, matching the plain and compressed cases in the test's name.
    /// </summary>
    [Theory]
    [InlineData(1, 0x01)]
    [InlineData(20, 0x33)]
    public void EncryptionUtility_round_trips_plain_and_compressed(int repeats, byte version)
    {
        var text = string.Concat(Enumerable.Repeat("text to deflate ", repeats));
        var utility = new EncryptionUtility();
        var sealedText = utility.EncryptDataWithCompression(text, Id, "salt");

        Assert.Equal(version, Convert.FromBase64String(sealedText)[0]);
        // Encrypting the same text twice gives different output, yet both results decrypt.
        Assert.NotEqual(sealedText, utility.EncryptDataWithCompression(text, Id, "salt"));
        Assert.Equal(text, utility.DecryptData(sealedText, Id, "salt"));
    }

    [Fact]
    public void EncryptionUtility_edge_cases()
    {
        var utility = new EncryptionUtility();
        // A short buffer of zeros that decrypts to null instead of throwing.
        var truncated = Convert.ToBase64String(new byte[1 + 16 + 5]);

        // Blank input encrypts to null.
        Assert.Null(utility.EncryptData(" ", Id, "s"));
        Assert.Null(utility.DecryptData(truncated, Id, "s"));
        Assert.Throws<ArgumentOutOfRangeException>(() => utility.EncryptData("x", Guid.Empty, "s"));
        Assert.Throws<ArgumentNullException>(() => utility.DecryptData("x", Id, ""));
        // The hash depends only on the text and the Guid, so equal inputs give equal hashes.
        Assert.Equal(utility.Create256BitHash("h", Id), utility.Create256BitHash("h", Id));
        Assert.NotEqual(utility.Create256BitHash("h", Id), utility.Create256BitHash("h", Guid.NewGuid()));
    }

    [Fact]
    public void Binary_writer_and_reader_round_trip()
    {
        var stream = new MemoryStream();
        var writer = new BinaryWriter(stream);
        var when = new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc);
        // This Write overload pairs with ReadIsoDateTimeString below.
        writer.Write(when);
        writer.WriteNullableTicks(when);
        // A blank string reads back as null.
        writer.WriteSafeString(" ");
        writer.WriteNullableGuid(Id);
        writer.WriteNullableLong(null);
        writer.WriteItemList(new[] { 3, 4 }, (w, i) => w.Write(i));
        stream.Position = 0;
        var reader = new BinaryReader(stream);

        Assert.Equal(when, reader.ReadIsoDateTimeString());
        // Ticks are read back with UTC kind.
        Assert.Equal(DateTimeKind.Utc, reader.ReadNullDateTimeTicks().Value.Kind);
        Assert.Null(reader.ReadSafeString());
        Assert.Equal(Id, reader.ReadNullableGuid());
        Assert.Null(reader.ReadNullableLong());
        Assert.Equal(new[] { 3, 4 }, reader.ReadItemList(r => r.ReadInt32()));
        // A Guid needs 16 bytes, so an 8-byte buffer is refused.
        Assert.Throws<ArgumentOutOfRangeException>(() => reader.ReadGuid(new byte[8]));
    }

    [Fact]
    public void Stream_helpers_copy_part_and_spill_to_a_temporary_directory()
    {
        var source = new MemoryStream(Data);
        var part = new MemoryStream();
        // Copies the first 2500 bytes of the source.
        source.CopyToPartial(part, 2500, 1024);
        var packed = new MemoryStream();
        // leaveOpen is true, which keeps packed usable after the deflate stream is disposed.
        using (var zip = new DeflateStream(packed, CompressionLevel.Fastest, true)) zip.Write(Data);
        packed.Position = 0;
        var root = new TemporaryDirectory(Path.GetTempPath());
        // With 3000 bytes against a size of 10, the seekable copy is stored in a new subdirectory
        // of the temporary root, as the directory check below shows.
        var seekable = DisposingStreamWrapper.GetSeekableStream(new DeflateStream(packed, CompressionMode.Decompress), 10, root.TemporaryPath);
        var copy = new MemoryStream();
        seekable.CopyTo(copy);

        Assert.Equal(Data.Take(2500), part.ToArray());
        // The source now sits 2500 bytes in with 500 bytes left, and asking for 1000 throws.
        Assert.Throws<ArgumentOutOfRangeException>(() => source.CopyToPartial(part, 1000));
        Assert.Equal(Data, copy.ToArray());
        Assert.Single(root.Directory.GetDirectories());
        // Disposing the seekable stream removes its subdirectory.
        seekable.Dispose();
        Assert.Empty(root.Directory.GetDirectories());
        root.Dispose();
        // Disposing the root deletes the root path as well.
        Assert.False(Directory.Exists(root.TemporaryPath));
    }
}
