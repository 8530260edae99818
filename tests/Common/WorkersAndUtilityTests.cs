/*
 * Exercises the shared worker-thread, thread-safe flag and value, concurrency-retry, time zone,
 * Base64Url, CSV, key-generation, service-registration and exception-log helpers through their
 * public or protected surface. Two private subclasses expose protected members: Manager surfaces
 * the retry wrappers and office-time conversion, and CountingWorker loops on a stop flag. Each
 * test builds its own instances, so no state is shared between tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BrateRel.Common;
using BrateRel.Common.Cryptography;
using BrateRel.Common.Exceptions;
using BrateRel.Common.Logging;
using BrateRel.Common.Services;
using BrateRel.Common.Services.TimeZone;
using BrateRel.Common.Threading;
using BrateRel.Common.Utility;
using BrateRel.Shared.Core;
using BrateRel.Shared.Core.Threading;
using log4net;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace LanvoTro.Tests.Common
{
    public class WorkersAndUtilityTests
    {
        /// <summary>
        /// Subclass that makes the protected retry helpers callable; the retry limit is given in
        /// milliseconds so tests can pass small limits.
        /// </summary>
        private sealed class Manager : BaseTimeZoneHelper
        {
            protected override ILog Log { get; } = LogManager.GetLogger(typeof(Manager));
            public void Retry(Action work, ConcurrencyException.ConcurrencyErrorType on, int maxMs = 5000) => DoWorkWithRetryAroundConcurrency(work, on, TimeSpan.FromMilliseconds(maxMs));
            public Task<int> RetryAsync(Func<Task<int>> work, CancellationToken token) => DoWorkWithRetryAroundConcurrencyAsync(work, token);
        }

        private sealed class CountingWorker : BaseWorkerImplementation
        {
            /// <summary>
            /// Starts allowing work so the loop runs as soon as the thread starts; the test clears
            /// it to end the loop.
            /// </summary>
            public readonly DoWorkFlag Flag = new DoWorkFlag(allowWork: true);
            public int Rounds;
            public bool? Background;
            /// <summary>
            /// Records whether the thread is a background thread, then counts rounds until the flag
            /// is cleared. Interlocked is used because the test thread reads Rounds while this loop
            /// writes it.
            /// </summary>
            protected override Task WorkerThreadMethodAsync()
            {
                Background = Thread.CurrentThread.IsBackground;
                while (Flag.IsWorkAllowed) { Interlocked.Increment(ref Rounds); Thread.Sleep(1); }
                return Task.CompletedTask;
            }
        }

        [Fact]
        public void Worker_starts_works_until_told_to_stop()
        {
            var worker = new CountingWorker();
            var thread = worker.StartWorkerThread();
            // Waits up to five seconds for at least three rounds, so the stop below cannot come
            // before any work has been done.
            SpinWait.SpinUntil(() => Volatile.Read(ref worker.Rounds) > 2, 5000);

            worker.Flag.StopWork();

            // Join returning true proves the loop saw the cleared flag and the method returned;
            // Background false shows StartWorkerThread makes a foreground thread.
            Assert.True(thread.Join(5000));
            Assert.True(worker.Rounds > 2);
            Assert.False(worker.Background);
        }

        [Fact]
        public async Task Static_workers_pass_their_value_and_background_flag()
        {
            // The delegate runs on another thread, so the value and the background flag are passed
            // back through a completion source; WaitAsync bounds the wait at five seconds.
            var seen = new TaskCompletionSource<(string, bool)>();
            BaseWorkerImplementation.StartBackgroundWorkerThread(v => { seen.SetResult((v, Thread.CurrentThread.IsBackground)); return Task.CompletedTask; }, "v1");

            Assert.Equal(("v1", true), await seen.Task.WaitAsync(TimeSpan.FromSeconds(5)));
        }

        [Fact]
        public void Flags_and_values_change_once_across_threads()
        {
            var started = new IsStartedFlag();
            // Sixteen parallel start attempts must yield exactly one true, and UpdateValueIfNull
            // keeps the first value and ignores later ones.
            var winners = Enumerable.Range(0, 16).AsParallel().Count(_ => started.StartIfNotAlreadyStarted());
            var value = new ThreadSafeValue<string>();
            value.UpdateValueIfNull("first");
            value.UpdateValueIfNull("second");
            var set = new IsSetFlag(isSet: true);
            set.SetOrReset(false);

            Assert.Equal(1, winners);
            Assert.Equal("first", value.GetValue());
            Assert.True(set.IsNotSet);
            Assert.Throws<ArgumentNullException>(() => new ThreadSafeNotNullValue<string>("x").SetValue(null));
            // Expects a local-kind DateTime to be rejected with an out-of-range error.
            Assert.Throws<ArgumentOutOfRangeException>(() => new ThreadSafeDateTime().SetValue(DateTime.Now));
        }

        [Fact]
        public async Task Retry_repeats_matching_concurrency_errors_only()
        {
            var manager = new Manager();
            var calls = 0;
            // Fails twice and succeeds on the third call, so calls ends at 3.
            manager.Retry(() => { if (++calls < 3) throw new ConcurrencyException(this, "busy", ConcurrencyException.ConcurrencyErrorType.Detected); }, ConcurrencyException.ConcurrencyErrorType.Any);
            var other = 0;
            // The thrown type Detected does not match the ServerError filter, so the error
            // surfaces after a single call without retrying.
            Assert.Throws<ConcurrencyException>(() => manager.Retry(() => { other++; throw new ConcurrencyException(this, "x", ConcurrencyException.ConcurrencyErrorType.Detected); }, ConcurrencyException.ConcurrencyErrorType.ServerError));
            // Always fails and carries no error type; with the Any filter it retries until the 20
            // ms limit passes, then the last exception, with message "late", is rethrown.
            var timedOut = Assert.Throws<ConcurrencyException>(() => manager.Retry(() => throw new ConcurrencyException(this, "late"), ConcurrencyException.ConcurrencyErrorType.Any, 20));

            Assert.Equal((3, 1, "late"), (calls, other, timedOut.Message));
            // A 10 ms limit is rejected outright even though the work would succeed, while 20 ms
            // is accepted above.
            Assert.Throws<ArgumentOutOfRangeException>(() => manager.Retry(() => { }, ConcurrencyException.ConcurrencyErrorType.Any, 10));
            // With an already-cancelled token, the cancellation is raised instead of retrying the
            // failing work.
            await Assert.ThrowsAsync<OperationCanceledException>(() => manager.RetryAsync(() => throw new ConcurrencyException(this, "c"), new CancellationToken(true)));
        }

        [Fact]
        public void Office_time_is_central_for_utc_and_unmarked_times_and_unchanged_for_local()
        {
            var manager = new Manager();
            // In January, 18:00 UTC becomes 12:00 office time, six hours behind. An unmarked time
            // is treated as UTC, and a local-kind time is returned unchanged.
            var unmarked = new DateTime(2024, 1, 15, 18, 0, 0);
            Assert.Equal(new DateTime(2024, 1, 15, 12, 0, 0), manager.ConvertUtcTimeToOfficeTime(DateTime.SpecifyKind(unmarked, DateTimeKind.Utc)));
            Assert.Equal(new DateTime(2024, 1, 15, 12, 0, 0), manager.ConvertUtcTimeToOfficeTime(unmarked));
            var local = DateTime.SpecifyKind(unmarked, DateTimeKind.Local);
            Assert.Equal(local, manager.ConvertUtcTimeToOfficeTime(local));
        }

        [Theory]
        [InlineData(new byte[] { 0xFB }, "-w")]
        [InlineData(new byte[] { 0xFB, 0xFF }, "-_8")]
        [InlineData(new byte[] { 0xFB, 0xFF, 0xBF }, "-_-_")]
        public void Base64Url_round_trips_without_padding(byte[] data, string encoded)
        {
            // The writer overload takes standard Base64 text, so both paths must give the same
            // unpadded URL-safe output for inputs of one, two and three bytes.
            var writer = new StringWriter();
            Base64UrlEncoder.WriteBase64UrlEncoded(writer, Convert.ToBase64String(data));

            Assert.Equal(encoded, Base64UrlEncoder.ToBase64UrlEncodedString(data));
            Assert.Equal(encoded, writer.ToString());
            Assert.Equal(data, Base64UrlEncoder.FromBase64StringNoPadding(encoded));
        }

        [Fact]
        public void Base64Url_edges()
        {
            // With removePadding false, the trailing '=' is kept.
            Assert.Equal("-_8=", Base64UrlEncoder.ToBase64UrlEncodedString(new byte[] { 0xFB, 0xFF }, removePadding: false));
            Assert.Empty(Base64UrlEncoder.FromBase64StringNoPadding(null));
            // Five characters leave a remainder of one when divided into groups of four, which no
            // Base64 length can have, so decoding throws.
            Assert.Throws<ArgumentException>(() => Base64UrlEncoder.FromBase64StringNoPadding("AQIDB"));
        }

        [Theory]
        [InlineData(" ", "")]
        [InlineData("a,b", "a,b")]
        [InlineData("say \"hi\"", "say \"\"hi\"\"")]
        [InlineData("a\r\nb\nc\rd", "a b c d")]
        public void Csv_escaping(string value, string escaped)
        {
            // Whitespace-only input becomes empty, commas stay unquoted, quotes are doubled, and
            // CRLF, LF and CR each become one space. The result does not include the builder's
            // prior "old" content.
            Assert.Equal(escaped, CsvUtilities.GetCsvEscapedName(value, new StringBuilder("old")));
        }

        [Fact]
        public void Cryptography_makes_fresh_keys_of_the_hash_size()
        {
            // Keys are Base64 text that decodes to 32 and 64 bytes; two successive calls must
            // differ.
            Assert.Equal(32, Convert.FromBase64String(CryptographyFactory.CreateHmac256Key()).Length);
            Assert.Equal(64, Convert.FromBase64String(CryptographyFactory.CreateHmac512Key()).Length);
            Assert.NotEqual(CryptographyFactory.CreateHmac256Key(), CryptographyFactory.CreateHmac256Key());
            Assert.NotEqual(CryptographyFactory.CreateCryptographicallySecureGuid(), CryptographyFactory.CreateCryptographicallySecureGuid());
        }

        [Fact]
        public void Registration_resolves_the_exception_handler_and_one_shared_semaphore_factory()
        {
            using var provider = new ServiceCollection().AddBrateRelCommonDefaultDependencies().BuildServiceProvider();
            var factory = provider.GetRequiredService<ITransientSemaphoreSlimFactory>();

            Assert.Equal(typeof(BrateRelException), provider.GetRequiredService<ILogExceptionHandler>().GetExceptionType());
            // The factory is registered once per provider and hands out the same semaphore for the
            // same name and different ones for different names.
            Assert.Same(factory, provider.GetRequiredService<ITransientSemaphoreSlimFactory>());
            Assert.Same(factory.GetSemaphoreSlim("a"), factory.GetSemaphoreSlim("a"));
            Assert.NotSame(factory.GetSemaphoreSlim("a"), factory.GetSemaphoreSlim("b"));
        }

        /// <summary>
        /// Attribute arguments must be constants, so the "model" case swaps in this instance, which
        /// serializes to {"N":5} inside the JSON string.
        /// </summary>
        private sealed class Info : BaseModel { public int N { get; set; } = 5; }

        [Theory]
        [InlineData(null, "\"AdditionalErrorInformation\":\"{NULL}\"")]
        [InlineData("text", "\"AdditionalErrorInformation\":\"text\"")]
        [InlineData(5, "\"AdditionalErrorInformation\":\"System.Int32:5\"")]
        [InlineData("model", "\"AdditionalErrorInformation\":\"{\\\"N\\\":5}\"")]
        public void Log_handler_formats_the_error_code_and_extra_information(object extra, string expected)
        {
            // Null is written as {NULL}, a string as itself, and other values such as 5 as their
            // type name, a colon and the value.
            var ex = new BrateRelException(BrateRelErrorCodeType.Tracing_NothingToTrace, "m") { AdditionalErrorInformation = "model".Equals(extra) ? new Info() : extra };
            var text = new BrateRelExceptionLogHandler().GetExceptionMetadataString(ex);

            Assert.Contains("\"ErrorCode\":\"Tracing_NothingToTrace\"", text);
            Assert.Contains(expected, text);
        }

        [Fact]
        public void Log_handler_reports_null_and_foreign_exceptions()
        {
            var handler = new BrateRelExceptionLogHandler();
            // A null exception and an exception that is not a BrateRelException each produce a
            // fixed message instead of metadata.
            Assert.Equal("The supplied exception object was NULL.", handler.GetExceptionMetadataString(null));
            Assert.Equal("The supplied exception:System.InvalidOperationException was not of type:BrateRel.Common.Exceptions.BrateRelException.",
                handler.GetExceptionMetadataIndentedString(new InvalidOperationException()));
        }
    }
}
