using System;
using TorriRa.UI.Controls;
namespace TorriRa.UI.Controls
{
	/// <summary>
	/// Provides notification when item in the MatrixEditor is selected for drill
	/// </summary>
	public class MatrixEditorDrillEventArgs<T> : EventArgs
	{
		#region Fields
		private T _drillItem;
		private MatrixEditorDrillType _drillType;
		#endregion

		#region Properties
		/// <summary>
		/// Gets the item to be drilled in/out of
		/// </summary>
		/// <value>an object object being drilled in/out of</value>
		public T DrillItem { get { return _drillItem; } }

		/// <summary>
		/// Gets the direction of the drill
		/// </summary>
		/// <value>one of the MatrixEditorDrillType values indicating the drill direction</value>
		public MatrixEditorDrillType DrillType { get { return _drillType; } }
		#endregion

		/// <summary>
		/// Creates a new instance of MatrixEditorDrillEventArgs class
		/// </summary>
		/// <param name="drillItem">the object being drilled in/out of</param>
		/// <param name="drillType">direction of the drill</param>
		public MatrixEditorDrillEventArgs(T drillItem, MatrixEditorDrillType drillType)
		{
			// Stored as given. A null item is accepted for reference types.
			_drillItem = drillItem;
			_drillType = drillType;
		}
	}
}
