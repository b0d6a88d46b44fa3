using System;

namespace DravoTec.WinForms
{
	public enum DataProviderFlags
	{
		ChangedEvent = 0,
		RequiredDataSize = 1,
		ColumnNames = 2,
		DelayReadToBind = 3,
	}
}
