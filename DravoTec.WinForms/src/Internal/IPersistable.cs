/*
 * Declares an object that serializes itself through a persister, given a saving flag.
 */
using System;

namespace DravoTec.WinForms.Internal
{
	public interface IPersistable
	{
		void Serialize(bool saving, IPersistBase persist);
	}
}
