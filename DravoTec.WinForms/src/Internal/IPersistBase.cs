/*
 * Declares a two-way persister: each Serialize call names one value and passes it by reference,
 * mostly with a default, so the same call can carry it out or bring it back, as LineInfo and
 * PointLabelInfo use it. Start begins with a root object, OpenElement and CloseElement nest named
 * elements, and it carries culture, file version, contents and flags.
 */
using System;
using System.Drawing;
using System.Globalization;

namespace DravoTec.WinForms.Internal
{
	public interface IPersistBase : IDisposable
	{
		EventHandler CreateObjectDelegate { get; set; }
		CultureInfo Culture { get; set; }
		int FileContents { get; set; }
		int FileVersion { get; set; }
		PersFlags Flags { get; set; }
		bool Serialize(string name, ref int value, int defaultValue);
		bool Serialize(string name, ref short value, short defaultValue);
		bool Serialize(string name, ref double value, double defaultValue);
		bool Serialize(string name, ref float value, float defaultValue);
		bool Serialize(string name, ref Color value);
		bool Serialize(string name, ref Point value);
		bool Serialize(string name, ref Image value);
		bool Serialize(string name, ref Font value);
		/// <summary>
		/// Enums go by value and come back as the result, which callers cast back to their own enum
		/// type.
		/// </summary>
		Enum Serialize(string name, Enum value, Enum defaultValue);
		bool CanSerialize(string name);
		void CloseElement();
		bool OpenElement(string aElement);
		bool Start(object root, string name, PersFlags flags);
		bool Serialize(string name, ref bool value, bool defaultValue);
		bool Serialize(string name, ref string value);
		object Serialize(string name, object value, string typeName, ObjFlags objFlags);
	}
}
