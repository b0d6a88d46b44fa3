/*
 * Fills a browser view with a report's data sets or data sources on request, and passes the view's
 * selection changes on to this presenter's subscribers with the presenter as sender. The
 * constructor subscribes to the view once.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using TorriRa.Sdk;
using static TorriRa.Sdk.Constants;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;

namespace TorriRa.UI.Controls
{
  public class ReportElementBrowserControlPresenter
  {
    public event SelectionChangedEventHandler ReportElementSelectionChanged;

    private TorriRa.RDL.Report _rdlReport;
    private IReportElementBrowserControl _view;


    /// <summary>
    /// Uses a new ReportElementBrowserControl as the view.
    /// </summary>
    public ReportElementBrowserControlPresenter(TorriRa.RDL.Report rdlReport)
      : this(rdlReport, new ReportElementBrowserControl())
    {
    }


    public ReportElementBrowserControlPresenter(TorriRa.RDL.Report rdlReport,
      IReportElementBrowserControl view)
    {
      _rdlReport = rdlReport;
      _view = view;

      _view.ReportElementSelectionChanged += _view_ReportElementSelectionChanged;
    }


    public IReportElementBrowserControl View
    {
      get { return _view; }
    }

    public TorriRa.RDL.Report RdlReport
    {
      get { return _rdlReport; }
    }


    public void ShowElementsByType(RdlObjectType elementTypeToShow)
    {
      // Clearing first makes each call replace the list, so an unsupported type throws with the
      // list already empty.
      _view.ReportElementItemsSource.Clear();

      switch (elementTypeToShow)
      {
        case RdlObjectType.DataSet:
          AppendAllDataSetsToView();
          break;

        case RdlObjectType.DataSource:
          AppendAllDataSourcesToView();
          break;

        default:
          throw new NotImplementedException("ShowElementsByType() not implemented for type = " + 
            elementTypeToShow);
      }
    }


    private void AppendAllDataSetsToView()
    {
      foreach(DataSet ds in _rdlReport.DataSets)
      {
        _view.ReportElementItemsSource.Add(ds);
      }
    }

    private void AppendAllDataSourcesToView()
    {
      foreach(DataSource ds in _rdlReport.DataSources)
      {
        _view.ReportElementItemsSource.Add(ds);
      }
    }

    private void _view_ReportElementSelectionChanged(object sender,
      SelectionChangedEventArgs e)
    {
      // With no subscribers, the change is dropped; otherwise the view's event args are passed on
      // unchanged.
      if(ReportElementSelectionChanged != null)
      {
        ReportElementSelectionChanged(this, e);
      }
    }
  }
}
