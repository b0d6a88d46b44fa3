/*
 * SQL join kinds: cross, inner, and left, right or full outer.
 */
namespace TorriRa.BusinessLayer.DataAccess.Sql
{
    public enum JoinType { CrossJoin, InnerJoin, LeftOuter, RightOuter, FullOuter }
}
