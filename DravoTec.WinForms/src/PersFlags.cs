using System;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Options of a persistence pass. Bit 1 keeps current values that the stream does not hold
	/// (PersistBase) and the global attributes (Chart); bit 2 stores settings as named elements and
	/// flags (XML, template mode in Chart); bit 4 qualifies assembly names. The XML writer and
	/// reader both start with bits 1 and 2. Bits 0x20-0x80 carry the file version bits of Chart.
	/// </summary>
	[Flags]
	public enum PersFlags
	{
		None = 0,
		ShowReadOnlyProps = 1,
		ShowParentProperties = 2,
		Bool = ShowParentProperties,
		AssemblyQualified = 4,
		ShowRequiresVersions = 0x20,
		NoSubObjects = 0x100,
		Designer = 0x200,
		Copy = 0x400,
	}
}
