/*
 * Contract of the object that coordinates chart highlighting. It takes mouse enter, move, hover
 * and leave notices from each IHighlightSource, consults its IHighlightResolver, and exposes a
 * Highlighted event and the current mode.
 */
using System;
using System.Windows.Forms;

namespace DravoTec.WinForms.Internal.Highlight
{
	public interface IHighlightManager
	{
		event HighlightEventHandler Highlighted;
		/// <summary>
		/// Combination of HighlightModes flags such as On, Off, Dimmed or Transition.
		/// </summary>
		HighlightModes Mode { get; }
		IHighlightResolver Resolver { get; }
		void ApplyHighlight(AttributesBase attr);
		/// <summary>
		/// CanHighlight and GetState take the same arguments as the matching IHighlightResolver
		/// methods.
		/// </summary>
		Highlightable CanHighlight(HighlightType type, object o);
		void ClearHighlight(object src);
		void GenerateEvent(HighlightEvent e, IUIObject target);
		HighlightState GetState(HighlightType type, object o);
		IUIObject GetUIObject(HighlightEventArgs e);
		void HighlightItem(object sender, HighlightEventArgs e);
		void Ignore(IHighlightSource sender);
		int Lock(int by);
		void OnMouseEnter(IHighlightSource sender);
		void OnMouseHover(object src, IHighlightSource sender);
		void OnMouseLeave(IHighlightSource sender);
		/// <summary>
		/// The mouse position comes as plain x and y together with the source that saw it.
		/// </summary>
		void OnMouseMove(int x, int y, IHighlightSource sender);
		void ShowHighlightedObject(IHitTestElement o, MouseButtons button);
	}
}
