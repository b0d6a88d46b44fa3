/*
 * Three interlacing choices: None (0), Horizontal (1) and Vertical (2).
 */
using System;

namespace DravoTec.WinForms
{
	public enum Interlaced
	{
		None = 0,
		Horizontal = 1,
		Vertical = 2,
	}
}
