/*
 * Describes a hit element by its hit type and an untyped context object.
 */
using System;

namespace DravoTec.WinForms.Internal
{
	public interface IHitTestElement
	{
		object ContextData { get; }
		HitType HitType { get; }
	}
}
