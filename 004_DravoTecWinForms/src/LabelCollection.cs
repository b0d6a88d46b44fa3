namespace DravoTec.WinForms
{
	using System;
	using System.Drawing;
	using DravoTec.WinForms.Internal;

	public class LabelCollection
	{
	}
}
