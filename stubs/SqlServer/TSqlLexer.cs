// Part of the SQL Server stand-in (see Program.cs): cuts T-SQL text into tokens.
using System;
using System.Collections.Generic;
using System.Text;

namespace SqlServerStandIn
{
    internal enum Tk { Word, Bracketed, Quoted, String, Number, Hex, Variable, Op, Space }

    internal sealed class Token
    {
        public Tk Kind;
        public string Text;     // as written (for Bracketed/Quoted/String: the inner value)
        public bool Unicode;    // N'...'

        public Token(Tk kind, string text) { Kind = kind; Text = text; }

        public bool Is(string word) => (Kind == Tk.Word) && string.Equals(Text, word, StringComparison.OrdinalIgnoreCase);
        public bool IsOp(string op) => Kind == Tk.Op && Text == op;
        /// <summary>A name: a word or a bracketed/quoted identifier.</summary>
        public bool IsName => Kind == Tk.Word || Kind == Tk.Bracketed || Kind == Tk.Quoted;
        public string Name => Text;

        public override string ToString() => Render();

        public string Render()
        {
            switch (Kind)
            {
                case Tk.Bracketed: return "[" + Text.Replace("]", "]]") + "]";
                case Tk.Quoted: return "\"" + Text.Replace("\"", "\"\"") + "\"";
                case Tk.String: return (Unicode ? "N'" : "'") + Text.Replace("'", "''") + "'";
                default: return Text;
            }
        }
    }

    internal static class TSqlLexer
    {
        public static List<Token> Lex(string sql)
        {
            var list = new List<Token>();
            int i = 0, n = sql.Length;
            while (i < n)
            {
                char c = sql[i];
                int start = i;
                if (char.IsWhiteSpace(c))
                {
                    while (i < n && char.IsWhiteSpace(sql[i])) i++;
                    list.Add(new Token(Tk.Space, " "));
                }
                else if (c == '-' && i + 1 < n && sql[i + 1] == '-')
                {
                    while (i < n && sql[i] != '\n') i++;
                    list.Add(new Token(Tk.Space, " "));
                }
                else if (c == '/' && i + 1 < n && sql[i + 1] == '*')
                {
                    int end = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = end < 0 ? n : end + 2;
                    list.Add(new Token(Tk.Space, " "));
                }
                else if ((c == 'N' || c == 'n') && i + 1 < n && sql[i + 1] == '\'')
                {
                    i++;
                    list.Add(new Token(Tk.String, Quoted(sql, ref i, '\'')) { Unicode = true });
                }
                else if (c == '\'')
                {
                    list.Add(new Token(Tk.String, Quoted(sql, ref i, '\'')));
                }
                else if (c == '"')
                {
                    list.Add(new Token(Tk.Quoted, Quoted(sql, ref i, '"')));
                }
                else if (c == '[')
                {
                    var sb = new StringBuilder();
                    i++;
                    while (i < n)
                    {
                        if (sql[i] == ']')
                        {
                            if (i + 1 < n && sql[i + 1] == ']') { sb.Append(']'); i += 2; continue; }
                            i++; break;
                        }
                        sb.Append(sql[i++]);
                    }
                    list.Add(new Token(Tk.Bracketed, sb.ToString()));
                }
                else if (c == '0' && i + 1 < n && (sql[i + 1] == 'x' || sql[i + 1] == 'X'))
                {
                    i += 2;
                    while (i < n && Uri.IsHexDigit(sql[i])) i++;
                    list.Add(new Token(Tk.Hex, sql.Substring(start + 2, i - start - 2)));
                }
                else if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(sql[i + 1])))
                {
                    while (i < n && (char.IsDigit(sql[i]) || sql[i] == '.')) i++;
                    if (i < n && (sql[i] == 'e' || sql[i] == 'E')) { i++; if (i < n && (sql[i] == '+' || sql[i] == '-')) i++; while (i < n && char.IsDigit(sql[i])) i++; }
                    list.Add(new Token(Tk.Number, sql.Substring(start, i - start)));
                }
                else if (c == '@' || c == '#' || char.IsLetter(c) || c == '_')
                {
                    i++;
                    while (i < n && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '@' || sql[i] == '#' || sql[i] == '$')) i++;
                    string w = sql.Substring(start, i - start);
                    list.Add(new Token(c == '@' ? Tk.Variable : Tk.Word, w));
                }
                else
                {
                    string two = i + 1 < n ? sql.Substring(i, 2) : null;
                    if (two == "<>" || two == "!=" || two == ">=" || two == "<=" || two == "::" || two == "||" || two == "!<" || two == "!>")
                    {
                        i += 2; list.Add(new Token(Tk.Op, two));
                    }
                    else
                    {
                        i++; list.Add(new Token(Tk.Op, c.ToString()));
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// An unclosed quote or identifier simply ends at the end of the text, unlike SQL Server,
        /// which rejects the batch for an unclosed quotation mark.
        /// </summary>
        private static string Quoted(string sql, ref int i, char q)
        {
            var sb = new StringBuilder();
            i++;
            while (i < sql.Length)
            {
                if (sql[i] == q)
                {
                    if (i + 1 < sql.Length && sql[i + 1] == q) { sb.Append(q); i += 2; continue; }
                    i++; break;
                }
                sb.Append(sql[i++]);
            }
            return sb.ToString();
        }

        public static string Render(IEnumerable<Token> tokens)
        {
            var sb = new StringBuilder();
            foreach (var t in tokens) sb.Append(t.Render());
            return sb.ToString().Trim();
        }
    }
}
