using System;

namespace DravoTec.WinForms
{
	[Flags]
	public enum PersFlags
	{
		None = 0,
		ShowParentProperties = 4,
		ShowReadOnlyProps = 8,
		ShowRequiresVersions = 0x10,
		AssemblyQualified = 0x20,
	}
}
