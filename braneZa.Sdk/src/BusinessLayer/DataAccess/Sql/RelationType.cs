/*
 * Six comparison relations: equal, not equal, and the four ordering tests.
 */
namespace TorriRa.BusinessLayer.DataAccess.Sql
{
    public enum RelationType { Equal, NotEqual, LessThan, LessThanOrEqual, GreaterThan, GreaterThanOrEqual }
}
