using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.Logging;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
	/// <summary>
	/// Undoable command that swaps two dynamic groupings of a chart. The indexes count the dynamic
	/// groupings only, in their order in the chart; a static grouping among them is skipped.
	/// </summary>
	public abstract class DynamicGroupingSwapCommand<T> : IUndoableCommand where T : IReportLink
	{
		private readonly ILogger _Logger;
		private readonly string _Kind;
		private readonly int _Index1;
		private readonly int _Index2;

		protected DynamicGroupingSwapCommand(Chart chart, string kind, int dynamicIndex1, int dynamicIndex2)
		{
			_Logger = SDK.GetLogger(GetType());
			Chart = chart;
			_Kind = kind;
			_Index1 = dynamicIndex1;
			_Index2 = dynamicIndex2;
		}

		protected Chart Chart { get; }

		/// <summary>The chart's groupings of this kind.</summary>
		protected abstract RDLReadOnlyCollection<T> Groupings { get; }

		protected abstract bool IsDynamic(T grouping);

		public bool Execute()
		{
			return Swap();
		}

		public bool Unexecute()
		{
			return Swap();
		}

		private bool Swap()
		{
			int index1 = ToGroupingIndex(_Index1);
			int index2 = ToGroupingIndex(_Index2);
			if (index1 < 0 || index2 < 0 || index1 == index2)
			{
				return false;
			}
			((IInternalCollection<T>)Groupings).Swap(index1, index2);
			if (_Logger.IsInfoEnabled)
			{
				_Logger.Info(Chart.Name + ": dynamic " + _Kind + " groupings " + _Index1 + " and " + _Index2 + " swapped");
			}
			return true;
		}

		/// <summary>
		/// Position in the chart's groupings of the dynamicIndex-th dynamic grouping, or -1.
		/// </summary>
		private int ToGroupingIndex(int dynamicIndex)
		{
			int dynamicCount = 0;
			for (int i = 0; i < Groupings.Count; i++)
			{
				if (!IsDynamic(Groupings[i]))
					continue;
				if (dynamicCount == dynamicIndex)
					return i;
				dynamicCount++;
			}
			return -1;
		}
	}
}
