/*
 * Default insertion logic that turns a drawn start point and end point into an insertion result
 * for one report item type chosen at construction. The chart constructor also records the chart
 * type and subtype; the other constructor leaves them at their defaults, which only charts use.
 * BeginAction stores the target region, AdjustInsertionResult builds a fresh mutable result on
 * every call, and EndAction clears the stored region.
 */
using System.Windows;

using TorriRa.Logging;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.Sdk;
using TorriRa.Sdk.Commands;
using TorriRa.UI.ValueConverters;

namespace TorriRa.UI.InteractionLogic.InsertionImpl
{
    internal class BasicInsertionLogicImpl : IInsertionLogicImpl
    {
        #region Fields (6+)

        /// <summary>
        /// Shared by every instance and created on first use through Logger.
        /// </summary>
        private static ILogger s_logger;

        ReportItemType _itemTypeToInsert;

        ChartType      _chartType;
        ChartSubtype   _chartSubtype;

        IRdlReportRegion _reportRegionToInsert;

        #endregion Fields

        #region Constructors (2)

        public BasicInsertionLogicImpl(ReportItemType itemTypeToInsert)
        {
            _itemTypeToInsert = itemTypeToInsert;
        }

        public BasicInsertionLogicImpl(ChartType chartType, ChartSubtype chartSubtype)
        {
            _itemTypeToInsert = ReportItemType.Chart;
            _chartType        = chartType;
            _chartSubtype     = chartSubtype;
        }

        #endregion Constructors

        #region Properties (1)

        ILogger Logger
        {
            // Created on the first access and cached in the static field, so every later instance
            // reuses it.
            get { return s_logger ?? (s_logger = SDK.GetLogger("BasicInsertionLogicImpl")); }
        }

        #endregion Properties

        #region Methods (4)
            #region Public methods
                #region IInsertionLogicImpl
        public bool BeginAction(IRdlReportRegion reportRegionToInsert)
        {
            // A null region is logged and reported as false rather than thrown. It returns before
            // the assignment, so any previously stored region stays in place.
            if (null == reportRegionToInsert)
            {
                Logger.Error("BeginAction() region is null");
                return false;
            }

            _reportRegionToInsert = reportRegionToInsert;

            return true;
        }

        public IMutableReportItemCtrlInsertionResult AdjustInsertionResult(IReportItemContainer originalContainer, Point startPointWrtContainerInInch, Point endPointWrtContainerInInch)
        {
            // Charts need their type and subtype, so they use the chart overload; every other item
            // type goes through the generic one.
            if (ReportItemType.Chart == _itemTypeToInsert)
            {
                return new MutableReportItemCtrlInsertionResult(_chartType, _chartSubtype, originalContainer, startPointWrtContainerInInch, endPointWrtContainerInInch);
            }

            return new MutableReportItemCtrlInsertionResult(_itemTypeToInsert, originalContainer, startPointWrtContainerInInch, endPointWrtContainerInInch);
        }

        public void EndAction()
        {
            // Drops the region reference so it is not held after the insertion ends.
            _reportRegionToInsert = null;            
        }
                #endregion
            #endregion
        #endregion Methods
    }
}
