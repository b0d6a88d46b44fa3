using System;

namespace DravoTec.WinForms.Internal
{
	[Flags]
	public enum ObjFlags
	{
		None = 0,
		HasBackstyle = 1,
		Private = 2,
		Persist = 4,
		NonOverridable = 8,
		InnerObject = 0x10,
		Transient = 0x400,
		NoSubObjects = 0x800,
		NoSimplisticSerialization = 0x1000,
		AllowNull = 0x2000,
		New = 0x4000,
		Embedded = 0x8000,
		NoElement = 0x10000,
		NoAdvancedSerialize = 0x20000,
		CreateObject = 0x40000,
		Collection = 0x80000,
		WriteIndex = 0x100000,
		WriteTypeInfo = 0x200000,
		Designer = 0x400000,
		DataSource = 0x800000,
		Copy = 0x1000000,
		CoreIgnored = 0x2000000,
		NoLength = 0x4000000,
		Array = 0x8000000,
		STOREFULLTAGS = 0x10000000,
		Binary = 0x20000000,
		NotEmpty = 0x40000000,
	}
}
