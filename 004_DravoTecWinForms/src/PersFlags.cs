using System;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Options of a persistence pass; bit 1 keeps global attributes and bit 2 is template mode (see Chart).
	/// </summary>
	[Flags]
	public enum PersFlags
	{
		None = 0,
		AssemblyQualified = 4,
		ShowParentProperties = 8,
		ShowReadOnlyProps = 0x10,
		ShowRequiresVersions = 0x20,
		NoSubObjects = 0x40,
		Designer = 0x80,
		Copy = 0x100,
		Bool = 0x200,
	}
}
