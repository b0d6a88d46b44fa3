/*
 * Resizes a table row's height, in inches, through the ResizeItemCommand base using the SetSize
 * and GetSize hooks.
 */
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
  public class TableResizeRowCommand : ResizeItemCommand<TableRow>
	{
    public TableResizeRowCommand(TableRow row, double newSize) : 
      base(row, newSize)
    {}

    protected override bool SetSize(TableRow item, double size)
    {
      // Returns false without assigning when the height already equals the requested size exactly.
      if (item.Height.Inches == size)
      {
        return false;
      }
      item.Height.Inches = size;
      return true;
    }

    protected override double GetSize(TableRow item)
    {
      return item.Height.Inches;
    }
  }
}
