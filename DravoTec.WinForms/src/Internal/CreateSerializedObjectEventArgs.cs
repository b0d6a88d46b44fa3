/*
 * Carries a type and a main assembly to event handlers. A handler may set Object to supply an
 * instance created for that type.
 */
using System;
using System.Reflection;

namespace DravoTec.WinForms.Internal
{
	public class CreateSerializedObjectEventArgs : EventArgs
	{
		Type type;
		Assembly main;
		object obj;

		public CreateSerializedObjectEventArgs(Type type, Assembly mainAssembly)
		{
			this.type = type;
			this.main = mainAssembly;
		}

		public Type Type
		{
			get {return this.type;}
		}

		public Assembly MainAssembly
		{
			get {return this.main;}
		}

		public object Object
		{
			get {return this.obj;}
			set {this.obj = value;}
		}
	}
}
