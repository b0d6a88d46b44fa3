namespace DravoTec.WinForms
{
	using System.Drawing;
	using DravoTec.WinForms.Internal;

	/// <summary>
	/// Layout of one axis while it is painted: its side and direction, the gaps, ticks and wall
	/// around its line, the label sizes and the state carried from label to label.
	/// </summary>
	public struct AxisPaintInfo
	{
		public IGraphicsEx gx;
		public bool is3D;
		public AxisPaint axisPaintRet;
		public AxisSection axisSection;
		public HighlightState highlightGridState;

		public bool bAxis2;
		public bool bHorz;
		public bool back;
		public bool scrollBarVisible;
		public bool bEmbeddedScroll;
		public bool bFirstInGroup;
		public bool rightAligned;
		public bool useTwoLevels;
		public bool clipped;
		public bool hasLabels;

		public int nGap;
		public int nSeparation;
		public int nTick;
		public int nWall;
		public int nRectangleIndex;
		public int xyAxis;
		public int zAxis;
		public int iDir;
		public int sizeTitle;
		public int xGap;
		public int yGap;
		public int xAct;
		public int yAct;
		public int labelPixels;
		public int lastLabelIndex;

		public ILabelCollection pLabel;
		public Size szLabel;
		public Rectangle rcLabel;
		public StringAlignment alignment;
		public StringAlignment lineAlignment;

		public int labelOffset;
		public double paintMin;
		public double gridOffset;
		public double dataOffset;
	}
}
