/*
 * Event delegates and enums for a matrix editor: each delegate passes the IMatrixEditorControl
 * sender plus a payload typed by T, either raw or wrapped in drill or move arguments.
 */
namespace TorriRa.UI.Controls
{
    public delegate void MatrixEditorDrillEventHandler<T>(IMatrixEditorControl sender, MatrixEditorDrillEventArgs<T> eventArgs);

    public delegate void MatrixEditorEventHandler<T>(IMatrixEditorControl sender, T eventData);

    public delegate void MatrixEditorItemMoveEventHandler<T>(IMatrixEditorControl sender, MatrixEditorItemMoveEventArgs<T> eventArgs);

    public enum MatrixEditorDrillType
    {
        None,
        Collapsed,
        Expanded
    }

    public enum MatrixEditorIntersectionType
    {
        Horizontal,
        Vertical,
        Mixed
    }

    /// <summary>
    /// Move types cover single steps up or down and jumps to either end.
    /// </summary>
    public enum MatrixEditorItemMoveType
    {
        MoveUp,
        MoveDown,
        MoveToBeginning,
        MoveToEnd
    }
}
