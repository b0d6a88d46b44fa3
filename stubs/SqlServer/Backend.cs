// Part of the SQL Server stand-in (see Program.cs): one client's PostgreSQL connection. Runs
// the statements of a batch or RPC call there and writes what PostgreSQL computes as TDS tokens.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;
using Npgsql;
using NpgsqlTypes;

namespace SqlServerStandIn
{
    internal sealed class LoginFailedException : Exception
    {
        public int Number;
        public LoginFailedException(int number, string message) : base(message) { Number = number; }
    }

    /// <summary>An error to send back with SQL Server's number.</summary>
    internal sealed class TdsErrorException : Exception
    {
        public int Number; public byte Severity;
        public TdsErrorException(int number, byte severity, string message) : base(message) { Number = number; Severity = severity; }
    }

    internal sealed class Backend : IDisposable
    {
        private readonly Options _options;
        private readonly string _user, _password;
        private readonly string _loginDatabase;
        private NpgsqlConnection _conn;
        private NpgsqlTransaction _tx;
        private long _txId;
        private bool _fmtOnly;
        private Dictionary<string, string> _nameCase;

        /// <summary>The database's name as the client spelled it.</summary>
        public string Database { get; private set; }

        public Backend(Options options, string user, string password, string database)
        {
            _options = options;
            _user = user; _password = password;
            try { Connect(database); }
            catch (PostgresException e) when (e.SqlState == "3D000")
            {
                throw new LoginFailedException(4060, "Cannot open database \"" + database + "\" requested by the login. The login failed.");
            }
            catch (PostgresException e) when (e.SqlState.StartsWith("28"))
            {
                throw new LoginFailedException(18456, "Login failed for user '" + user + "'.");
            }
            _loginDatabase = Database;
        }

        private void Connect(string database)
        {
            // SQL logins are PostgreSQL roles and PostgreSQL checks their passwords; integrated
            // logins, which the stand-in accepts, run as the stand-in's own role.
            var conn = new NpgsqlConnection(Catalog.ConnectionString(_options, database.ToLowerInvariant(), _user?.ToLowerInvariant(), _password));
            conn.Open();
            _conn?.Dispose();
            _conn = conn;
            Database = database;
            _nameCase = null;
        }

        public void Dispose() { _tx?.Dispose(); _conn?.Dispose(); }

        // ------------------------------------------------------------------ entry points

        public void ExecuteBatch(string sql, List<RpcParam> pars, TdsWriter w, bool inRpc = false)
        {
            var ctx = new Ctx { W = w, Params = pars ?? new List<RpcParam>(), InProc = inRpc };
            List<Stmt> stmts;
            try { stmts = TSqlRewriter.Parse(sql); }
            catch (Exception e) { Log.Write("cannot parse: " + sql + " : " + e.Message); Error(ctx, 102, 15, "Incorrect syntax: " + e.Message); Finish(ctx); return; }
            foreach (var s in stmts)
            {
                if (!Run(s, ctx)) break;
            }
            Finish(ctx);
        }

        private void Finish(Ctx ctx)
        {
            if (ctx.InProc)
            {
                ctx.W.ReturnStatus(ctx.Failed ? -6 : 0);
                ctx.W.Done((ctx.Failed ? TdsWriter.DoneError : 0) | (ctx.More ? TdsWriter.DoneMore : 0), 0, 0xFE, 0xE0);
            }
            else ctx.W.Done(ctx.Failed ? TdsWriter.DoneError : 0, 0);
        }

        private sealed class Ctx
        {
            public TdsWriter W;
            public List<RpcParam> Params;
            public bool InProc, More, Failed;
        }

        public void ExecuteRpc(string proc, List<RpcParam> pars, TdsWriter w, bool more)
        {
            string bare = proc.Trim();
            string last = bare.Split('.').Last().Trim('[', ']');
            if (last.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                string sql = pars.Count > 0 ? Convert.ToString(pars[0].Value) : "";
                var rest = pars.Skip(1).Where(x => !x.Name.Equals("@params", StringComparison.OrdinalIgnoreCase) && !(x.Name == "" && x == pars.ElementAtOrDefault(1))).ToList();
                var ctx = new Ctx { W = w, Params = rest, InProc = true, More = more };
                try { foreach (var s in TSqlRewriter.Parse(sql)) if (!Run(s, ctx)) break; }
                catch (Exception e) { Log.Write("cannot parse: " + sql + " : " + e.Message); Error(ctx, 102, 15, "Incorrect syntax: " + e.Message); }
                Finish(ctx);
                return;
            }
            Log.Write("rpc " + proc + "(" + string.Join(", ", pars.Select(x => x.Name + "=" + x.Value)) + ")");
            var c = new Ctx { W = w, Params = pars, InProc = true, More = more };
            try
            {
                if (last.StartsWith("sp_procedure_params", StringComparison.OrdinalIgnoreCase)) ProcedureParams(pars, c);
                else CallProcedure(proc, pars, c);
            }
            catch (PostgresException e) { PgError(c, e, proc); }
            catch (TdsErrorException e) { Error(c, e.Number, e.Severity, e.Message); }
            Finish(c);
        }

        public void TransactionRequest(int request, TdsWriter w)
        {
            try
            {
                switch (request)
                {
                    // Only begin (5), commit (7) and rollback (8) are carried out; any other
                    // transaction manager request, such as a savepoint, is only logged and
                    // answered with a plain DONE, where SQL Server acts on it.
                    case 5: // begin
                        _tx = _conn.BeginTransaction();
                        w.EnvChangeBytes(8, BitConverter.GetBytes(++_txId), new byte[0]);
                        break;
                    case 7: // commit
                    case 8: // rollback
                        if (_tx != null)
                        {
                            if (request == 7) _tx.Commit(); else _tx.Rollback();
                            _tx.Dispose(); _tx = null;
                        }
                        w.EnvChangeBytes((byte)(request == 7 ? 9 : 10), new byte[0], BitConverter.GetBytes(_txId));
                        break;
                    default:
                        Log.Write("transaction request " + request + " not handled");
                        break;
                }
                w.Done(0, 0);
            }
            catch (PostgresException e)
            {
                var ctx = new Ctx { W = w };
                PgError(ctx, e, "transaction");
                w.Done(TdsWriter.DoneError, 0);
            }
        }

        /// <summary>sp_reset_connection: back to the login's database, no open transaction.</summary>
        public void Reset()
        {
            // Only the open transaction, FMTONLY and the database are reset; other session state
            // that SQL Server's reset clears, such as temporary tables, stays on the PostgreSQL
            // connection.
            if (_tx != null) { try { _tx.Rollback(); } catch (Exception) { } _tx.Dispose(); _tx = null; }
            _fmtOnly = false;
            if (!string.Equals(Database, _loginDatabase, StringComparison.OrdinalIgnoreCase)) Connect(_loginDatabase);
        }

        // ------------------------------------------------------------------ statements

        /// <summary>Runs one statement; false stops the batch.</summary>
        private bool Run(Stmt s, Ctx ctx)
        {
            // Any error ends the batch, since the callers stop at false, while SQL Server goes on
            // after statement-level errors such as a key violation (2627) unless XACT_ABORT is on;
            // inside a client transaction PostgreSQL also refuses later statements until rollback.
            try
            {
                switch (s)
                {
                    case IfStmt i:
                        bool cond = Condition(i.Condition, ctx);
                        var branch = cond ? i.Then : i.Else;
                        return branch == null || Run(branch, ctx);
                    case BlockStmt b:
                        foreach (var x in b.Body) if (!Run(x, ctx)) return false;
                        return true;
                    default:
                        Simple(((SimpleStmt)s).Tokens, ctx);
                        return true;
                }
            }
            catch (PostgresException e) { PgError(ctx, e, s.ToString()); return false; }
            catch (TdsErrorException e) { Error(ctx, e.Number, e.Severity, e.Message); return false; }
            catch (NpgsqlException e) { Error(ctx, 50000, 16, e.Message); Log.Write("failed: " + s + " : " + e.Message); return false; }
        }

        private bool Condition(List<Token> cond, Ctx ctx)
        {
            var unknown = new List<string>();
            string sql = "SELECT CASE WHEN " + TSqlRewriter.Rewrite(cond, Database, unknown) + " THEN 1 ELSE 0 END";
            Unknown(unknown, TSqlLexer.Render(cond));
            using var cmd = Command(sql, ctx);
            return Convert.ToInt32(WithParamRetry(cmd, () => cmd.ExecuteScalar())) == 1;
        }

        private void Simple(List<Token> tokens, Ctx ctx)
        {
            var w = TSqlRewriter.Words(tokens);
            if (w.Count == 0) return;
            string k0 = w[0].Kind == Tk.Word ? w[0].Text.ToUpperInvariant() : "";
            string k1 = w.Count > 1 && w[1].Kind == Tk.Word ? w[1].Text.ToUpperInvariant() : "";
            string text = TSqlLexer.Render(tokens);
            switch (k0)
            {
                case "USE":
                    Use(w[1].Name, ctx);
                    return;
                case "SET":
                    SetOption(w, ctx, text);
                    return;
                case "PRINT":
                    // Only the first token after PRINT is sent, as written, where SQL Server
                    // evaluates the whole expression.
                    ctx.W.Message(false, 0, 1, 0, w.Count > 1 ? w[1].Text : "", _options.ServerName, 1);
                    return;
                case "EXEC": case "EXECUTE":
                    Exec(w, ctx);
                    return;
                case "GRANT":
                    Grant(w, ctx, text);
                    return;
                case "CREATE":
                    if (k1 == "DATABASE") { CreateDatabase(w, ctx); return; }
                    if (k1 == "LOGIN") { CreateLogin(w, ctx); return; }
                    if (k1 == "USER") { CreateUser(w, ctx); return; }
                    if (k1 == "XML" || k1 == "PRIMARY" && w.Count > 2 && w[2].Is("XML")) { XmlIndex(w, ctx); return; }
                    // a routine in T-SQL (AS BEGIN ... END); one written for PostgreSQL (LANGUAGE ...) passes on
                    if ((k1 == "FUNCTION" || k1 == "PROCEDURE" || k1 == "PROC") && !w.Any(x => x.Is("LANGUAGE"))) { CreateRoutine(tokens, ctx); return; }
                    if (k1 == "TABLE") RememberNames(w);
                    break;
                case "DROP":
                    if (k1 == "DATABASE") { DropDatabase(w, ctx); return; }
                    break;
                case "SELECT":
                    int forXml = w.FindIndex(x => x.Is("FOR"));
                    // Only FOR XML AUTO is built here; FOR XML RAW, PATH or EXPLICIT go to the
                    // general rewrite like any other SELECT.
                    if (forXml > 0 && forXml + 2 < w.Count && w[forXml + 1].Is("XML") && w[forXml + 2].Is("AUTO")) { ForXmlAuto(w.Take(forXml).ToList(), ctx); return; }
                    break;
            }
            var unknown = new List<string>();
            string sql = TSqlRewriter.Rewrite(tokens, Database, unknown);
            Unknown(unknown, text);
            Query(sql, ctx, tokens);
        }

        private void Unknown(List<string> unknown, string text)
        {
            foreach (var u in unknown) Log.Write("cannot rewrite (" + u + "): " + text);
        }

        /// <summary>Ends a statement; a SELECT's count is marked as such (0xC1), since the client adds
        /// only the other statements' counts to RecordsAffected.</summary>
        private void Done(Ctx ctx, long count, bool hasCount, bool select = false)
        {
            ctx.W.Done(TdsWriter.DoneMore | (hasCount ? TdsWriter.DoneCount : 0), hasCount ? count : 0, ctx.InProc ? (byte)0xFF : (byte)0xFD, select ? 0xC1 : 0xC5);
        }

        private NpgsqlCommand Command(string sql, Ctx ctx)
        {
            LoadNameCase();
            var cmd = new NpgsqlCommand(sql, _conn, _tx);
            foreach (var p in ctx.Params)
            {
                if (string.IsNullOrEmpty(p.Name)) continue;
                if (sql.IndexOf(p.Name, StringComparison.OrdinalIgnoreCase) < 0) continue;
                cmd.Parameters.Add(ToNpgsql(p.Name.TrimStart('@'), p));
            }
            return cmd;
        }

        private static NpgsqlParameter ToNpgsql(string name, RpcParam p)
        {
            var np = new NpgsqlParameter { ParameterName = name, Value = p.Value ?? DBNull.Value };
            switch (p.Type.Type)
            {
                case TdsType.IntN: case TdsType.Int1: case TdsType.Int2: case TdsType.Int4: case TdsType.Int8:
                    np.NpgsqlDbType = p.Type.Length == 8 ? NpgsqlDbType.Bigint : p.Type.Length == 4 ? NpgsqlDbType.Integer : NpgsqlDbType.Smallint;
                    if (p.Value is byte b) np.Value = (short)b;
                    break;
                case TdsType.BitN: case TdsType.Bit: np.NpgsqlDbType = NpgsqlDbType.Boolean; break;
                case TdsType.FltN: case TdsType.Flt8: np.NpgsqlDbType = p.Type.Length == 4 ? NpgsqlDbType.Real : NpgsqlDbType.Double; break;
                case TdsType.Guid: np.NpgsqlDbType = NpgsqlDbType.Uuid; break;
                case TdsType.DateTimeN: case TdsType.DateTime: case TdsType.DateTime2N: np.NpgsqlDbType = NpgsqlDbType.Timestamp; break;
                case TdsType.DateN: np.NpgsqlDbType = NpgsqlDbType.Date; break;
                case TdsType.TimeN: np.NpgsqlDbType = NpgsqlDbType.Time; break;
                case TdsType.NumericN: case TdsType.DecimalN: case TdsType.MoneyN: np.NpgsqlDbType = NpgsqlDbType.Numeric; break;
                case TdsType.BigVarBinary: case TdsType.BigBinary: case TdsType.Image: np.NpgsqlDbType = NpgsqlDbType.Bytea; break;
                case TdsType.Xml: np.NpgsqlDbType = NpgsqlDbType.Xml; break;
                default:
                    // strings convert to the type the statement needs, as SQL Server converts them
                    np.NpgsqlDbType = NpgsqlDbType.Unknown;
                    break;
            }
            return np;
        }

        /// <summary>A string parameter whose type PostgreSQL can't infer (as in @p IS NULL) is sent again as text.</summary>
        private T WithParamRetry<T>(NpgsqlCommand cmd, Func<T> run)
        {
            bool savepoint = _tx != null && cmd.Parameters.Any(p => p.NpgsqlDbType == NpgsqlDbType.Unknown);
            if (savepoint) _tx.Save("standin_retry");
            try { return run(); }
            catch (PostgresException e) when (e.SqlState == "42P18" || e.SqlState == "42P08")
            {
                if (savepoint) _tx.Rollback("standin_retry");
                foreach (NpgsqlParameter p in cmd.Parameters) if (p.NpgsqlDbType == NpgsqlDbType.Unknown) p.NpgsqlDbType = NpgsqlDbType.Text;
                return run();
            }
        }

        /// <summary>Runs a rewritten statement and writes its result sets and row counts.</summary>
        private void Query(string sql, Ctx ctx, List<Token> original)
        {
            using var cmd = Command(sql, ctx);
            WithParamRetry(cmd, () =>
            {
                using var r = cmd.ExecuteReader(_fmtOnly ? CommandBehavior.SchemaOnly : CommandBehavior.Default);
                do
                {
                    if (r.FieldCount > 0) WriteResult(r, ctx, original);
                    else Done(ctx, Math.Max(0, r.RecordsAffected), r.RecordsAffected >= 0);
                } while (r.NextResult());
                return 0;
            });
        }

        private string ColumnName(string pgName, List<Token> original)
        {
            if (original != null)
                foreach (var t in original)
                    if ((t.Kind == Tk.Word || t.Kind == Tk.Bracketed) && t.Text.Equals(pgName, StringComparison.OrdinalIgnoreCase)) return t.Text;
            // PostgreSQL folds unquoted names to lowercase, so a column's spelling comes from the
            // statement's own tokens first, then from names recorded by CREATE TABLE; a name found
            // in neither reaches the client as PostgreSQL gives it, not as declared.
            return _nameCase != null && _nameCase.TryGetValue(pgName, out var n) ? n : pgName;
        }

        /// <summary>Loads the spellings CREATE TABLE gave (before a reader holds the connection).</summary>
        private void LoadNameCase()
        {
            if (_nameCase != null) return;
            _nameCase = new Dictionary<string, string>();
            using var cmd = new NpgsqlCommand("SELECT lower_name, name FROM sys.name_case", _conn, _tx);
            bool savepoint = _tx != null;
            if (savepoint) _tx.Save("standin_names");
            try
            {
                using var r = cmd.ExecuteReader();
                while (r.Read()) _nameCase[r.GetString(0)] = r.GetString(1);
            }
            catch (PostgresException) { if (savepoint) _tx.Rollback("standin_names"); }
        }

        /// <summary>Keeps the spelling of the names a CREATE TABLE gives.</summary>
        private void RememberNames(List<Token> w)
        {
            var names = w.Where(t => (t.Kind == Tk.Word || t.Kind == Tk.Bracketed) && t.Text.Any(char.IsUpper) && !t.Text.StartsWith("@")).Select(t => t.Text).Distinct(StringComparer.OrdinalIgnoreCase);
            var sb = new StringBuilder("INSERT INTO sys.name_case VALUES ");
            int i = 0;
            using var cmd = new NpgsqlCommand { Connection = _conn, Transaction = _tx };
            foreach (var n in names)
            {
                if (i > 0) sb.Append(',');
                sb.Append("($").Append(2 * i + 1).Append(", $").Append(2 * i + 2).Append(')');
                cmd.Parameters.Add(new NpgsqlParameter { Value = n.ToLowerInvariant() });
                cmd.Parameters.Add(new NpgsqlParameter { Value = n });
                i++;
            }
            if (i == 0) return;
            cmd.CommandText = sb + " ON CONFLICT (lower_name) DO NOTHING";
            cmd.ExecuteNonQuery();
            _nameCase = null;
        }

        private void WriteResult(NpgsqlDataReader r, Ctx ctx, List<Token> original)
        {
            var schema = r.GetColumnSchema();
            var rows = new List<object[]>();
            while (r.Read())
            {
                var row = new object[r.FieldCount];
                for (int i = 0; i < row.Length; i++)
                {
                    try { row[i] = r.IsDBNull(i) ? DBNull.Value : r.GetValue(i); }
                    catch (InvalidCastException) { row[i] = r.GetFieldValue<string>(i); }
                    catch (OverflowException) { row[i] = r.GetFieldValue<string>(i); }
                }
                rows.Add(row);
            }
            var cols = new List<TdsColumn>();
            for (int i = 0; i < r.FieldCount; i++)
            {
                var col = TdsColumnFor(schema[i].DataTypeName, schema[i].ColumnSize, schema[i].NumericScale, rows, i);
                col.Name = ColumnName(r.GetName(i), original);
                cols.Add(col);
            }
            // a function that returns void gives no result set
            if (cols.Count == 1 && schema[0].DataTypeName == "void") { Done(ctx, 0, false); return; }
            ctx.W.ColMetaData(cols);
            foreach (var row in rows)
            {
                for (int i = 0; i < row.Length; i++) row[i] = Normalize(cols[i], row[i]);
                ctx.W.Row(cols, row);
            }
            Done(ctx, rows.Count, true, true);
        }

        private static TdsColumn TdsColumnFor(string pgType, int? size, int? scale, List<object[]> rows, int i)
        {
            switch (pgType)
            {
                case "smallint": return new TdsColumn { Type = TdsType.IntN, Length = 2 };
                case "integer": return new TdsColumn { Type = TdsType.IntN, Length = 4 };
                case "bigint": case "oid": return new TdsColumn { Type = TdsType.IntN, Length = 8 };
                case "boolean": return new TdsColumn { Type = TdsType.BitN, Length = 1 };
                case "real": return new TdsColumn { Type = TdsType.FltN, Length = 4 };
                case "double precision": return new TdsColumn { Type = TdsType.FltN, Length = 8 };
                case "uuid": return new TdsColumn { Type = TdsType.Guid, Length = 16 };
                case "xml": return new TdsColumn { Type = TdsType.Xml };
                case "bytea": return new TdsColumn { Type = TdsType.BigVarBinary, Length = 0xFFFF };
                case "numeric":
                    int sc = scale ?? rows.Select(x => x[i] is decimal d ? (decimal.GetBits(d)[3] >> 16) & 0xFF : 0).DefaultIfEmpty(0).Max();
                    if (rows.Any(x => x[i] is string)) break;
                    // Every numeric column is described as precision 38 whatever PostgreSQL
                    // declares, with scale capped at 28, decimal's limit; if any value overflowed
                    // decimal and was read as a string, the whole column falls to text below.
                    return new TdsColumn { Type = TdsType.NumericN, Length = 17, Precision = 38, Scale = (byte)Math.Min(sc, 28) };
            }
            // date and every timestamp type, with or without time zone, are described as datetime,
            // so a date column reaches the client as a DateTime rather than as SQL Server's date
            // type.
            if (pgType.StartsWith("timestamp") || pgType == "date")
                return new TdsColumn { Type = TdsType.DateTimeN, Length = 8 };
            // everything else as text
            int chars = size is int s && s > 0 && s <= 4000 ? s : rows.All(x => x[i] is DBNull || Text(x[i]).Length <= 4000) ? 4000 : -1;
            return new TdsColumn { Type = TdsType.NVarChar, Length = chars < 0 ? 0xFFFF : chars * 2 };
        }

        private static string Text(object v)
        {
            switch (v)
            {
                case string s: return s;
                case Array a: return "{" + string.Join(",", a.Cast<object>().Select(Text)) + "}";
                case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
                default: return Convert.ToString(v, CultureInfo.InvariantCulture);
            }
        }

        private static object Normalize(TdsColumn c, object v)
        {
            if (v is DBNull) return v;
            if (c.Type == TdsType.NVarChar && !(v is string)) return Text(v);
            if (c.Type == TdsType.IntN && v is uint u) return (long)u;
            return v;
        }

        private void Error(Ctx ctx, int number, byte severity, string message)
        {
            ctx.Failed = true;
            ctx.W.Message(true, number, 1, severity, message, _options.ServerName, 1);
            ctx.W.Done(TdsWriter.DoneError | TdsWriter.DoneMore, 0, ctx.InProc ? (byte)0xFF : (byte)0xFD);
        }

        /// <summary>PostgreSQL's error with the SQL Server number the same fault carries.</summary>
        private void PgError(Ctx ctx, PostgresException e, string statement)
        {
            int number; byte severity = 16;
            // Any SQLSTATE without a case here is sent as 50000, SQL Server's number for a
            // user-raised error rather than a system one.
            switch (e.SqlState)
            {
                case "42P01": number = 208; break;          // invalid object name
                case "42703": number = 207; break;          // invalid column name
                case "42883": number = 2812; break;         // could not find (stored procedure / function)
                case "42601": number = 102; severity = 15; break; // incorrect syntax
                case "42P07": case "42710": case "42723": number = 2714; break; // already an object named
                case "42P04": number = 1801; break;         // database already exists
                case "3D000": number = 911; break;          // database does not exist
                case "23505": number = 2627; severity = 14; break; // unique key violation
                case "23502": number = 515; break;          // cannot insert NULL
                case "23503": number = 547; break;          // constraint conflict
                case "42501": number = 229; severity = 14; break; // permission denied
                case "22P02": case "22007": case "22008": number = 245; break; // conversion failed
                case "22012": number = 8134; break;         // divide by zero
                case "55006": number = 3702; break;         // database in use
                case "40P01": number = 1205; severity = 13; break; // deadlock
                default: number = 50000; break;
            }
            Log.Write("PostgreSQL error " + e.SqlState + " (" + e.MessageText + ") for: " + statement);
            Error(ctx, number, severity, e.MessageText);
        }

        // ------------------------------------------------------------------ T-SQL forms run by the stand-in

        private void Use(string db, Ctx ctx)
        {
            if (_tx != null) throw new TdsErrorException(574, 16, "USE statement is not allowed within a transaction.");
            string old = Database;
            try { Connect(db); }
            catch (PostgresException e) when (e.SqlState == "3D000")
            {
                throw new TdsErrorException(911, 16, "Database '" + db + "' does not exist. Make sure that the name is entered correctly.");
            }
            ctx.W.EnvChange(1, Database, old);
            ctx.W.Message(false, 5701, 1, 0, "Changed database context to '" + Database + "'.", _options.ServerName, 1);
            Done(ctx, 0, false);
        }

        private void SetOption(List<Token> w, Ctx ctx, string text)
        {
            string opt = w.Count > 1 ? w[1].Text.ToUpperInvariant() : "";
            string val = w.Count > 2 ? w[^1].Text.ToUpperInvariant() : "";
            // Batch-level T-SQL variables are not kept, so SET @v = ... always fails with 137,
            // which SQL Server gives only for an undeclared variable; other options are accepted
            // and ignored.
            if (opt == "FMTONLY") _fmtOnly = val == "ON";
            else if (opt == "TRANSACTION" && w.Count > 4)
            {
                string level = string.Join(" ", w.Skip(4).Select(x => x.Text.ToUpperInvariant()));
                // SNAPSHOT becomes REPEATABLE READ, which in PostgreSQL reads one snapshot for the
                // whole transaction; READ UNCOMMITTED, passed on as written, behaves as READ
                // COMMITTED in PostgreSQL.
                if (level == "SNAPSHOT") level = "REPEATABLE READ";
                using var cmd = new NpgsqlCommand("SET SESSION CHARACTERISTICS AS TRANSACTION ISOLATION LEVEL " + level, _conn, _tx);
                cmd.ExecuteNonQuery();
            }
            else if (w.Count > 1 && w[1].Kind == Tk.Variable) { Log.Write("cannot rewrite (T-SQL variable): " + text); throw new TdsErrorException(137, 15, "Must declare the scalar variable \"" + w[1].Text + "\"."); }
            // session options that only change T-SQL parsing or messages (NOCOUNT, ANSI_*,
            // QUOTED_IDENTIFIER, TEXTSIZE, ...) have nothing to set in PostgreSQL
            Done(ctx, 0, false);
        }

        private void NonQuery(string sql, Ctx ctx = null)
        {
            using var cmd = ctx == null ? new NpgsqlCommand(sql, _conn, _tx) : Command(sql, ctx);
            cmd.ExecuteNonQuery();
        }

        private void CreateDatabase(List<Token> w, Ctx ctx)
        {
            // Options after the name, such as file placement or collation, are logged and dropped
            // rather than applied.
            if (w.Count > 3) Log.Write("cannot rewrite (CREATE DATABASE options, left out): " + TSqlLexer.Render(w));
            NonQuery("CREATE DATABASE " + TSqlRewriter.PgName(w[2].Name));
            Done(ctx, 0, false);
        }

        private void DropDatabase(List<Token> w, Ctx ctx)
        {
            string db = w[2].Name;
            if (db.Equals(Database, StringComparison.OrdinalIgnoreCase)) throw new TdsErrorException(3702, 16, "Cannot drop database \"" + db + "\" because it is currently in use.");
            // WITH (FORCE) ends other sessions on that database, where SQL Server refuses with
            // 3702 while any connection uses it; here only this connection's own current database
            // is refused.
            NonQuery("DROP DATABASE " + TSqlRewriter.PgName(db) + " WITH (FORCE)");
            Done(ctx, 0, false);
        }

        private void CreateLogin(List<Token> w, Ctx ctx)
        {
            string name = w[2].Name;
            int pw = w.FindIndex(x => x.Is("PASSWORD"));
            string sql = "CREATE ROLE " + TSqlRewriter.PgName(name) + " LOGIN";
            // Only PASSWORD = '...' is carried over; other options such as DEFAULT_DATABASE or
            // CHECK_POLICY are ignored, and a login without it becomes a role with no password.
            if (pw > 0 && w[pw + 1].IsOp("=")) sql += " PASSWORD " + TSqlRewriter.PgLiteral(w[pw + 2].Text);
            NonQuery(sql);
            Done(ctx, 0, false);
        }

        private void CreateUser(List<Token> w, Ctx ctx)
        {
            string name = w[2].Name;
            int li = w.FindIndex(x => x.Is("LOGIN"));
            string login = li > 0 && li + 1 < w.Count ? w[li + 1].Name : name;
            // A database user is only a row in sys.database_users naming its login; its grants
            // land on the login's PostgreSQL role, found by RoleOf.
            using (var cmd = new NpgsqlCommand("INSERT INTO sys.database_users (name, login) VALUES ($1, $2)", _conn, _tx))
            {
                cmd.Parameters.Add(new NpgsqlParameter { Value = name });
                cmd.Parameters.Add(new NpgsqlParameter { Value = login });
                try { cmd.ExecuteNonQuery(); }
                catch (PostgresException e) when (e.SqlState == "23505") { throw new TdsErrorException(15023, 16, "User, group, or role '" + name + "' already exists in the current database."); }
            }
            NonQuery("GRANT CONNECT ON DATABASE " + TSqlRewriter.PgName(Database) + " TO " + TSqlRewriter.PgName(login));
            Done(ctx, 0, false);
        }

        /// <summary>The PostgreSQL role of a database user (or login) name.</summary>
        private string RoleOf(string principal)
        {
            using var cmd = new NpgsqlCommand("SELECT login FROM sys.database_users WHERE lower(name) = lower($1)", _conn, _tx);
            cmd.Parameters.Add(new NpgsqlParameter { Value = principal });
            return TSqlRewriter.PgName(cmd.ExecuteScalar() as string ?? principal);
        }

        /// <summary>GRANT perms TO principal: database-wide permissions become grants on the dbo
        /// schema's tables (now and later); CREATE ANY DATABASE becomes CREATEDB.</summary>
        private void Grant(List<Token> w, Ctx ctx, string text)
        {
            int to = w.FindIndex(x => x.Is("TO"));
            if (to < 0) throw new TdsErrorException(102, 15, "Incorrect syntax near 'GRANT'.");
            string role = RoleOf(w[to + 1].Name);
            if (w.Take(to).Any(x => x.Is("ON")))
            {
                var unknown = new List<string>();
                var rewritten = TSqlRewriter.Rewrite(w.Take(to + 1).Concat(new[] { new Token(Tk.Word, role) }).ToList(), Database, unknown);
                Unknown(unknown, text);
                NonQuery(rewritten);
                Done(ctx, 0, false);
                return;
            }
            // Database-level SELECT, INSERT, UPDATE, DELETE and EXECUTE cover only the dbo schema
            // here, where SQL Server's cover every schema of the database; any other permission,
            // such as CONTROL or ALTER, fails with 102.
            var perms = TSqlRewriter.SplitArgs(w.GetRange(1, to - 1)).Select(p => string.Join(" ", p.Select(x => x.Text.ToUpperInvariant()))).ToList();
            foreach (var perm in perms)
            {
                switch (perm)
                {
                    case "CREATE ANY DATABASE": case "CREATE DATABASE":
                        NonQuery("ALTER ROLE " + role + " CREATEDB"); break;
                    case "SELECT": case "INSERT": case "UPDATE": case "DELETE":
                        NonQuery("GRANT USAGE ON SCHEMA dbo TO " + role);
                        NonQuery("GRANT " + perm + " ON ALL TABLES IN SCHEMA dbo TO " + role);
                        // PostgreSQL applies these default privileges only to tables later created
                        // by the role running this statement, and EXECUTE gets no such default, so
                        // functions created later are not covered.
                        NonQuery("ALTER DEFAULT PRIVILEGES IN SCHEMA dbo GRANT " + perm + " ON TABLES TO " + role);
                        break;
                    case "EXECUTE":
                        NonQuery("GRANT EXECUTE ON ALL FUNCTIONS IN SCHEMA dbo TO " + role); break;
                    default:
                        Log.Write("cannot rewrite (permission " + perm + "): " + text);
                        throw new TdsErrorException(102, 15, "Permission " + perm + " is not known to the stand-in.");
                }
            }
            Done(ctx, 0, false);
        }

        /// <summary>CREATE [PRIMARY] XML INDEX name ON table(col) [USING XML INDEX p FOR ...]:
        /// PostgreSQL has no XML index; a hash index on the column's text stands in, under the name
        /// the statement gives, so sys.indexes finds it.</summary>
        private void XmlIndex(List<Token> w, Ctx ctx)
        {
            int idx = w.FindIndex(x => x.Is("INDEX"));
            int on = w.FindIndex(x => x.Is("ON"));
            string name = w[idx + 1].Name;
            int open = w.FindIndex(on, x => x.IsOp("("));
            var table = w.GetRange(on + 1, open - on - 1);
            string column = w[open + 1].Name;
            var unknown = new List<string>();
            NonQuery("CREATE INDEX " + TSqlRewriter.PgName(name) + " ON " + TSqlRewriter.Rewrite(table, Database, unknown) +
                " USING hash ((" + TSqlRewriter.PgName(column) + "::text))");
            Done(ctx, 0, false);
        }

        /// <summary>EXEC proc args: a PostgreSQL function called with the arguments; a bare word
        /// argument is a string, as T-SQL reads it.</summary>
        private void Exec(List<Token> w, Ctx ctx)
        {
            int p = 1;
            int end = p;
            while (end < w.Count && (w[end].IsName || w[end].IsOp("."))) end++;
            var name = w.GetRange(p, end - p);
            var args = TSqlRewriter.SplitArgs(w.GetRange(end, w.Count - end));
            var unknown = new List<string>();
            var pgArgs = new List<string>();
            foreach (var a in args)
            {
                var arg = a.ToList();
                if (arg.Count > 0 && (arg[^1].Is("OUTPUT") || arg[^1].Is("OUT"))) { Log.Write("cannot rewrite (OUTPUT argument, left out): " + TSqlLexer.Render(w)); continue; }
                string prefix = "";
                if (arg.Count > 2 && arg[0].Kind == Tk.Variable && arg[1].IsOp("=")) { prefix = TSqlRewriter.PgName(arg[0].Text.TrimStart('@')) + " => "; arg = arg.Skip(2).ToList(); }
                if (arg.Count == 1 && arg[0].Kind == Tk.Word && !arg[0].Is("NULL") && !arg[0].Is("DEFAULT")) pgArgs.Add(prefix + TSqlRewriter.PgLiteral(arg[0].Text));
                else pgArgs.Add(prefix + TSqlRewriter.Rewrite(arg, Database, unknown));
            }
            string fn = TSqlRewriter.Rewrite(name, Database, unknown);
            Unknown(unknown, TSqlLexer.Render(w));
            // A function's result comes back as a result set, where a SQL Server procedure's
            // RETURN value is a return status only; a void function gives none (see WriteResult),
            // and OUTPUT arguments, left out above, are never set.
            Query("SELECT * FROM " + fn + "(" + string.Join(", ", pgArgs) + ")", ctx, null);
        }

        private void CallProcedure(string proc, List<RpcParam> pars, Ctx ctx)
        {
            var unknown = new List<string>();
            string fn = TSqlRewriter.Rewrite(TSqlLexer.Lex(proc), Database, unknown);
            Unknown(unknown, proc);
            LoadNameCase();
            // Output parameters sent as NULL are left out of the call, and no RETURNVALUE token is
            // written for any output parameter, so the client's output parameters keep the values
            // it sent.
            var inputs = pars.Where(x => !x.Output || !(x.Value is DBNull)).ToList();
            using var cmd = new NpgsqlCommand("SELECT * FROM " + fn + "(" + string.Join(", ", inputs.Select((x, i) => "$" + (i + 1))) + ")", _conn, _tx);
            foreach (var x in inputs)
            {
                var np = ToNpgsql(null, x);
                np.ParameterName = "";
                cmd.Parameters.Add(np);
            }
            WithParamRetry(cmd, () =>
            {
                using var r = cmd.ExecuteReader(_fmtOnly ? CommandBehavior.SchemaOnly : CommandBehavior.Default);
                do
                {
                    if (r.FieldCount > 0) WriteResult(r, ctx, null);
                } while (r.NextResult());
                return 0;
            });
        }

        /// <summary>
        /// The parameter list SqlCommandBuilder.DeriveParameters asks for, computed by
        /// PostgreSQL from the function's declaration (sys.procedure_parameters).
        /// </summary>
        private void ProcedureParams(List<RpcParam> pars, Ctx ctx)
        {
            string Arg(string n) => Convert.ToString(pars.FirstOrDefault(x => x.Name.Equals(n, StringComparison.OrdinalIgnoreCase))?.Value);
            string name = Arg("@procedure_name");
            string schema = Arg("@procedure_schema");
            string full = string.IsNullOrEmpty(schema) ? name : schema + "." + name;
            const string sql =
                "SELECT parameter_name AS \"PARAMETER_NAME\", " +
                "CASE mode WHEN 'RETURN' THEN 4 WHEN 'OUT' THEN 3 WHEN 'INOUT' THEN 2 ELSE 1 END::smallint AS \"PARAMETER_TYPE\", " +
                "(sys.tsql_type(type_name)).oledb_type AS \"DATA_TYPE\", (sys.tsql_type(type_name)).sqldbtype AS \"MANAGED_DATA_TYPE\", " +
                "(sys.tsql_type(type_name)).type_name AS \"TYPE_NAME\", NULL::smallint AS \"SS_DATETIME_PRECISION\", " +
                "coalesce(char_length, CASE WHEN type_name IN ('text', 'character varying', 'xml', 'bytea') THEN -1 END) AS \"CHARACTER_MAXIMUM_LENGTH\", " +
                "coalesce(num_precision, 38)::smallint AS \"NUMERIC_PRECISION\", coalesce(num_scale, 10)::smallint AS \"NUMERIC_SCALE\", " +
                "ordinal::smallint AS \"ORDINAL_POSITION\", NULL::text AS \"TYPE_CATALOG_NAME\", NULL::text AS \"TYPE_SCHEMA_NAME\", " +
                "NULL::text AS \"XML_CATALOGNAME\", NULL::text AS \"XML_SCHEMANAME\", NULL::text AS \"XML_SCHEMACOLLECTIONNAME\" " +
                "FROM sys.procedure_parameters($1)";
            using var cmd = new NpgsqlCommand(sql, _conn, _tx);
            cmd.Parameters.Add(new NpgsqlParameter { Value = full ?? "" });
            LoadNameCase();
            using var r = cmd.ExecuteReader();
            WriteResult(r, ctx, null);
        }

        /// <summary>
        /// CREATE FUNCTION name(...) RETURNS type AS BEGIN ... END, as T-SQL writes a scalar
        /// function: the body's DECLARE, EXEC ... @v OUTPUT, SET/SELECT @v = and RETURN become
        /// PL/pgSQL.
        /// </summary>
        private void CreateRoutine(List<Token> tokens, Ctx ctx)
        {
            var w = TSqlRewriter.Words(tokens);
            string text = TSqlLexer.Render(tokens);
            int returns = w.FindIndex(x => x.Is("RETURNS"));
            int asAt = w.FindIndex(returns + 1, x => x.Is("AS"));
            int begin = asAt < 0 ? -1 : w.FindIndex(asAt, x => x.Is("BEGIN"));
            // Only CREATE FUNCTION in this form is rewritten; a T-SQL CREATE PROCEDURE, which SQL
            // Server accepts, fails here with 102, as does a body holding IF or any statement
            // other than those listed above.
            if (returns < 0 || begin < 0 || !w[^1].Is("END") || !w[2 ..].Any() || !w[1].Is("FUNCTION"))
            {
                Log.Write("cannot rewrite (routine body): " + text);
                throw new TdsErrorException(102, 15, "The stand-in can't rewrite this routine.");
            }
            var unknown = new List<string>();
            int open = w.FindIndex(x => x.IsOp("("));
            string name = TSqlRewriter.Rewrite(w.GetRange(2, open - 2), Database, unknown);
            var paramTokens = TSqlRewriter.SplitArgs(w.GetRange(open + 1, TSqlRewriter.Close(w, open) - open - 1));
            var pgParams = paramTokens.Select(p => Var(p[0].Text) + " " + TSqlRewriter.Rewrite(p.Skip(1).ToList(), Database, unknown));
            string retType = TSqlRewriter.Rewrite(w.GetRange(returns + 1, asAt - returns - 1), Database, unknown);
            int bodyAt = tokens.IndexOf(w[begin]);
            var body = TSqlRewriter.Parse(TSqlLexer.Render(tokens.GetRange(bodyAt, tokens.Count - bodyAt)));
            var decl = new StringBuilder();
            var code = new StringBuilder();
            foreach (var s in body) BodyStatement(s, decl, code, unknown);
            foreach (var u in unknown) Log.Write("cannot rewrite (" + u + "): " + text);
            if (unknown.Count > 0) throw new TdsErrorException(102, 15, "The stand-in can't rewrite this routine.");
            string sql = "CREATE FUNCTION " + name + "(" + string.Join(", ", pgParams) + ") RETURNS " + retType +
                " LANGUAGE plpgsql AS $standin$ " + (decl.Length > 0 ? "DECLARE " + decl : "") + "BEGIN " + code + "END $standin$";
            NonQuery(sql);
            Done(ctx, 0, false);
        }

        private static string Var(string tsqlVariable) => "\"v_" + tsqlVariable.TrimStart('@').ToLowerInvariant() + "\"";

        private void BodyStatement(Stmt s, StringBuilder decl, StringBuilder code, List<string> unknown)
        {
            if (s is BlockStmt b) { foreach (var x in b.Body) BodyStatement(x, decl, code, unknown); return; }
            if (!(s is SimpleStmt ss)) { unknown.Add("IF in a routine body"); return; }
            var w = TSqlRewriter.Words(ss.Tokens);
            if (w.Count == 0) return;
            // T-SQL variables become PL/pgSQL ones
            List<Token> Vars(IEnumerable<Token> t) => t.Select(x => x.Kind == Tk.Variable ? new Token(Tk.Word, Var(x.Text)) : x).ToList();
            if (w[0].Is("DECLARE"))
            {
                foreach (var v in TSqlRewriter.SplitArgs(w.Skip(1).ToList()))
                    decl.Append(Var(v[0].Text)).Append(' ').Append(TSqlRewriter.Rewrite(v.Skip(v.Count > 2 && v[1].Is("AS") ? 2 : 1).ToList(), Database, unknown)).Append("; ");
            }
            else if (w[0].Is("RETURN"))
                code.Append("RETURN ").Append(TSqlRewriter.Rewrite(Vars(w.Skip(1)), Database, unknown)).Append("; ");
            else if ((w[0].Is("SET") || w[0].Is("SELECT")) && w.Count > 2 && w[1].Kind == Tk.Variable && w[2].IsOp("="))
                code.Append(Var(w[1].Text)).Append(" := ").Append(TSqlRewriter.Rewrite(Vars(w.Skip(3)), Database, unknown)).Append("; ");
            else if (w[0].Is("EXEC") || w[0].Is("EXECUTE"))
            {
                int end = 1;
                while (end < w.Count && (w[end].IsName || w[end].IsOp("."))) end++;
                string fn = TSqlRewriter.Rewrite(w.GetRange(1, end - 1), Database, unknown);
                string target = null;
                var args = new List<string>();
                foreach (var a in TSqlRewriter.SplitArgs(w.Skip(end).ToList()))
                {
                    if (a.Count == 2 && a[0].Kind == Tk.Variable && (a[1].Is("OUTPUT") || a[1].Is("OUT"))) { target = Var(a[0].Text); continue; }
                    // xp_instance_regread's trailing 'no_output' only silences its messages
                    if (a.Count == 1 && a[0].Kind == Tk.String && a[0].Text.Equals("no_output", StringComparison.OrdinalIgnoreCase)) continue;
                    args.Add(TSqlRewriter.Rewrite(Vars(a), Database, unknown));
                }
                string call = fn + "(" + string.Join(", ", args) + ")";
                code.Append(target != null ? target + " := " + call : "PERFORM " + call).Append("; ");
            }
            else unknown.Add("statement in a routine body");
        }

        // ------------------------------------------------------------------ FOR XML AUTO

        /// <summary>
        /// SELECT ... FOR XML AUTO: PostgreSQL runs the SELECT; each row becomes an element named
        /// after the first table of the FROM clause, its non-null columns the attributes, sent as
        /// one xml value.
        /// </summary>
        private void ForXmlAuto(List<Token> select, Ctx ctx)
        {
            int from = select.FindIndex(x => x.Is("FROM"));
            // The element takes the first word after FROM, not the alias SQL Server would use, and
            // rows of joined tables are not nested as SQL Server's AUTO mode nests them.
            string element = from > 0 && from + 1 < select.Count ? select[from + 1].Name : "row";
            var unknown = new List<string>();
            string sql = TSqlRewriter.Rewrite(select, Database, unknown);
            Unknown(unknown, TSqlRewriter.Join(select));
            using var cmd = Command(sql, ctx);
            var sb = new StringBuilder();
            WithParamRetry(cmd, () =>
            {
                using var r = cmd.ExecuteReader();
                var settings = new XmlWriterSettings { OmitXmlDeclaration = true, ConformanceLevel = ConformanceLevel.Fragment };
                using var xw = XmlWriter.Create(sb, settings);
                while (r.Read())
                {
                    xw.WriteStartElement(XmlConvert.EncodeLocalName(element));
                    for (int i = 0; i < r.FieldCount; i++)
                    {
                        if (r.IsDBNull(i) || r.GetDataTypeName(i) == "xml") continue;
                        object v = r.GetValue(i);
                        string s = v is byte[] bytes ? Convert.ToBase64String(bytes) : v is DateTime d ? d.ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture) : v is bool bo ? (bo ? "1" : "0") : Text(v);
                        xw.WriteAttributeString(XmlConvert.EncodeLocalName(ColumnName(r.GetName(i), select)), s);
                    }
                    for (int i = 0; i < r.FieldCount; i++)
                        if (!r.IsDBNull(i) && r.GetDataTypeName(i) == "xml") xw.WriteRaw(r.GetString(i));
                    xw.WriteEndElement();
                }
                return 0;
            });
            var col = new TdsColumn { Type = TdsType.Xml, Name = "XML_F52E2B61-18A1-11d1-B105-00805F49916B" };
            ctx.W.ColMetaData(new[] { col });
            ctx.W.Row(new[] { col }, new object[] { sb.ToString() });
            Done(ctx, 1, true, true);
        }
    }
}
