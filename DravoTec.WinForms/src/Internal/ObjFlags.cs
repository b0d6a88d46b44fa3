using System;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// How a persister stores an object. The values follow the literals the readers and callers use
	/// (PersistBase, Chart, GlobalAttributes): 1 embedded (member names prefixed, no element), 2 back
	/// reference, 4 collection, 16 no own element, 32 array, 64 created from stored type info,
	/// 128 margins, 256 axis and highlight objects, 512 item types stored with the items.
	/// </summary>
	[Flags]
	public enum ObjFlags
	{
		None = 0,
		Embedded = 1,
		Reference = 2,
		Collection = 4,
		AllowNull = Collection,
		DataSource = Collection,
		InnerObject = Collection,
		New = Collection,
		Private = Collection,
		Transient = Collection,
		NoElement = 0x10,
		Array = 0x20,
		Binary = Array,
		NoLength = Array,
		NotEmpty = Array,
		Persist = Array,
		WriteIndex = Array,
		CreateObject = 0x40,
		HasBackstyle = CreateObject,
		STOREFULLTAGS = CreateObject,
		NoSimplisticSerialization = 0x80,
		NonOverridable = 0x100,
		WriteTypeInfo = 0x200,
		CoreIgnored = 0x400,
		NoAdvancedSerialize = 0x800,
	}
}
