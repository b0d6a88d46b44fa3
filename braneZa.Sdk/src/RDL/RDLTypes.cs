/*
 * Declares shared types for the report definition layer: a delegate for supplying custom data, the
 * contracts for parsed expressions, and enums used by naming, synchronisation and tokenising.
 */
using System;

namespace TorriRa.RDL
{
    /// <summary>
    /// The parameter's DataSet is not System.Data's, since only System is imported here; the return
    /// type is written out in full to name System.Data.DataSet.
    /// </summary>
    public delegate System.Data.DataSet GetCustomDataDelegate(DataSet rdlDataSet);

    internal enum GlobalNameCategory
    {
        ReportItem,
        GroupingDataset,
        DataRegion
    }

    /// <summary>
    /// Besides the general Evaluate, it offers typed variants that return a string, double,
    /// decimal, DateTime or bool directly.
    /// </summary>
    public interface IInternalExpression
    {
        TypeCode TypeCode();
        bool IsConstant();
        string WriteSource();
        Expression ParentExpression { get; set; }
        object Evaluate();
        string EvaluateString();
        double EvaluateDouble();
        decimal EvaluateDecimal();
        DateTime EvaluateDateTime();
        bool EvaluateBoolean();
        int PriorityCode { get; }
    }

    public interface IInternalNamedExpression
    {
        string Name { get; }
    }

    public enum RecursiveEnum
    {
        Recursive,
        Simple
    }

    internal enum SyncType
    {
        Add,
        Remove,
        Resolve
    }

    internal enum TokenTypes
    {
        AND,
        ANDALSO,
        BACKWARDSLASH,
        COMMA,
        CONCATENATE,
        DATETIME,
        DISPLAYIDENTIFIER,
        DOUBLE,
        EQUAL,
        EXP,
        FALSE,
        FORWARDSLASH,
        GREATERTHAN,
        GREATERTHANOREQUAL,
        IDENTIFIER,
        INTEGER,
        IS,
        LESSTHAN,
        LESSTHANOREQUAL,
        LIKE,
        LPAREN,
        MINUS,
        MODULUS,
        NOT,
        NOTEQUAL,
        NUMBER,
        OR,
        ORELSE,
        PLUS,
        QUOTE,
        RPAREN,
        SHIFTLEFT,
        SHIFTRIGHT,
        STAR,
        TRUE,
        TYPEOF,
        OTHER,
        XOR,
        EOF
    }
}
