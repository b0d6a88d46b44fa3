/*
 * Services of the object that hosts the chart frame. These include graphics creation,
 * invalidation, palettes, gallery objects, dockable bars, extension licensing, binary persistence
 * and hyperlink navigation, and it extends ILinkHost.
 */
using System;
using System.Drawing;
using System.IO;

namespace DravoTec.WinForms.Internal
{
	public interface IContainerX : ILinkHost
	{
		ContainerFlags Flags { get; }
		IFrame Frame { get; }
		ILicense License { get; }
		string[] PaletteNames { get; set; }
		Rectangle PlotArea { get; }
		bool ValidateSeriesGallery { get; set; }
		object Window { get; }
		void AddBar(IDockableBar bar, bool save);
		LicenseTypes CheckExtension(string UniqueKey, out string errorMessage);
		IPersistBase CreateBinaryReader(Stream b);
		IPersistBase CreateBinaryWriter(Stream b);
		/// <summary>
		/// Returns a raw Graphics; GraphicsEx can wrap it, with ownsGraphics set when the wrapper
		/// should dispose it.
		/// </summary>
		Graphics CreateGraphics();
		Font DefaultFont();
		AttributesBase GetAttributesBase(int series, int point, object extra);
		IGalleryType GetGalleryObj(Gallery gallery);
		Color[] GetPaletteColors();
		void Invalidate(Rectangle rect);
		void NavigateToHyperlink(ILink link, bool newWindow);
		void RemoveBar(IDockableBar dbar);
		void SetDirty();
		/// <summary>
		/// Both the integer and the double coordinates are passed by ref, so the attach operation
		/// may change them.
		/// </summary>
		bool SolveAttach(AttachOperation op, ref int x, ref int y, ref double xV, ref double yV);
	}
}
