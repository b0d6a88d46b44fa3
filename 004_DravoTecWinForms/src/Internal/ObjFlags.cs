using System;

namespace DravoTec.WinForms.Internal
{
	[Flags]
	public enum ObjFlags
	{
		None = 0,
		HasBackstyle = 1,
		Private = 2,
		NonOverridable = 8,
		Transient = 0x400,
		NoSimplisticSerialization = 0x800,
		AllowNull = 0x1000,
		New = 0x2000,
		Embedded = 0x4000,
		NoElement = 0x8000,
		NoAdvancedSerialize = 0x10000,
		CreateObject = 0x20000,
		Collection = 0x40000,
		WriteIndex = 0x80000,
		WriteTypeInfo = 0x100000,
		DataSource = 0x200000,
		CoreIgnored = 0x400000,
		NoLength = 0x800000,
		Array = 0x1000000,
		STOREFULLTAGS = 0x2000000,
		Binary = 0x4000000,
		NotEmpty = 0x8000000,
		Persist = 0x10000000,
		InnerObject = 0x20000000,
	}
}
