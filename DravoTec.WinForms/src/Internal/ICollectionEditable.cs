using System;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// Collection that is told through EndEdit when an edit ends.
	/// </summary>
	public interface ICollectionEditable
	{
		void EndEdit();
	}
}
