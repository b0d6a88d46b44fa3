// Part of the SQL Server stand-in (see Program.cs): splits a T-SQL batch into statements and
// rewrites the T-SQL forms TorriRa's core and System.Data.SqlClient send into PostgreSQL's.
// Only those forms are rewritten; the rest passes through as written.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SqlServerStandIn
{
    internal abstract class Stmt { }

    internal sealed class SimpleStmt : Stmt
    {
        public List<Token> Tokens;
        public SimpleStmt(List<Token> t) { Tokens = t; }
        public override string ToString() => TSqlLexer.Render(Tokens);
    }

    internal sealed class IfStmt : Stmt
    {
        public List<Token> Condition;
        public Stmt Then, Else;
    }

    internal sealed class BlockStmt : Stmt
    {
        public List<Stmt> Body = new List<Stmt>();
    }

    internal static class TSqlRewriter
    {
        private static readonly HashSet<string> StatementStarts = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "CREATE", "DROP", "EXEC", "EXECUTE", "SELECT", "INSERT", "UPDATE", "DELETE", "GRANT", "ALTER", "BEGIN",
            "PRINT", "RETURN", "SET", "USE", "DECLARE", "TRUNCATE",
        };

        // ---------------------------------------------------------------- splitting

        public static List<Stmt> Parse(string sql)
        {
            var toks = TSqlLexer.Lex(sql).ToList();
            int p = 0;
            var list = new List<Stmt>();
            while (true)
            {
                var s = ParseOne(toks, ref p, false);
                if (s == null) break;
                list.Add(s);
            }
            return list;
        }

        private static void SkipSpace(List<Token> t, ref int p, bool semicolons)
        {
            while (p < t.Count && (t[p].Kind == Tk.Space || semicolons && t[p].IsOp(";"))) p++;
        }

        private static Stmt ParseOne(List<Token> t, ref int p, bool inBlock)
        {
            SkipSpace(t, ref p, true);
            if (p >= t.Count) return null;
            if (t[p].Is("IF"))
            {
                p++;
                var ifs = new IfStmt { Condition = new List<Token>() };
                int depth = 0;
                while (p < t.Count)
                {
                    var k = t[p];
                    if (k.IsOp("(")) depth++;
                    else if (k.IsOp(")")) depth--;
                    else if (depth == 0 && k.Kind == Tk.Word && StatementStarts.Contains(k.Text) && ifs.Condition.Any(x => x.Kind != Tk.Space)) break;
                    ifs.Condition.Add(k);
                    p++;
                }
                ifs.Then = ParseOne(t, ref p, inBlock);
                int q = p;
                SkipSpace(t, ref q, true);
                if (q < t.Count && t[q].Is("ELSE")) { p = q + 1; ifs.Else = ParseOne(t, ref p, inBlock); }
                return ifs;
            }
            if (t[p].Is("BEGIN") && !NextWordIs(t, p, "TRAN", "TRANSACTION", "TRY", "CATCH"))
            {
                p++;
                var block = new BlockStmt();
                while (true)
                {
                    SkipSpace(t, ref p, true);
                    if (p >= t.Count) break;
                    if (t[p].Is("END")) { p++; break; }
                    var s = ParseOne(t, ref p, true);
                    if (s == null) break;
                    block.Body.Add(s);
                }
                return block;
            }
            var tokens = new List<Token>();
            bool wholeRest = t[p].Is("CREATE") && NextWordIs(t, p, "FUNCTION", "PROCEDURE", "PROC", "TRIGGER");
            int d = 0;
            while (p < t.Count)
            {
                var k = t[p];
                if (!wholeRest && d == 0)
                {
                    if (k.IsOp(";")) { p++; break; }
                    if (k.Is("ELSE") || (inBlock && k.Is("END"))) break;
                    // T-SQL lets statements follow one another without ';': inside a block a new
                    // statement begins at one of these words
                    // SET option ON|OFF, which the client appends without ';' (SET FMTONLY OFF)
                    if (tokens.Count > 0 && k.Is("SET") && IsSetOption(t, p)) break;
                    if (inBlock && tokens.Count > 0 && k.Kind == Tk.Word && (k.Is("EXEC") || k.Is("RETURN") || k.Is("DECLARE") || k.Is("SET") && !tokens.Any(x => x.Is("UPDATE")) || k.Is("IF"))) break;
                }
                if (k.IsOp("(")) d++;
                else if (k.IsOp(")")) d--;
                tokens.Add(k);
                p++;
            }
            while (tokens.Count > 0 && tokens[^1].Kind == Tk.Space) tokens.RemoveAt(tokens.Count - 1);
            return new SimpleStmt(tokens);
        }

        private static bool IsSetOption(List<Token> t, int p)
        {
            var next = t.Skip(p + 1).Where(x => x.Kind != Tk.Space).Take(2).ToList();
            return next.Count == 2 && next[0].Kind == Tk.Word && (next[1].Is("ON") || next[1].Is("OFF"));
        }

        private static bool NextWordIs(List<Token> t, int p, params string[] words)
        {
            int q = p + 1;
            while (q < t.Count && t[q].Kind == Tk.Space) q++;
            return q < t.Count && words.Any(w => t[q].Is(w));
        }

        public static List<Token> Words(List<Token> t) => t.Where(x => x.Kind != Tk.Space).ToList();

        // ---------------------------------------------------------------- names

        /// <summary>A T-SQL identifier as PostgreSQL reads it. SQL Server compares names without
        /// regard to case; PostgreSQL folds unquoted names to lower case, so a bracketed name
        /// becomes the quoted lower-case name.</summary>
        public static string PgName(string name) => "\"" + name.ToLowerInvariant().Replace("\"", "\"\"") + "\"";

        public static string PgLiteral(string s) => "'" + s.Replace("'", "''") + "'";

        // ---------------------------------------------------------------- expression rewriting

        /// <summary>
        /// Rewrites one statement (or expression) into PostgreSQL's forms. currentDb is the
        /// SQL Server name of the connection's database; unknown notes what could not be rewritten.
        /// </summary>
        public static string Rewrite(List<Token> input, string currentDb, List<string> unknown)
        {
            var t = input.Where(x => x.Kind != Tk.Space).Select(x => new Token(x.Kind, x.Text) { Unicode = x.Unicode }).ToList();
            MultipartNames(t, currentDb, unknown);
            InformationSchema(t);
            Types(t);
            SelectAliases(t);
            XmlMethods(t, unknown);
            Top(t);
            return Join(t);
        }

        /// <summary>Renders tokens as PostgreSQL text.</summary>
        public static string Join(List<Token> t)
        {
            var sb = new StringBuilder();
            Token prev = null;
            foreach (var k in t)
            {
                if (prev != null && NeedsSpace(prev, k)) sb.Append(' ');
                sb.Append(Pg(k));
                prev = k;
            }
            return sb.ToString();
        }

        private static bool NeedsSpace(Token a, Token b)
        {
            if (a.IsOp(".") || b.IsOp(".") || b.IsOp(",") || b.IsOp(")") || a.IsOp("(") || b.IsOp(";")) return false;
            if (b.IsOp("(") && (a.Kind == Tk.Word || a.Kind == Tk.Bracketed || a.Kind == Tk.Quoted) && !IsKeyword(a)) return false;
            if (a.IsOp("::") || b.IsOp("::")) return false;
            return true;
        }

        private static readonly HashSet<string> Keywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "IN", "EXISTS", "AND", "OR", "NOT", "ON", "AS", "FROM", "WHERE", "SELECT", "VALUES", "INTO", "TABLE", "KEY", "JOIN", "APPLY", "LATERAL", "USING", "WHEN", "THEN", "ELSE",
        };

        private static bool IsKeyword(Token t) => t.Kind == Tk.Word && Keywords.Contains(t.Text);

        private static string Pg(Token k)
        {
            switch (k.Kind)
            {
                case Tk.Bracketed: return PgName(k.Text);
                case Tk.Quoted: return "\"" + k.Text.Replace("\"", "\"\"") + "\"";
                case Tk.String: return PgLiteral(k.Text);
                case Tk.Hex: return "'\\x" + k.Text.ToLowerInvariant() + "'::bytea";
                default: return k.Text;
            }
        }

        private static Token W(string text) => new Token(Tk.Word, text);
        private static Token Op(string text) => new Token(Tk.Op, text);

        /// <summary>db.schema.name, db..name: the database part names the current database (or
        /// master for the server-wide objects every database holds in its sys schema).</summary>
        private static void MultipartNames(List<Token> t, string currentDb, List<string> unknown)
        {
            for (int i = 0; i + 2 < t.Count; i++)
            {
                if (!t[i].IsName || !t[i + 1].IsOp(".") || (i > 0 && t[i - 1].IsOp("."))) continue;
                int schemaAt, nameAt;
                if (t[i + 2].IsOp(".") && i + 3 < t.Count && t[i + 3].IsName) { schemaAt = -1; nameAt = i + 3; }
                else if (t[i + 2].IsName && i + 4 < t.Count && t[i + 3].IsOp(".") && t[i + 4].IsName) { schemaAt = i + 2; nameAt = i + 4; }
                else continue;
                if (nameAt + 1 < t.Count && t[nameAt + 1].IsOp("(") && XmlMethodNames.Contains(t[nameAt].Text)) continue;
                string db = t[i].Name;
                string schema = schemaAt < 0 ? "dbo" : t[schemaAt].Name;
                bool master = db.Equals("master", StringComparison.OrdinalIgnoreCase);
                bool sysObject = schema.Equals("sys", StringComparison.OrdinalIgnoreCase) || t[nameAt].Name.StartsWith("xp_", StringComparison.OrdinalIgnoreCase)
                    || t[nameAt].Name.StartsWith("sys", StringComparison.OrdinalIgnoreCase);
                // A name in any database other than the current one, except master's sys objects,
                // is still mapped onto the same schema and name in the current connection's
                // database and only noted in unknown, unlike SQL Server, which resolves it in the
                // database it names.
                if (master && sysObject) schema = "sys";
                else if (!db.Equals(currentDb, StringComparison.OrdinalIgnoreCase))
                    unknown.Add("reference into another database: " + db + "." + schema + "." + t[nameAt].Name);
                var repl = new List<Token> { schemaAt >= 0 && !(master && sysObject) ? t[schemaAt] : W(schema.ToLowerInvariant()), Op("."), t[nameAt] };
                t.RemoveRange(i, nameAt - i + 1);
                t.InsertRange(i, repl);
            }
        }

        private static readonly HashSet<string> XmlMethodNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "exist", "value", "nodes", "query", "modify" };

        private static readonly HashSet<string> InformationSchemaViews = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "TABLES", "VIEWS", "COLUMNS", "ROUTINES", "PARAMETERS", "VIEW_COLUMN_USAGE", "TABLE_CONSTRAINTS",
        };

        /// <summary>INFORMATION_SCHEMA.x: the views of catalog.sql that answer as SQL Server does.</summary>
        private static void InformationSchema(List<Token> t)
        {
            for (int i = 0; i + 2 < t.Count; i++)
                if (t[i].IsName && t[i].Text.Equals("INFORMATION_SCHEMA", StringComparison.OrdinalIgnoreCase) && t[i + 1].IsOp(".")
                    && InformationSchemaViews.Contains(t[i + 2].Text) && (i == 0 || !t[i - 1].IsOp(".")))
                    t[i] = W("information_schema_tsql");
        }

        /// <summary>Type names PostgreSQL spells differently and that take a length (the others
        /// are domains in catalog.sql).</summary>
        private static void Types(List<Token> t)
        {
            for (int i = 0; i < t.Count; i++)
            {
                if (t[i].Kind != Tk.Word && t[i].Kind != Tk.Bracketed) continue;
                string name = t[i].Text.ToLowerInvariant();
                if (i > 0 && t[i - 1].IsOp(".")) continue;
                bool max = i + 3 < t.Count && t[i + 1].IsOp("(") && t[i + 2].Is("max") && t[i + 3].IsOp(")");
                bool len = i + 3 < t.Count && t[i + 1].IsOp("(") && t[i + 2].Kind == Tk.Number && t[i + 3].IsOp(")");
                string repl = null;
                switch (name)
                {
                    case "nvarchar": case "varchar": repl = max ? "text" : "varchar"; break;
                    case "nchar": repl = "char"; break;
                    case "varbinary": case "binary": repl = "bytea"; break;
                    // BIT is PostgreSQL grammar for its bit strings; T-SQL's bit is the domain sys.bit
                    case "bit":
                        if (i == 0 || !(t[i - 1].IsName || t[i - 1].Kind == Tk.Variable || t[i - 1].Is("AS")) || len || max) continue;
                        repl = "sys.bit"; break;
                    default: continue;
                }
                if (name == "varchar" && !max) continue;
                if (t[i].Kind == Tk.Bracketed && !(len || max)) { if (i + 1 < t.Count && (t[i + 1].IsOp(",") || t[i + 1].IsOp(")"))) { } else continue; }
                t[i] = W(repl);
                if (max || (len && repl == "bytea")) t.RemoveRange(i + 1, 3);
            }
        }

        /// <summary>SELECT alias = expr becomes SELECT expr AS alias.</summary>
        private static void SelectAliases(List<Token> t)
        {
            for (int i = 0; i < t.Count; i++)
            {
                if (!t[i].Is("SELECT")) continue;
                int depth = 0;
                int itemStart = i + 1;
                if (itemStart < t.Count && (t[itemStart].Is("DISTINCT") || t[itemStart].Is("ALL"))) itemStart++;
                for (int j = itemStart; j <= t.Count; j++)
                {
                    bool end = j == t.Count || depth == 0 && (t[j].Is("FROM") || t[j].Is("WHERE") || t[j].Is("INTO") || t[j].Is("UNION") || t[j].Is("FOR") || t[j].Is("ORDER") || t[j].IsOp(")") );
                    if (end || depth == 0 && t[j].IsOp(","))
                    {
                        // item is t[itemStart..j)
                        if (j - itemStart >= 3 && t[itemStart].IsName && t[itemStart + 1].IsOp("=") && !(t[itemStart].Kind == Tk.Word && t[itemStart].Text.StartsWith("@")))
                        {
                            var alias = t[itemStart];
                            t.RemoveRange(itemStart, 2);
                            j -= 2;
                            t.Insert(j, W("AS")); t.Insert(j + 1, alias);
                            j += 2;
                        }
                        if (end) break;
                        itemStart = j + 1;
                        continue;
                    }
                    if (t[j].IsOp("(")) depth++;
                    else if (t[j].IsOp(")")) depth--;
                }
            }
        }

        /// <summary>TOP (n) / TOP n becomes LIMIT n at the end of that SELECT.</summary>
        private static void Top(List<Token> t)
        {
            for (int i = 0; i < t.Count; i++)
            {
                if (!t[i].Is("SELECT")) continue;
                int k = i + 1;
                if (k < t.Count && (t[k].Is("DISTINCT") || t[k].Is("ALL"))) k++;
                // Only TOP right after SELECT (or SELECT DISTINCT/ALL) is rewritten; TOP in
                // INSERT, UPDATE or DELETE, and a PERCENT or WITH TIES after the count, which SQL
                // Server accepts, are left in place as written.
                if (k >= t.Count || !t[k].Is("TOP")) continue;
                List<Token> n;
                int len;
                if (t[k + 1].IsOp("("))
                {
                    int close = Close(t, k + 1);
                    n = t.GetRange(k + 1, close - k);
                    len = close - k + 1;
                }
                else { n = new List<Token> { t[k + 1] }; len = 2; }
                t.RemoveRange(k, len);
                // the end of this SELECT: the closing parenthesis of its level, or the end
                int depth = 0, e = k;
                for (; e < t.Count; e++)
                {
                    if (t[e].IsOp("(")) depth++;
                    else if (t[e].IsOp(")")) { if (depth == 0) break; depth--; }
                    else if (depth == 0 && t[e].Is("FOR") && e + 1 < t.Count && t[e + 1].Is("XML")) break;
                }
                var lim = new List<Token> { W("LIMIT") };
                lim.AddRange(n);
                t.InsertRange(e, lim);
            }
        }

        public static int Close(List<Token> t, int open)
        {
            int depth = 0;
            for (int i = open; i < t.Count; i++)
            {
                if (t[i].IsOp("(")) depth++;
                else if (t[i].IsOp(")") && --depth == 0) return i;
            }
            return t.Count - 1;
        }

        // ---------------------------------------------------------------- xml

        /// <summary>
        /// xml methods: col.exist('p') = 1, col.value('p', 'type'), CROSS APPLY col.nodes('p')
        /// AS t(c); computed with PostgreSQL's xpath.
        /// </summary>
        private static void XmlMethods(List<Token> t, List<string> unknown)
        {
            // alias.column of each nodes() row: a node, where SQL Server's relative paths start
            var nodeColumns = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i + 1 < t.Count; i++)
            {
                if (!t[i].Is("nodes") || !t[i + 1].IsOp("(") || i == 0 || !t[i - 1].IsOp(".")) continue;
                int k = Close(t, i + 1) + 1;
                if (k < t.Count && t[k].Is("AS")) k++;
                if (k + 2 < t.Count && t[k].IsName && t[k + 1].IsOp("(") && t[k + 2].IsName) nodeColumns.Add(t[k].Text + "." + t[k + 2].Text);
            }
            for (int i = 0; i + 3 < t.Count; i++)
            {
                if (!t[i].IsOp(".") || !t[i + 2].IsOp("(") ) continue;
                string method = t[i + 1].Kind == Tk.Word ? t[i + 1].Text.ToLowerInvariant() : null;
                // modify(), SQL Server's XML update method, is not among these, so a .modify(...)
                // call passes through unchanged.
                if (method != "exist" && method != "value" && method != "nodes" && method != "query") continue;
                // the xml expression: the name chain before the dot
                int s = i - 1;
                while (s - 2 >= 0 && t[s - 1].IsOp(".") && t[s - 2].IsName) s -= 2;
                if (s < 0 || !t[s].IsName) continue;
                var target = t.GetRange(s, i - s);
                int close = Close(t, i + 2);
                var args = SplitArgs(t.GetRange(i + 3, close - i - 3));
                bool node = target.Count == 3 && nodeColumns.Contains(target[0].Text + "." + target[2].Text);
                var path = XPathArg(args[0], node);
                var repl = new List<Token>();
                if (method == "exist")
                {
                    // xpath(...) yields the nodes (or the boolean) the path selects
                    int endAt = close;
                    bool negate = false;
                    if (close + 2 < t.Count && t[close + 1].IsOp("=") && t[close + 2].Kind == Tk.Number)
                    {
                        negate = t[close + 2].Text == "0";
                        endAt = close + 2;
                    }
                    repl.Add(W((negate ? "NOT " : "") + "sys.xml_exist("));
                    repl.AddRange(path); repl.Add(Op(",")); repl.AddRange(target); repl.Add(Op(")"));
                    t.RemoveRange(s, endAt - s + 1);
                    t.InsertRange(s, repl);
                    i = s;
                }
                else if (method == "query")
                {
                    repl.Add(W("sys.xml_query("));
                    repl.AddRange(path); repl.Add(Op(",")); repl.AddRange(target); repl.Add(Op(")"));
                    t.RemoveRange(s, close - s + 1);
                    t.InsertRange(s, repl);
                    i = s;
                }
                else if (method == "value")
                {
                    // SQL Server rejects value() unless its second argument is a string literal;
                    // here any other argument, or none, silently gives varchar.
                    string type = args.Count > 1 && args[1].Count == 1 && args[1][0].Kind == Tk.String ? args[1][0].Text : "varchar";
                    var tt = TSqlLexer.Lex(type).Where(x => x.Kind != Tk.Space).ToList();
                    Types(tt);
                    string pgType = Join(tt);
                    if (pgType.Equals("bit", StringComparison.OrdinalIgnoreCase)) pgType = "boolean";
                    repl.Add(W("CAST(sys.xml_value("));
                    repl.AddRange(path); repl.Add(Op(",")); repl.AddRange(target); repl.Add(Op(")"));
                    repl.Add(W("AS " + pgType)); repl.Add(Op(")"));
                    t.RemoveRange(s, close - s + 1);
                    t.InsertRange(s, repl);
                    i = s;
                }
                else
                {
                    // [CROSS|OUTER] APPLY target.nodes('p') [AS] alias(column)
                    int a = s - 1;
                    if (a < 1 || !t[a].Is("APPLY")) { unknown.Add("nodes() outside CROSS APPLY"); continue; }
                    bool outer = t[a - 1].Is("OUTER");
                    int k = close + 1;
                    if (k < t.Count && t[k].Is("AS")) k++;
                    if (k + 3 >= t.Count || !t[k + 1].IsOp("(")) { unknown.Add("nodes() without alias(column)"); continue; }
                    var alias = t[k]; var column = t[k + 2];
                    repl.Add(W(outer ? "LEFT JOIN LATERAL unnest(sys.xml_nodes(" : "CROSS JOIN LATERAL unnest(sys.xml_nodes("));
                    repl.AddRange(path); repl.Add(Op(",")); repl.AddRange(target); repl.Add(Op(")")); repl.Add(Op(")"));
                    repl.Add(W("AS")); repl.Add(alias); repl.Add(Op("(")); repl.Add(column); repl.Add(Op(")"));
                    if (outer) { repl.Add(W("ON")); repl.Add(W("true")); }
                    t.RemoveRange(a - 1, k + 3 - (a - 1) + 1);
                    t.InsertRange(a - 1, repl);
                    i = a - 1;
                }
            }
        }

        /// <summary>The path argument: a literal, where sql:variable("@v") becomes the
        /// parameter's value spliced in as an XPath string.</summary>
        private static List<Token> XPathArg(List<Token> arg, bool fromNode)
        {
            if (arg.Count != 1 || arg[0].Kind != Tk.String) return arg;
            string p = fromNode ? FromNode(arg[0].Text) : arg[0].Text;
            if (fromNode) arg = new List<Token> { new Token(Tk.String, p) };
            var parts = new List<Token>();
            int at = 0;
            while (true)
            {
                int v = p.IndexOf("sql:variable(", at, StringComparison.Ordinal);
                if (v < 0) break;
                int end = p.IndexOf(')', v);
                string name = p.Substring(v + 13, end - v - 13).Trim().Trim('"', '\'');
                if (parts.Count > 0) parts.Add(Op("||"));
                parts.Add(new Token(Tk.String, p.Substring(at, v - at)));
                parts.Add(Op("||")); parts.Add(W("sys.xpath_string(" + name + ")"));
                at = end + 1;
            }
            if (parts.Count == 0) return arg;
            parts.Add(Op("||")); parts.Add(new Token(Tk.String, p.Substring(at)));
            var r = new List<Token> { Op("(") }; r.AddRange(parts); r.Add(Op(")"));
            return r;
        }

        /// <summary>
        /// PostgreSQL evaluates a path from the document node; SQL Server evaluates a relative path
        /// on a nodes() row from that node. Each relative location path at the top of the
        /// expression gets /*/ (the node is the document's root element) in front.
        /// </summary>
        public static string FromNode(string p)
        {
            var sb = new StringBuilder();
            int depth = 0;
            bool start = true;
            for (int i = 0; i < p.Length; i++)
            {
                char c = p[i];
                if (c == '"' || c == '\'')
                {
                    int end = p.IndexOf(c, i + 1);
                    if (end < 0) end = p.Length - 1;
                    sb.Append(p, i, end - i + 1); i = end; start = false; continue;
                }
                if (char.IsWhiteSpace(c)) { sb.Append(c); continue; }
                if (depth == 0 && start)
                {
                    if (c == '@') sb.Append("/*/");
                    else if (c == '.' && (i + 1 >= p.Length || p[i + 1] != '.')) { sb.Append("/*"); start = false; continue; }
                    else if (char.IsLetter(c) || c == '_' || c == '*')
                    {
                        int j = i;
                        while (j < p.Length && (char.IsLetterOrDigit(p[j]) || p[j] == '_' || p[j] == '-' || p[j] == ':' || p[j] == '.' || p[j] == '*')) j++;
                        int k = j;
                        while (k < p.Length && char.IsWhiteSpace(p[k])) k++;
                        string word = p.Substring(i, j - i);
                        bool function = k < p.Length && p[k] == '(';
                        bool op = word == "and" || word == "or" || word == "div" || word == "mod";
                        if (!function && !op) sb.Append("/*/");
                        sb.Append(word); i = j - 1; start = op; continue;
                    }
                }
                if (c == '[') depth++;
                else if (c == ']') depth--;
                sb.Append(c);
                start = depth == 0 && (c == '(' || c == ',' || c == '=' || c == '<' || c == '>' || c == '|' || c == '+' || c == '-');
            }
            return sb.ToString();
        }

        public static List<List<Token>> SplitArgs(List<Token> t)
        {
            var res = new List<List<Token>> { new List<Token>() };
            int depth = 0;
            foreach (var k in t)
            {
                if (k.Kind == Tk.Space) continue;
                if (k.IsOp("(")) depth++;
                else if (k.IsOp(")")) depth--;
                if (depth == 0 && k.IsOp(",")) { res.Add(new List<Token>()); continue; }
                res[^1].Add(k);
            }
            if (res.Count == 1 && res[0].Count == 0) res.Clear();
            return res;
        }
    }
}
