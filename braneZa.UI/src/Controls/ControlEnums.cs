/*
 * Three small enums for row change actions, table grouping drill states and tear-off panel states.
 */
namespace TorriRa.UI.Controls
{
    public enum RowChangeActionType
    {
        Add,
        Delete,
        NoAction
    }

    public enum TableGroupingDrillType
    {
        None,
        Expanded,
        Collapsed
    }

    public enum TearOffState
    {
        Hidden,
        Floating,
        Docked
    }
}
