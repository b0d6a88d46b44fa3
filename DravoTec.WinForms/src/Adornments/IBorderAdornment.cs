/*
 * Marks an adornment as a border without adding any members to IAdornment.
 */
using System;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Adornments
{
	public interface IBorderAdornment : IAdornment
	{
	}
}
