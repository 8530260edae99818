/*
 * Pins down each guard's exception type and its boundary behaviour. Record.Exception captures
 * whatever a guard throws, and Assert.IsType demands the exact type, so a guard that threw a
 * derived or base exception would fail its row.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BrateRel.Shared.Core;
using Xunit;

namespace LanvoTro.Tests.Core;

public class GuardTests
{
    /// <summary>
    /// A blank string reports ArgumentNullException, while an empty string passed to
    /// GetNonEmptyValueOrThrow reports ArgumentOutOfRangeException.
    /// </summary>
    public static TheoryData<Type, Action> Failures => new()
    {
        { typeof(ArgumentNullException), () => Guard.IsNotNullOrWhiteSpace(" ") },
        { typeof(ArgumentOutOfRangeException), () => "".GetNonEmptyValueOrThrow("v") },
        { typeof(ArgumentNullException), () => ((int?)null).GetValueOrThrow("v") },
        { typeof(ArgumentException), () => ((object)5).Is<string>("v") },
        { typeof(ArgumentOutOfRangeException), () => Guard.IsNotNullOrEmpty((ICollection<int>)new List<int>(), "v") },
        { typeof(ArgumentOutOfRangeException), () => Guard.IsNotDefault(Guid.Empty, "v") },
        { typeof(ArgumentOutOfRangeException), () => Guard.IsNotInfinityOrNaN(double.NaN, "v") },
        { typeof(ArgumentOutOfRangeException), () => Guard.IsASCII("caf\u00e9", "v") },
        { typeof(ArgumentOutOfRangeException), () => Guard.AreEqual(1.0, 1.2, 0.1, "v") },
        { typeof(InvalidOperationException), () => true.IsFalse() },
        { typeof(ArgumentException), () => Guard.IsNotNullOrClosed(Closed(), "v") },
    };

    /// <summary>
    /// Returns a disposed stream, which IsNotNullOrClosed rejects with ArgumentException.
    /// </summary>
    private static Stream Closed() { var stream = new MemoryStream(); stream.Dispose(); return stream; }

    [Theory]
    [MemberData(nameof(Failures))]
    public void Each_guard_throws_its_own_exception_type(Type expected, Action check)
    {
        Assert.IsType(expected, Record.Exception(check));
    }

    /// <summary>
    /// Each pair tests one side of a bound. IsGreaterThan is strict, while IsGreaterThanOrEqualTo
    /// and IsWithinInclusiveRange include their ends. AreEqual passes 1.05 against 1.0 with a
    /// tolerance of 0.1, and a null string counts as ASCII.
    /// </summary>
    public static TheoryData<Action, bool> Bounds => new()
    {
        { () => Guard.IsGreaterThan(5, 5), false }, { () => Guard.IsGreaterThan(6, 5), true },
        { () => Guard.IsGreaterThanOrEqualTo(4, 5), false }, { () => Guard.IsGreaterThanOrEqualTo(5, 5), true },
        { () => Guard.IsWithinInclusiveRange(0, 1, 10), false }, { () => Guard.IsWithinInclusiveRange(1, 1, 10), true },
        { () => Guard.IsWithinInclusiveRange(11, 1, 10), false }, { () => Guard.IsWithinInclusiveRange(10, 1, 10), true },
        { () => Guard.AreEqual(1.0, 1.05, 0.1, "v"), true }, { () => Guard.IsASCII(null, "v"), true },
    };

    [Theory]
    [MemberData(nameof(Bounds))]
    public void Bounds_are_strict_or_inclusive_as_named(Action check, bool passes)
    {
        Assert.Equal(passes, Record.Exception(check) == null);
    }

    [Fact]
    public void Inverted_range_blames_minValue_and_message_names_the_caller()
    {
        // With min 10 above max 1, the range itself is blamed through the minValue parameter name.
        Assert.Equal("minValue", Assert.Throws<ArgumentOutOfRangeException>(() => Guard.IsWithinInclusiveRange(5, 10, 1)).ParamName);
        // The message is formatted from the arguments, then "--Caller: " and the calling member's
        // name are appended.
        Assert.StartsWith("bad 7--Caller: Inverted_range", Assert.Throws<InvalidOperationException>(() => Guard.IsTrue(false, "bad {0}", 7)).Message);
        Assert.Equal(3, ((int?)3).GetValueOrThrow("v"));
    }
}
