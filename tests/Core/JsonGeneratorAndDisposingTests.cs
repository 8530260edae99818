/*
 * Tests shared core helpers through their public calls: JSON converters attached by attribute to a
 * sample type, Guid, id and hash generators, and disposal wrappers. Each test builds its own
 * inputs, so the tests share no state. The disposal test gives every Probe the same log list, and
 * the order of names in that list shows the order of the dispose calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrateRel.Shared.Core;
using BrateRel.Shared.Core.IO;
using BrateRel.Shared.Core.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Xunit;

namespace LanvoTro.Tests.Core;

public class JsonGeneratorAndDisposingTests
{
    /// <summary>
    /// The converter on the enum type writes names. Safe and Plain put their own converter
    /// attributes on the property, so Safe still comes out as a name, while Plain comes out as a
    /// number in the expected JSON.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum Shade { None, Red, Blue }

    public sealed class Sample
    {
        [JsonConverter(typeof(DoubleExponentConverter))] public double? Value { get; set; }
        /// <summary>
        /// Starts as Blue, so JSON that leaves Safe out keeps Blue. The theory below also expects
        /// an unknown name such as "Purple" to leave Blue in place.
        /// </summary>
        [JsonConverter(typeof(SafeStringEnumConverter))] public Shade Safe { get; set; } = Shade.Blue;
        /// <summary>
        /// Has no initializer, so Plain starts at None. The first test expects it to be written as
        /// 1, because Red is the second member of Shade.
        /// </summary>
        [JsonConverter(typeof(ForceDefaultConverter))] public Shade Plain { get; set; }
    }

    /// <summary>
    /// Logs its name before it can throw, so the log shows that Dispose reached a member even when
    /// that member's dispose fails.
    /// </summary>
    private sealed class Probe(List<string> log, string name) : Disposable
    {
        protected override void DisposeManagedResources()
        {
            log.Add(name);
            if (name == "bad") throw new InvalidOperationException();
        }
    }

    [Fact]
    public void Converters_write_exponent_text_and_force_default_handling()
    {
        var json = JsonConvert.SerializeObject(new Sample { Value = 1.5, Plain = Shade.Red });
        var back = JsonConvert.DeserializeObject<Sample>(json);

        // Value 1.5 is written as a string with sixteen significant digits and a signed
        // three-digit exponent. Safe keeps its default, Blue, and Plain, which was set to Red,
        // appears as 1.
        Assert.Equal("{\"Value\":\"1.500000000000000E+000\",\"Safe\":\"Blue\",\"Plain\":1}", json);
        Assert.True(back.Value == 1.5 && back.Plain == Shade.Red);
        // JSON that gives Value as a bare number and leaves Plain out must raise
        // InvalidOperationException instead of giving back a Sample.
        Assert.Throws<InvalidOperationException>(() => JsonConvert.DeserializeObject<Sample>("{\"Value\":1.5}"));
    }

    [Theory]
    [InlineData("{\"Value\":\"abc\"}", double.NaN, Shade.Blue)]
    [InlineData("{\"Value\":null,\"Safe\":\"Purple\"}", null, Shade.Blue)]
    [InlineData("{\"Safe\":\"red\"}", null, Shade.Red)]
    public void Converter_edge_cases(string json, double? value, Shade safe)
    {
        var sample = JsonConvert.DeserializeObject<Sample>(json);

        Assert.Equal(value, sample.Value);
        Assert.Equal(safe, sample.Safe);
    }

    [Fact]
    public void Generators_make_stable_hashes_and_fresh_ids()
    {
        var hashed = "lanvotro".ToGuid();
        // Position 2 is set before hashing so that the check on the next lines can confirm the
        // hash helper leaves the stream where it found it.
        var stream = new MemoryStream(new byte[] { 1, 2, 3 }) { Position = 2 };
        long first = ObjectIdGenerator.ObjectId, second = ObjectIdGenerator.ObjectId;
        var code = WordSafeCodeGenerator.GetRandomCode();

        // Version 3 is the name-based, MD5-hashed UUID version, so hashing the same string twice
        // gives the same Guid.
        Assert.Equal(3, hashed.GetVersion());
        Assert.True("lanvotro".ToCustomGuid().IsCustomGuid() && !hashed.IsCustomGuid());
        Assert.Equal(hashed, GuidGenerator.GetGuidFromBase64UrlString(hashed.ConvertToBase64UrlString()));
        Assert.False(GuidGenerator.TryGetGuidFromBase64("notbase64", out _));
        // Twenty-six characters of five bits each hold 130 bits, which is enough for the Guid's
        // 128 bits.
        Assert.Matches("^[abcdefgh1jk2mn0pqr5tuvwxyz346789]{26}$", hashed.ConvertToBase32());
        Assert.Equal(new Guid("04030201-0201-0403-0102-030401020304"), 0x04030201u.ConvertToGuid());
        Assert.NotEqual(Guid.Empty, stream.ComputeMd5HashFromSeekableStream());
        Assert.Equal(2, stream.Position);
        // Each read of ObjectId gives a new value below -100, and the second read is lower than
        // the first.
        Assert.True(first < -100 && second < first);
        Assert.Matches("^[23456789CFGHJMPQRVWXcfghjmpqrvwx]{8}$", code);
        // No character may appear more than twice in the eight-character code.
        Assert.All(code.GroupBy(c => c), g => Assert.True(g.Count() <= 2));
    }

    [Fact]
    public void Disposing_wrappers_dispose_once_in_order_despite_failures()
    {
        var log = new List<string>();
        // forward disposes its members in registration order and runs the one given to
        // RegisterLastDisposable at the end. reverse is built with true and disposes in reverse
        // order, which is why its part of the log reads "y", "x".
        var forward = new DisposableWrapper();
        forward.RegisterLastDisposable(new Probe(log, "last"));
        forward.RegisterDisposable(new Probe(log, "bad"));
        forward.RegisterDisposableThreadSafe(new Probe(log, "b"));
        var reverse = new DisposableWrapper(true);
        reverse.RegisterDisposable(new Probe(log, "x"));
        reverse.RegisterDisposable(new Probe(log, "y"));
        var kept = new MemoryStream();
        var named = new NamedStreamData(kept, "a.txt");
        named.StreamWasHandedOff();
        var owned = new MemoryStream();

        forward.Dispose();
        reverse.Dispose();
        // The second Dispose adds nothing to the log, so each member is disposed only once.
        forward.Dispose();
        named.Dispose();
        new NamedStreamData(owned, "b.txt").Dispose();

        // "bad" throws, yet "b" and "last" still follow it, so one failing member does not stop
        // the members after it.
        Assert.Equal(new[] { "bad", "b", "last", "y", "x" }, log);
        Assert.Throws<ObjectDisposedException>(() => forward.RegisterDisposable(kept));
        // A wrapper built with true refuses RegisterLastDisposable.
        Assert.Throws<InvalidOperationException>(() => new DisposableWrapper(true).RegisterLastDisposable(kept));
        // kept stays readable because StreamWasHandedOff was called before Dispose. owned is
        // closed along with the NamedStreamData that held it.
        Assert.True(kept.CanRead && !owned.CanRead);
        // A file name without an extension is rejected when the object is constructed.
        Assert.Throws<InvalidOperationException>(() => new NamedStreamData(kept, "noextension"));
    }
}
