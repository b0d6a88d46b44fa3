/*
 * Record source read forward with MoveNext and Current, with a count, settable position, item
 * properties and a DataChanged event.
 */
using System;
using System.ComponentModel;

namespace DravoTec.WinForms.Internal
{
	public interface IDataProvider
	{
		int Count { get; }
		object Current { get; }
		event DataChangedEventHandler DataChanged;
		DataProviderFlags Flags { get; }
		PropertyDescriptorCollection GetItemProperties();
		bool MoveNext();
		int Position { get; set; }
	}
}
