/*
 * Declares a static Write taking a chart item, format string and arguments; its body is empty.
 */
namespace DravoTec.WinForms
{

	internal class DravoTecLog
	{
		private const string ProductPrefix = "DravoTec ";

		public static void Write( ChartItem item, string format,  params object[] args )
		{
		}
	}
}
