/*
 * Turns the SQL join and comparison enums into the keyword or operator text used in SQL
 * statements, returning null for any enum value that has no case.
 */
namespace TorriRa.BusinessLayer.DataAccess
{
    public class Conversions
    {
        /// <summary>
        /// Maps each of the five join types to its SQL keyword phrase; for example LeftOuter gives
        /// "LEFT OUTER JOIN". Callers must handle null for any other value.
        /// </summary>
        public static string StringFromJoinType(BusinessLayer.DataAccess.Sql.JoinType joinType)
        {
            switch ( joinType )
            {
                case BusinessLayer.DataAccess.Sql.JoinType.CrossJoin:
                    return "CROSS JOIN";
                case BusinessLayer.DataAccess.Sql.JoinType.FullOuter:
                    return "FULL OUTER JOIN";
                case BusinessLayer.DataAccess.Sql.JoinType.InnerJoin:
                    return "INNER JOIN";
                case BusinessLayer.DataAccess.Sql.JoinType.LeftOuter:
                    return "LEFT OUTER JOIN";
                case BusinessLayer.DataAccess.Sql.JoinType.RightOuter:
                    return "RIGHT OUTER JOIN";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Maps the six relation types to comparison operators; NotEqual yields the "&lt;&gt;"
        /// form, and unlisted values give null.
        /// </summary>
        public static string StringFromRelationType(BusinessLayer.DataAccess.Sql.RelationType type)
        {
            switch ( type )
            {
                case BusinessLayer.DataAccess.Sql.RelationType.Equal:
                    return "=";
                case BusinessLayer.DataAccess.Sql.RelationType.NotEqual:
                    return "<>";
                case BusinessLayer.DataAccess.Sql.RelationType.GreaterThan:
                    return ">";
                case BusinessLayer.DataAccess.Sql.RelationType.GreaterThanOrEqual:
                    return ">=";
                case BusinessLayer.DataAccess.Sql.RelationType.LessThan:
                    return "<";
                case BusinessLayer.DataAccess.Sql.RelationType.LessThanOrEqual:
                    return "<=";
                default:
                    return null;
            }
        }
    }
}
