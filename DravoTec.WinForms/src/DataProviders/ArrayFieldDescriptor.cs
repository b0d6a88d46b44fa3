/*
 * Read-only descriptor that exposes one position of an object[] row under a name and a declared
 * type; the column, text and reader providers make one per column.
 */
namespace DravoTec.WinForms.DataProviders
{
	using System;
	using System.ComponentModel;

	/// <summary>
	/// A field of rows held as object arrays: the value at one position of the row.
	/// </summary>
	internal sealed class ArrayFieldDescriptor : PropertyDescriptor
	{
		readonly int ordinal;
		readonly Type type;

		internal ArrayFieldDescriptor(string name, int ordinal, Type type) : base(name, null)
		{
			this.ordinal = ordinal;
			this.type = type;
		}

		public override Type ComponentType
		{
			get { return typeof(object[]); }
		}

		public override bool IsReadOnly
		{
			get { return true; }
		}

		public override Type PropertyType
		{
			// Only reported; GetValue never converts the stored object to this type.
			get { return type; }
		}

		public override object GetValue(object component)
		{
			object[] row = (object[]) component;
			// A short row gives null, not an exception: ordinal 3 on a 2-item row returns null.
			return ordinal < row.Length ? row[ordinal] : null;
		}

		public override bool CanResetValue(object component)
		{
			return false;
		}

		public override void ResetValue(object component)
		{
			throw new NotSupportedException();
		}

		public override void SetValue(object component, object value)
		{
			throw new NotSupportedException();
		}

		public override bool ShouldSerializeValue(object component)
		{
			return false;
		}
	}
}
