namespace DravoTec.WinForms.Internal
{
	using System.Drawing;
	using System.Text;

	/// <summary>
	/// Layout of percentage labels: the axis labels they add, their size and number format.
	/// </summary>
	public struct PercLabelInfo
	{
		public ILabelCollection m_pLabel;
		public int m_nLabelCount;
		public Size m_szSizeLabel;
		public StringBuilder m_sb;
		public string m_sFormat;
	}
}
