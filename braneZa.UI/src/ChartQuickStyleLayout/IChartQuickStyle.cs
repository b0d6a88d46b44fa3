/*
 * Contract for one chart quick style: given an RDL chart, it builds an undoable command that
 * applies the style.
 */
namespace TorriRa.UI.ChartQuickStyleLayout {
	using BusinessLayer;
	using BusinessLayer.Report;
	using Logging;
	using RDL;
	using Sdk;
	using Sdk.Commands;

	#region Templates for non-master ChartStyle (quick style) classes - defines a contract for the quick style options (children will be for specific quick styles)
	internal interface IChartQuickStyle {
		/// <summary>
		/// The result is an IUndoableCommand, so the style change can be undone.
		/// </summary>
		IUndoableCommand CreateApplyQuickStyleCommand( Chart rdlChart );
	}
	#endregion Templates for non-master ChartStyle (quick style) classes - defines a contract for the quick style options (children will be for specific quick styles)
}
