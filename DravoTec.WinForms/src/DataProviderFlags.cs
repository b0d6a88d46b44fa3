using System;

namespace DravoTec.WinForms
{
	/// <summary>
	/// What a data provider offers; a set of bits, tested one by one (DataSourceSettings).
	/// </summary>
	[Flags]
	public enum DataProviderFlags
	{
		None = 0,
		ChangedEvent = 1,
		RequiredDataSize = 2,
		ColumnNames = 4,
		DelayReadToBind = 8,
	}
}
