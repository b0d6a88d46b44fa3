/*
 * Nine usages numbered 0 to 8; NotUsed is 7 and Default is 8.
 */
using System;

namespace DravoTec.WinForms
{
	public enum FieldUsage
	{
		Label = 0,
		Value = 1,
		XValue = 2,
		KeyLabel = 3,
		FromValue = 4,
		ColumnHeading = 5,
		RowHeading = 6,
		NotUsed = 7,
		Default = 8,
	}
}
