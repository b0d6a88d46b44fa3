/*
 * Menu command options with values 0, 1 and 2, without the Flags attribute.
 */
using System;

namespace DravoTec.WinForms.Internal
{
	public enum CommandMenuFlags
	{
		None = 0,
		ExternalHandler = 1,
		TopMenu = 2,
	}
}
