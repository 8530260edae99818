/*
 * Tests the database helper extensions against an in-memory IDatabase and a proxy command, then
 * the reader conversions, error-code serialization, token masking and service-principal context
 * rules. RecordingDatabase stores every bound parameter and every executed command, so each test
 * drives the extensions and then compares those lists with exact expected tuples. Record builds a
 * one-row reader that is already on its row, so the typed getters can be called on it directly.
 * The principal test swaps Thread.CurrentPrincipal inside a using block and checks that it is
 * restored afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using BrateRel.Common.Database;
using BrateRel.Common.Exceptions;
using BrateRel.Common.Security;
using Newtonsoft.Json;
using Xunit;

namespace LanvoTro.Tests.Common
{
    public class DatabaseAndSecurityTests
    {
        // The caller's database: records what the helpers bind and run.
        private sealed class RecordingDatabase : IDatabase
        {
            /// <summary>
            /// Bound parameters in call order. Several tests pass a null command, which works
            /// because AddInParameter ignores the command.
            /// </summary>
            public readonly List<(string Name, DbType Type, object Value)> Parameters = new List<(string, DbType, object)>();
            public readonly List<Command> Executed = new List<Command>();
            public bool IsEnterpriseDatabase { get; set; }
            public void AddInParameter(IDbCommand cmd, string name, DbType type, object value) => Parameters.Add((name, type, value));
            public IDbCommand GetSqlStringCommand(string commandText) => Command.Create(commandText);
            public IDbCommand GetStoredProcedureCommand(string name) => Command.Create(name);
            /// <summary>
            /// Returns a fixed count of 3 so callers can check that the row count is passed
            /// through. The cast works because DispatchProxy.Create builds an instance of a type
            /// derived from Command.
            /// </summary>
            public int ExecuteNonQuery(IDbCommand cmd) { Executed.Add((Command)(object)cmd); return 3; }
            public Task<int> ExecuteNonQueryAsync(IDbCommand cmd, CancellationToken token) => Task.FromResult(ExecuteNonQuery(cmd));
            public IDataReader ExecuteReader(IDbCommand cmd) => throw new NotSupportedException();
            public Task<IDataReader> ExecuteReaderAsync(IDbCommand cmd, CancellationToken token) => throw new NotSupportedException();
            public IDataReader ExecuteReader(string commandText) => throw new NotSupportedException();
            public Task<IDataReader> ExecuteReaderAsync(string commandText, CancellationToken token) => throw new NotSupportedException();
            public TValue ExecuteScalar<TValue>(string commandText) => throw new NotSupportedException();
            public Task<TValue> ExecuteScalarAsync<TValue>(string commandText, CancellationToken token) => throw new NotSupportedException();
            public Task<TValue> ExecuteScalarAsync<TValue>(IDbCommand cmd, CancellationToken token) => throw new NotSupportedException();
        }

        /// <summary>
        /// IDbCommand built with DispatchProxy: it keeps the command text and records whether
        /// Dispose was called.
        /// </summary>
        public class Command : DispatchProxy
        {
            public string Text;
            public bool Disposed;
            /// <summary>
            /// Create returns the generated proxy typed as IDbCommand; casting it back to Command
            /// sets the text that the Executed assertions read.
            /// </summary>
            public static IDbCommand Create(string text) { var c = Create<IDbCommand, Command>(); ((Command)(object)c).Text = text; return c; }
            /// <summary>
            /// Every interface call lands here. Only a Dispose call changes state, and every call
            /// returns null.
            /// </summary>
            protected override object Invoke(MethodInfo method, object[] args) { Disposed |= method.Name == "Dispose"; return null; }
        }

        [Fact]
        public void Caller_binds_typed_parameters_and_runs_a_statement()
        {
            var db = new RecordingDatabase();
            var cmd = db.GetSqlStringCommand("UPDATE T SET A=@a WHERE Id=@id");
            // Binding order matters because the expected list at the end has @id before @a.
            db.AddIntParameter(cmd, "@id", 7);
            db.AddStringParameter(cmd, "@a", "x");

            // The string overload builds its own command through GetSqlStringCommand, runs it and
            // disposes it; the command bound above is never executed.
            var rows = db.ExecuteNonQuery("DELETE FROM T WHERE Id=1");

            Assert.Equal(3, rows);
            Assert.Equal(new[] { ("@id", DbType.Int32, (object)7), ("@a", DbType.String, "x") }, db.Parameters);
            Assert.Equal("DELETE FROM T WHERE Id=1", db.Executed[0].Text);
            // The helper disposes the command it created once the statement has run.
            Assert.True(db.Executed[0].Disposed);
        }

        [Fact]
        public void Parameter_helpers_map_missing_values_to_null_and_follow_the_database_kind()
        {
            var db = new RecordingDatabase();
            var enterprise = new RecordingDatabase { IsEnterpriseDatabase = true };
            // The half-second fraction of this time shows up as ".5" in the text form expected
            // below.
            var when = new DateTime(2017, 3, 30, 8, 59, 43, 500);
            // Each call from here to the DateTime.MinValue one passes a value the helpers treat as
            // missing: a null int, a blank string, Guid.Empty, NaN, a null array and
            // DateTime.MinValue. Each binds DBNull.Value with the column's usual DbType.
            db.AddNullIntParameter(null, "i");
            db.AddStringParameter(null, "s", "  ");
            db.AddNullGuidParameter(null, "g", Guid.Empty);
            db.AddDoubleParameter(null, "d", double.NaN);
            db.AddByteArrayParameter(null, "b", null);
            db.AddDateTimeParameter(null, "t", DateTime.MinValue);
            // On a non-enterprise database a real time is bound as text rather than as a DateTime
            // value, but it keeps DbType.DateTime.
            db.AddDateTimeParameter(null, "t", when);
            // Off the enterprise database the unsigned value keeps DbType.UInt64 and is not
            // changed.
            db.AddUnsignedLongParameter(null, "u", ulong.MaxValue);
            // 19,000 ticks is 1.9 ms. The expected value 1 shows that whole milliseconds are kept
            // and the fraction is dropped.
            db.AddNullElapsedMillisecondInteger((DbCommand)null, "e", TimeSpan.FromTicks(19_000));
            // A negative span binds DBNull instead of a negative count.
            db.AddNullElapsedMillisecondInteger((DbCommand)null, "e", TimeSpan.FromMilliseconds(-5));
            // On an enterprise database the time is bound as DateTime2 with the DateTime value
            // itself.
            enterprise.AddExtendedDateTimeParameter(null, "t", when);
            // The enterprise database binds ulong as Int64 with the same bits, so ulong.MaxValue
            // arrives as -1.
            enterprise.AddUnsignedLongParameter(null, "u", ulong.MaxValue);

            Assert.Equal(new[] { ("i", DbType.Int32, (object)DBNull.Value), ("s", DbType.String, DBNull.Value), ("g", DbType.Guid, DBNull.Value),
                ("d", DbType.Double, DBNull.Value), ("b", DbType.Binary, DBNull.Value), ("t", DbType.DateTime, DBNull.Value),
                ("t", DbType.DateTime, "2017-03-30 08:59:43.5"), ("u", DbType.UInt64, ulong.MaxValue), ("e", DbType.Int32, 1), ("e", DbType.Int32, DBNull.Value) }, db.Parameters);
            Assert.Equal(new[] { ("t", DbType.DateTime2, (object)when), ("u", DbType.Int64, -1L) }, enterprise.Parameters);
        }

        /// <summary>
        /// Builds a one-row DataTable with the given column types and returns its reader already
        /// advanced onto that row.
        /// </summary>
        private static IDataReader Record(params (string Name, Type Type, object Value)[] columns)
        {
            var table = new DataTable();
            foreach (var c in columns) table.Columns.Add(c.Name, c.Type);
            var row = table.NewRow();
            // A null column value is stored as DBNull so that the getters see a database null.
            foreach (var c in columns) row[c.Name] = c.Value ?? DBNull.Value;
            table.Rows.Add(row);
            var reader = table.CreateDataReader();
            reader.Read();
            return reader;
        }

        [Fact]
        public void Record_values_read_typed()
        {
            var id = Guid.NewGuid();
            // The columns hold the raw stored types; the assertions below show how each getter
            // converts them.
            var r = Record(("B", typeof(long), 1L), ("I", typeof(long), 42L), ("U", typeof(long), -1L), ("G", typeof(Guid), id),
                ("D", typeof(DateTime), new DateTime(2020, 1, 2)), ("N", typeof(int), null), ("F", typeof(double), null),
                ("W", typeof(byte[]), new byte[] { 0, 0, 0, 0, 0, 0, 1, 2 }), ("Ms", typeof(int), 1500), ("S", typeof(string), "12x"));

            // A stored long of 1 reads as true.
            Assert.True(r.GetValue<bool>("B"));
            Assert.Equal(42, r.GetValue<int>("I"));
            // The long -1 reads back as ulong.MaxValue, the reverse of the Int64 mapping used when
            // binding unsigned values.
            Assert.Equal(ulong.MaxValue, r.GetValue<ulong>("U"));
            Assert.Equal(id, r.GetValue<Guid>("G"));
            // Dates come back marked as UTC even though the stored value had no kind.
            Assert.Equal(DateTimeKind.Utc, r.GetValue<DateTime>("D").Kind);
            Assert.Null(r.GetValue<int?>("N"));
            Assert.Null(r.GetValue<DateTime?>("N"));
            // A database null read as a non-nullable double gives NaN instead of throwing.
            Assert.True(double.IsNaN(r.GetValue<double>("F")));
            // The eight watermark bytes are read most significant first, so the trailing bytes 1
            // and 2 give 0x0102, which is 258.
            Assert.Equal(0x0102L, r.GetWatermark(columnName: "W"));
            Assert.Equal(TimeSpan.FromMilliseconds(1500), r.GetTimeSpanFromMillisecondInteger("Ms"));
            // A null millisecond column reads as TimeSpan.Zero.
            Assert.Equal(TimeSpan.Zero, r.GetTimeSpanFromMillisecondInteger("N"));
            // A failed cast names the column in its message.
            Assert.Contains("column name:I", Assert.Throws<InvalidCastException>(() => r.GetValue<string>("I")).Message);
            // "12x" is not a whole number, so the string-to-integer getter throws
            // InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => r.GetIntegerFromString("S"));
        }

        [Fact]
        public void Error_code_travels_by_name_and_through_exception_serialization()
        {
            var ex = new BrateRelException(BrateRelErrorCodeType.Security_Bearer_Invalid_Hmac_Key, "bad key");
#pragma warning disable SYSLIB0050, SYSLIB0051
            var info = new SerializationInfo(typeof(BrateRelException), new FormatterConverter());
            // For the round trip to hold, GetObjectData and the serialization constructor must
            // carry the error code as well as the message.
            ex.GetObjectData(info, new StreamingContext());
            var back = new BrateRelException(info, new StreamingContext());
#pragma warning restore SYSLIB0050, SYSLIB0051

            // The code is written as its enum name in quotes, not as a number.
            Assert.Equal("\"Security_Bearer_Invalid_Hmac_Key\"", JsonConvert.SerializeObject(ex.ErrorCode));
            Assert.Equal((BrateRelErrorCodeType.Security_Bearer_Invalid_Hmac_Key, "bad key"), (back.ErrorCode, back.Message));
        }

        /// <summary>
        /// The 16-character token is fully masked. The 17- and 65-character tokens keep a prefix of
        /// 8 and 16 characters followed by "...". Null and blank tokens get fixed markers.
        /// </summary>
        [Theory]
        [InlineData(null, "{NULL}")]
        [InlineData(" ", "{EMPTY}")]
        [InlineData("0123456789abcdef", "*****")]
        [InlineData("0123456789abcdefg", "01234567...")]
        [InlineData("0123456789abcdef0123456789abcdef0123456789abcdef0123456789abcdefX", "0123456789abcdef...")]
        public void Token_logs_only_a_short_prefix(string token, string logged)
        {
            var data = SecureTokenData.Create(token);
            Assert.Equal(logged, SecureTokenData.GetLoggerFriendlyTokenValue(token));
            // ToString embeds the masked form, while the Token property still holds the full
            // value.
            Assert.Contains($"\"Token\":\"{logged}\"", data.ToString());
            Assert.Equal(token, data.Token);
        }

        [Fact]
        public void Service_principals_get_new_contexts_or_share_the_current_one()
        {
            var previous = Thread.CurrentPrincipal;
            // Constructing the temporary principal installs it on the current thread; disposing it
            // puts the previous principal back, which is checked after the block.
            using (var temporary = new TemporaryServicePrincipal("svc"))
            {
                var outer = temporary.Principal;
                // With forceNewContext false the principal joins the context of the current
                // thread's principal, so its id and creation time match the outer one.
                var nested = new ServicePrincipal("inner", forceNewContext: false);
                // Left at its default this principal gets a new context. The explicit operationId
                // replaces the default operation id, which is the context id as text.
                var fresh = new ServicePrincipal("other", operationId: "op-1");

                Assert.Same(outer, Thread.CurrentPrincipal);
                Assert.Equal((outer.ContextId, outer.ContextCreationTime), (nested.ContextId, nested.ContextCreationTime));
                Assert.Equal(outer.ContextId.ToString(), outer.OperationId);
                Assert.NotEqual(outer.ContextId, fresh.ContextId);
                // Service principals use "Basic" as their identity's authentication type.
                Assert.Equal(("op-1", "other", "Basic"), (fresh.OperationId, fresh.ContextName, fresh.Identity.AuthenticationType));
            }
            Assert.Same(previous, Thread.CurrentPrincipal);
            // For a null principal the getter answers "Unknown", while the Try form returns false
            // and a null name.
            Assert.Equal("Unknown", ((System.Security.Principal.IPrincipal)null).GetContextName());
            Assert.False(((System.Security.Principal.IPrincipal)null).TryGetContextName(out var name));
            Assert.Null(name);
            // ThrowsAny accepts ArgumentException or any derived type, so a blank name may be
            // reported by either.
            Assert.ThrowsAny<ArgumentException>(() => new ServicePrincipal(" "));
        }
    }
}
