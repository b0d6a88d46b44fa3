/*
 * An adornment type that adds no members beyond those of IAdornment.
 */
using System;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	public interface IBackgroundAdornment : IAdornment
	{
	}
}
