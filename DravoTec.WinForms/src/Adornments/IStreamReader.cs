/*
 * Reads border settings in order, as sections, integers and strings; FileBorderSource reads image
 * paths through the five-argument TakeString.
 */
using System;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Adornments
{
	public interface IStreamReader
	{
		bool BeginSection(string name);
		void EndSection();
		int TakeInt32();
		string TakeString();
		string TakeString(string defaultValue, string file, string extension, ImageRetriever retriever);
	}
}
