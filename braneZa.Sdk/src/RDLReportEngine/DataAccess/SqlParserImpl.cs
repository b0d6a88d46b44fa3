using System;
using System.Linq;
using System.Text.RegularExpressions;
using TorriRa.BusinessLayer.DataAccess.Sql;

namespace TorriRa.RDLReportEngine.DataAccess {
  public sealed class SqlParserImpl : SqlParser {
    const string SELECT = "select";
    const string FROM = "from";
    private string _sqlStmt;

    internal SqlParserImpl() { }
    /// <summary>
    /// Only stores the trimmed text; nothing is checked until a clause is requested.
    /// </summary>
    public override void Parse(string sqlStmt) {
      this._sqlStmt = sqlStmt.Trim();
    }

    public override bool IsValid {
      get { return false; }
    }

    /// <summary>
    /// Returns the text between the first "select" and the first "from", both matched
    /// case-insensitively as whole words; e.g. "SELECT a, b FROM t" gives "a, b".
    /// </summary>
    public override string GetSelectListClause() {
      string lower = this._sqlStmt.ToLower();
      int selectIndex = IndexOfKeyword(lower, SELECT, 0);
      selectIndex += SELECT.Length;
      int fromIndex = IndexOfKeyword(lower, FROM, selectIndex);
       string clause = this._sqlStmt.Substring(selectIndex, fromIndex-selectIndex).Trim();
       return clause;
    }

    public override string GetFromClause() {
      return GetClause(SqlKeywords.From, SqlKeywords.Where, SqlKeywords.GroupBy, SqlKeywords.OrderBy);
    }

    public override string GetWhereClause() {
      return GetClause(SqlKeywords.Where, SqlKeywords.GroupBy, SqlKeywords.OrderBy);
    }

    public override string GetGroupByClause() {
      return GetClause(SqlKeywords.GroupBy, SqlKeywords.OrderBy);
    }

    public override string GetOrderByClause() {
      return GetClause(SqlKeywords.OrderBy);
    }

    /// <summary>
    /// Returns the text after the first occurrence of keyword up to the first of the later
    /// clause keywords that follows it, matched case-insensitively; empty when the statement has
    /// no such clause. E.g. "SELECT a FROM t WHERE x = 1" gives "t" for FROM.
    /// </summary>
    private string GetClause(string keyword, params string[] laterKeywords) {
      string lower = this._sqlStmt.ToLower();
      int start = IndexOfKeyword(lower, keyword.ToLower(), 0);
      if (start < 0)
        return string.Empty;
      start += keyword.Length;
      int end = lower.Length;
      foreach (string later in laterKeywords) {
        int index = IndexOfKeyword(lower, later.ToLower(), start);
        if (index >= 0 && index < end)
          end = index;
      }
      return this._sqlStmt.Substring(start, end - start).Trim();
    }

    /// <summary>
    /// Index of keyword as a whole word from start on, outside [bracketed] names, or -1; so a
    /// column such as ValidFrom or [From] does not end the select list.
    /// </summary>
    private static int IndexOfKeyword(string lower, string keyword, int start) {
      Match match = new Regex(@"\b" + Regex.Escape(keyword) + @"\b(?![^\[]*\])").Match(lower, start);
      return match.Success ? match.Index : -1;
    }
  }

  public sealed class SqlKeywords {
    public const string Select = "SELECT";
    public const string From = "FROM";
    public const string Where = "WHERE";
    public const string GroupBy = "GROUP BY";
    public const string OrderBy = "ORDER BY";
    public const string And = "AND";
    public SqlKeywords() {
    }
  }

  public sealed class Clauses {
    public Clauses() {
    }
  }
}
