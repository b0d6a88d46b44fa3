/*
 * Resizes a table column's width, in inches, through the ResizeItemCommand base using the SetSize
 * and GetSize hooks.
 */
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
  /// <summary>
  /// Resizes tablecolumn
  /// </summary>
  public class TableResizeColumnCommand : ResizeItemCommand<TableColumn>
	{
    public TableResizeColumnCommand(TableColumn column, double newSize) : 
      base(column, newSize)
    {}

    protected override bool SetSize(TableColumn item, double size)
    {
      // Returns false without assigning when the width already equals the requested size exactly.
      if (item.Width.Inches == size)
      {
        return false;
      }
      item.Width.Inches = size;
      return true;
    }

    protected override double GetSize(TableColumn item)
    {
      return item.Width.Inches;
    }
  }
}
