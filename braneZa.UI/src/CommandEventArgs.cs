/*
 * Defines small EventArgs subclasses that carry a value or two from the code raising a UI event to
 * its handlers, such as a report to open, chart sub-parts, a filter or a page number. Each stores
 * exactly what its constructor receives, with no checks, so null references and any int reach
 * handlers unchanged. Some expose only getters and so keep the values fixed at construction.
 * Others also have setters, which lets any holder of the instance, including a handler, replace
 * the value afterwards.
 */
#region Using Directives

using System;

#endregion

namespace TorriRa.UI
{
    /// <summary>
    /// Carries a report together with its ID and published flag, all read-only, so the values fixed
    /// by the chosen constructor are the only ones handlers see.
    /// </summary>
    public class SpawnWindowEventArgs : EventArgs
    {
        /// <summary>
        /// Chains to the full constructor, so ReportID becomes string.Empty rather than null and
        /// IsReportPublished is false.
        /// </summary>
        public SpawnWindowEventArgs(RDL.Report report)
            : this(report, string.Empty, false)
        {
            
        }
        
        public SpawnWindowEventArgs(RDL.Report report, string reportID, bool isReportPublished)
        {
            _report = report;
            _isReportPublished = isReportPublished;
            _reportID = reportID;
        }
        
        /// <summary>
        /// Leaves every field at its default: Report and ReportID are null and IsReportPublished is
        /// false, unlike the one-argument form, which gives an empty ReportID.
        /// </summary>
        public SpawnWindowEventArgs()
        {
        }
        
        private RDL.Report _report;
        private bool _isReportPublished;
        private string _reportID;

        public RDL.Report Report
        {
            get { return _report; }
        }
        
        public bool IsReportPublished
        {
            get { return _isReportPublished; }
        }
        
        public string ReportID
        {
            get { return _reportID; }
        }
    }

    public class ReportTitleEventArgs : EventArgs
    {
        public ReportTitleEventArgs(string reportTitle)
        {
            _reportTitle = reportTitle;
        }
        private string _reportTitle;

        public string ReportTitle
        {
            get { return _reportTitle; }
        }
    }

    /// <summary>
    /// Unlike the read-only payloads above, LibraryID has a setter, so the Guid can be replaced
    /// after the instance is created.
    /// </summary>
    public class BrowseTargetedLibraryEventArgs : EventArgs
    {
        public BrowseTargetedLibraryEventArgs(Guid libraryID)
        {
            _libraryID = libraryID;
        }
        private Guid _libraryID;

        public Guid LibraryID
        {
            get { return _libraryID;  }
            set { _libraryID = value; }
        }
    }

    public class ChartQuickLayoutEventArgs : EventArgs
    {
        /// <summary>
        /// Neither value is checked, so a null chart type or any layout number, including zero or
        /// negative, is carried as given.
        /// </summary>
        public ChartQuickLayoutEventArgs(string chartType, int layoutNumber)
        {
            _ChartType = chartType;
            _LayoutNumber = layoutNumber;
        }
        private int _LayoutNumber;
        private string _ChartType;

        public int LayoutNumber
        {
            get { return _LayoutNumber; }
        }
        public string ChartType
        {
            get { return _ChartType; }
        }
    }

    public class ChartQuickStyleEventArgs : EventArgs
    {
        public ChartQuickStyleEventArgs(int styleNumber)
        {
            _StyleNumber = styleNumber;
        }
        private int _StyleNumber;

        public int StyleNumber
        {
            get { return _StyleNumber; }
        }
    }

    public class ChartSubPartsChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The selected part comes first in the argument list but is exposed as SelectedSubPart,
        /// and the collection as ActiveSubParts. Nothing checks that the selected part belongs to
        /// the collection.
        /// </summary>
        public ChartSubPartsChangedEventArgs(IChartSubPart selectedSubPart, ChartSubPartCollection collection)
        {
            _CurrentChartSubParts = collection;
            _SelectedSubPart = selectedSubPart;
        }

        ChartSubPartCollection _CurrentChartSubParts;
        IChartSubPart _SelectedSubPart;

        public ChartSubPartCollection ActiveSubParts
        {
            get { return _CurrentChartSubParts; }
        }

        public IChartSubPart SelectedSubPart
        {
            get { return _SelectedSubPart; }
        }
    }

    public class ChartSelectedSubPartChangedEventArgs : EventArgs
    {
        public ChartSelectedSubPartChangedEventArgs(IChartSubPart selectedSubPart)
        {
            _SelectedSubPart = selectedSubPart;
        }

        /// <summary>
        /// Set once by the constructor and read-only afterwards, as in the sub-parts payload above.
        /// </summary>
        IChartSubPart _SelectedSubPart;

        public IChartSubPart SelectedSubPart
        {
            get { return _SelectedSubPart; }
        }
    }

    public class FilterItemChangeEventArgs : EventArgs
    {
        /// <summary>
        /// Filter can be swapped through its setter, so a handler may see a different item from the
        /// one passed here.
        /// </summary>
        public FilterItemChangeEventArgs(UI.Controls.FilterItem filter)
        {
            _filter = filter;
        }

        UI.Controls.FilterItem _filter;

        public UI.Controls.FilterItem Filter
        {
            get { return _filter; }
            set { _filter = value; }
        }
    }

    public class MoveDirectionEventArgs : EventArgs
    {
        /// <summary>
        /// The direction is stored as given and can later be replaced through the setter.
        /// </summary>
        public MoveDirectionEventArgs(Constants.ReportItemMoveDirection moveDirection)
        {
            _moveDirection = moveDirection;
        }

        Constants.ReportItemMoveDirection _moveDirection;

        public Constants.ReportItemMoveDirection MoveDirection
        {
            get { return _moveDirection; }
            set { _moveDirection = value; }
        }
    }
    
    public class ReportItemTypeEventArgs : EventArgs
    {
        /// <summary>
        /// Stores the given type. The parameterless overload passes RdlObjectType.None through
        /// here.
        /// </summary>
        public ReportItemTypeEventArgs(Sdk.Constants.RdlObjectType type)
        {
            _type = type;
        }
        /// <summary>
        /// With no type given, Type starts out as RdlObjectType.None.
        /// </summary>
        public ReportItemTypeEventArgs()
            : this(Sdk.Constants.RdlObjectType.None)
        {
        }

        Sdk.Constants.RdlObjectType _type;

        public Sdk.Constants.RdlObjectType Type
        {
            get { return _type; }
            set { _type = value; }
        }
    }

    public class PageNumberChangeEventArgs : EventArgs
    {
        /// <summary>
        /// PageNumber is stored without a range check, so zero or negative numbers reach handlers,
        /// and the setter can change it later.
        /// </summary>
        public PageNumberChangeEventArgs(int pageNumber)
        {
            _pageNumber = pageNumber;
        }

        int _pageNumber;

        public int PageNumber
        {
            get { return _pageNumber; }
            set { _pageNumber = value; }
        }

    }

    public class ParameterEventArgs : EventArgs
    {
        public ParameterEventArgs(RDL.ReportParameter reportParameter)
        {
            _reportParameter = reportParameter;
        }

        RDL.ReportParameter _reportParameter;

        public RDL.ReportParameter ReportParameter
        {
            get { return _reportParameter; }
            set { _reportParameter = value; }
        }
    }

    public class ShowDockedEventArgs : EventArgs
    {
        /// <summary>
        /// ShowDocked is a plain settable flag. A handler can flip it after the event is raised.
        /// </summary>
        public ShowDockedEventArgs(bool showDocked)
        {
            _showDocked = showDocked;
        }

        bool _showDocked;

        public bool ShowDocked
        {
            get { return _showDocked; }
            set { _showDocked = value; }
        }
    }

    public class TearOffWindowStateChangeEventArgs : EventArgs
    {
        /// <summary>
        /// The tear-off state is stored as given and stays settable, like the other mutable
        /// payloads here.
        /// </summary>
        public TearOffWindowStateChangeEventArgs(Controls.TearOffState tearOffState)
        {
            _tearOffState = tearOffState;
        }

        Controls.TearOffState _tearOffState;

        public Controls.TearOffState TearOffState
        {
            get { return _tearOffState; }
            set { _tearOffState = value; }
        }
    }
}
