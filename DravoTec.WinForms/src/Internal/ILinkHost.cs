/*
 * Declares a link host's URL services: macro expansion for a hit object, post-back and cross-post
 * URLs, resolving, and extension indexes.
 */
using System;

namespace DravoTec.WinForms.Internal
{
	public interface ILinkHost
	{
		bool HasUrls { get; set; }
		string ExpandMacros(string url, IUIObject hit);
		string GetCrossPostUrl(string url, string target);
		int GetExtensionIndex(object ext);
		string GetPostBackUrl(string argument, bool validate);
		string ResolveUrl(string url);
	}
}
