/*
 * Contract for one chart quick layout: given an RDL chart, it builds an undoable command that
 * applies the layout.
 */
namespace TorriRa.UI.ChartQuickStyleLayout {
	using System.Windows;
	using BusinessLayer;
	using BusinessLayer.Report;
	using Logging;
	using RDL;
	using Sdk;
	using Sdk.Commands;

	#region Templates for non-master ChartLayout classes - defines a contract for the quick layout options (children will be for specific quick layouts)
	internal interface IChartQuickLayout {
		/// <summary>
		/// The result is an IUndoableCommand, so the layout change can be undone.
		/// </summary>
		IUndoableCommand CreateApplyQuickLayoutCommand( Chart rdlChart );
	}
	#endregion Templates for non-master ChartLayout classes - defines a contract for the quick layout options (children will be for specific quick layouts)
}
