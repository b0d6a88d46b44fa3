using System;
using System.Linq;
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
    /// case-insensitively; e.g. "SELECT a, b FROM t" gives "a, b".
    /// </summary>
    public override string GetSelectListClause() {
      string lower = this._sqlStmt.ToLower();
      int selectIndex = lower.IndexOf(SELECT);
      selectIndex += SELECT.Length;
      int fromIndex = lower.IndexOf(FROM);
       string clause = this._sqlStmt.Substring(selectIndex, fromIndex-selectIndex).Trim();
       return clause;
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
