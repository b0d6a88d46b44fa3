using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
	internal static class TableCommandUtil
	{
		/// <summary>
		/// Turns an index relative to the reference item into an insert index; with After, a
		/// relative index of 2 gives 3, with any other position it stays 2.
		/// </summary>
		public static int GetAdjustedIndex(int relativeIndex, Constants.InsertPosition insertPosition)
		{
			// relative index is non-adjusted index i.e. relative to the position passed in to command
			if (insertPosition == Constants.InsertPosition.After)
			{
				return relativeIndex + 1;
			}

			return relativeIndex;
		}

		public static Table GetParentTable(TableGroup tbGroup)
		{
			// Assumes the group sits two levels below its Table; any other nesting makes this cast
			// throw.
			return (Table)tbGroup.ParentElement.ParentElement;
		}
	}
}
