using System;
using System.Collections.Generic;
using TorriRa.BusinessLayer;
using TorriRa.Logging;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Base of the undoable commands that change one property of a chart element (axis, legend,
	/// title, data label, marker, grid lines). The value to restore is read in the constructor.
	/// The new value is the one given through the subclass; when none is given, it is the value
	/// the property holds when the command first runs, so a caller may make the command, assign
	/// the property itself and then hand the command to the command manager.
	/// </summary>
	public abstract class ChartElementPropertyChangeCommand<TItem, TValue> : IUndoableCommand where TItem : class
	{
		private static ILogger LOGGER = SDK.GetLogger(typeof(ChartElementPropertyChangeCommand<TItem, TValue>));

		protected readonly TItem _Item;
		private readonly TValue _OldValue;
		private TValue _NewValue;
		private bool _HasNewValue;

		protected ChartElementPropertyChangeCommand(TItem item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}
			_Item = item;
			_OldValue = GetValue();
		}

		/// <summary>
		/// Name of the changed property, for the log.
		/// </summary>
		protected abstract string PropertyName { get; }

		protected abstract TValue GetValue();

		protected abstract void SetValue(TValue value);

		protected void SetNewValue(TValue value)
		{
			_NewValue = value;
			_HasNewValue = true;
		}

		/// <summary>
		/// Implementation of IUndoableCommand
		/// </summary>
		/// <returns>true if the property now holds a value other than the one it had when the
		/// command was made, false otherwise</returns>
		public bool Execute()
		{
			if (!_HasNewValue)
			{
				SetNewValue(GetValue());
			}
			if (EqualityComparer<TValue>.Default.Equals(_NewValue, _OldValue))
			{
				return false;
			}
			SetValue(_NewValue);
			if (LOGGER.IsInfoEnabled)
			{
				LOGGER.Info("On Execute: " + _Item + "'s " + PropertyName + " has changed from " + _OldValue + " to " + _NewValue);
			}
			return true;
		}

		/// <summary>
		/// Implementation of IUndoableCommand
		/// </summary>
		/// <returns>returns true</returns>
		public bool Unexecute()
		{
			SetValue(_OldValue);
			if (LOGGER.IsInfoEnabled)
			{
				LOGGER.Info("On Unexecute: " + _Item + "'s " + PropertyName + " has changed from " + _NewValue + " back to " + _OldValue);
			}
			return true;
		}
	}
}
