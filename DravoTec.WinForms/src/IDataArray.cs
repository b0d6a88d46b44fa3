/*
 * Values read and written by series and point, or by one flat index.
 */
using System;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	public interface IDataArray
	{
		double this[int series, int point] { get; set; }
		bool HasData { get; }
		bool Shared { get; set; }
		double this[int index] { get; set; }
	}
}
