using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using TorriRa.Common;
using TorriRa.BusinessLayer.Repository;
using TorriRa.BusinessLayer.Report;

namespace TorriRa.UI.Controls
{
	/// <summary>
	/// Thie control serves as the prompt where user can choose what to do with
	/// depenency elements(like datasets and parameters) for elements he/she wants 
	/// to import.
	/// </summary>
	public class DependenciesImportPromptControlPresenter
	{
		#region Public Static Method
		/// <summary>
		/// Create a window object that encapsuslates an DependenciesImportPromptControl
		/// to be shown to users.
		/// </summary>
		public static Window CreateDialog(DependenciesImportPromptControlPresenter presenter)
		{
			// The dialog has no reference kept here; it lives until a choice closes it.
			Window dlgHost = new Window();
			
			dlgHost.ResizeMode		= ResizeMode.NoResize;
			dlgHost.ShowInTaskbar	= false;
			dlgHost.Title			= CommonResources.GetString("UIControl.DependenciesImportPromptControl.Title");
			dlgHost.SizeToContent	= SizeToContent.WidthAndHeight;
			dlgHost.Content			= presenter.View;

			// Must run before the window is shown so the dialog opens over the designer's window.
			presenter._ownerUIEngine.AssociateDialogToParentWindow(dlgHost);

			// register to the event
			presenter.ResultChanged += delegate(DependenciesImportPromptControlPresenter sender) {
				// close the dialog
				dlgHost.Close();
			};

			return dlgHost;
		}
		#endregion

		#region Public Types
		/// <summary>
		/// The type of the result.
		/// </summary>
		public enum ResultType
		{
			/// <summary>
			/// Keep all the original dependencies for the element to be imported.
			/// </summary>
			KeepOriginals,
			/// <summary>
			/// Choose matching elements from the report being edited.
			/// </summary>
			ChooseMatching,
		}

		/// <summary>
		/// The prototype of the events defined by this presenter.
		/// </summary>
		public delegate void DependenciesImportPromptControlPresenterEventHandler(DependenciesImportPromptControlPresenter sender);
		#endregion

		#region Public Events

		/// <summary>
		/// This event fires when user chooses a result option and clicks finish button.
		/// </summary>
		public event DependenciesImportPromptControlPresenterEventHandler ResultChanged;
		#endregion

		#region Public Constructor
		public DependenciesImportPromptControlPresenter(ISemanticElement importingElement, UIEngine ownerUIEngine)
			:this(importingElement, ownerUIEngine, CreateDefaultView())
		{
		}

		/// <summary>
		/// The view is injected so a substitute can be passed in; the dependency counts are taken
		/// once here and never refreshed.
		/// </summary>
		public DependenciesImportPromptControlPresenter(ISemanticElement importingElement, UIEngine ownerUIEngine, IDependenciesImportPromptControl view)
		{
			_importingElement = importingElement;
			_ownerUIEngine = ownerUIEngine;
			_view = view;

			// The view's button choice is forwarded through Result, which raises ResultChanged and
			// so closes the host window.
			_view.OptionSelected += new DependenciesImportPromptControlEventHandler(_view_OptionSelected);

			_dependedDatasetsCount = GetDependencyCountByType(_importingElement.MetaData, ReportElementType.DataSet);
			_dependedParametersCount = GetDependencyCountByType(_importingElement.MetaData, ReportElementType.ReportParameter);
		}
		#endregion

		#region Public Properties

		/// <summary>
		/// Get the user's choice after this object fires ResultChanged event.
		/// </summary>
		public ResultType? Result
		{
			get
			{
				return _result;
			}

			// Raises ResultChanged on every assignment, even when the value is unchanged or null.
			set
			{
				_result = value;
				if (ResultChanged != null)
					ResultChanged(this);
			}
		}

		/// <summary>
		/// Get the user interface control.
		/// </summary>
		public IDependenciesImportPromptControl View
		{
			get
			{
				return _view;
			}
		}

		/// <summary>
		/// Get the number of datasource dependencies added to the element.
		/// </summary>
		public int DependedDatasetsCount
		{
			get
			{
				return _dependedDatasetsCount;
			}
		}

		/// <summary>
		/// Get the number of parameter dependencies added to the element.
		/// </summary>
		public int DependedParametersCount
		{
			get
			{
				return _dependedParametersCount;
			}
		}
		#endregion

		#region Private Methods
		private void _view_OptionSelected(IDependenciesImportPromptControl dependenciesImportPromptControl, ResultType selectedOption)
		{
			Result = selectedOption;
		}

		private static IDependenciesImportPromptControl CreateDefaultView()
		{
			return new DependenciesImportPromptControl();
		}
		#endregion
		
		#region Internal Methods
		/// <summary>
		/// Counts dependencies of one type; a null or empty dependency list gives 0. For example,
		/// two dataset dependencies and one parameter dependency give 2 for DataSet and 1 for
		/// ReportParameter.
		/// </summary>
		internal static int GetDependencyCountByType(IMetaDataWrapper metadataWrapper, ReportElementType dependencyType)
		{
			if (metadataWrapper.Dependencies == null || metadataWrapper.Dependencies.Count <= 0)
				return 0;

			int count = 0;
			foreach (SemanticEngine.Dependency dependency in metadataWrapper.Dependencies)
			{
				if (dependency.DependencyType == dependencyType)
					count++;
			}
			return count;
		}
		#endregion

		#region Private Variables

		/// <summary>
		/// The result of the user's choice.
		/// </summary>
		private ResultType? _result = null;

		/// <summary>
		/// The element to be imported that depends on other elements.
		/// </summary>
		private ISemanticElement _importingElement;

		/// <summary>
		/// The UIEngine that controls this DependenciesImportPromptControlPresenter object.
		/// </summary>
		private UIEngine _ownerUIEngine;

		private IDependenciesImportPromptControl _view;

		/// <summary>
		/// The number of RDL.DataSet dependencies the element has.
		/// </summary>
		private int _dependedDatasetsCount;

		/// <summary>
		/// The number of parameter(report and data set) dependencies the element has.
		/// </summary>
		private int _dependedParametersCount;
		#endregion
	}
}
