using System;
using TorriRa.UI.Controls;
namespace TorriRa.UI.Controls
{
	/// <summary>
	/// Provides notification when an item is moved in the MatrixEditor
	/// </summary>
	public class MatrixEditorItemMoveEventArgs<T> : EventArgs
	{
		#region Fields
		private T _movedItem;
		private MatrixEditorItemMoveType _moveDirection;
		#endregion

		#region Properties
		/// <summary>
		/// Gets the object to be moved
		/// </summary>
		/// <value>the object to be moved</value>
		public T ItemToMove { get { return _movedItem; } }

		/// <summary>
		/// Gets the direction of the move
		/// </summary>
		/// <value>one of the MatrixEditorItemMoveType values depicting the move direction</value>
		public MatrixEditorItemMoveType MoveDirection { get { return _moveDirection; } }
		#endregion

		/// <summary>
		/// Initializes a new instance of MatrixEditorItemMoveEventArgs class
		/// </summary>
		/// <param name="movedItem">Object to be moved</param>
		/// <param name="moveDirection">Direction of the move</param>
		public MatrixEditorItemMoveEventArgs(T movedItem, MatrixEditorItemMoveType moveDirection)
		{
			// Stored as given. A null item is accepted for reference types.
			_movedItem = movedItem;
			_moveDirection = moveDirection;
		}
	}
}
