/*
 * Builds a grid of UI wrappers for those dependencies of an importing element that are of one
 * chosen type and have alternate elements, binds it to the view, and fills localized titles for
 * that type. Changes of IsUsingAlternateElement on the initial wrappers are forwarded as
 * MatchSelectionChanged. AddElementRange and ClearAddedElements add and remove extra wrappers and
 * rebind the view after each change. Close disposes the wrappers and closes the view, leaving both
 * fields null. The static GetMatchingDependencies groups an element's dependencies by type, for
 * only those that have alternates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using TorriRa.BusinessLayer.Repository;
using TorriRa.SemanticEngine;
using TorriRa.RDL;
using TorriRa.BusinessLayer.Report;
using System.Collections;
using TorriRa.Common;
using System.ComponentModel;

namespace TorriRa.UI.Controls
{
	public class DependenciesMatchingControlPresenter
	{
		/// <summary>
		/// Raised with the changed wrapper as sender, and its PropertyChangedEventArgs as args,
		/// when that wrapper reports IsUsingAlternateElement.
		/// </summary>
		public event EventHandler MatchSelectionChanged;

		public DependenciesMatchingControlPresenter(Report reportToAddElements,
													ISemanticElement importingElement,
													ReportElementType dependencyTypeToMatch)
			:this(reportToAddElements, importingElement, dependencyTypeToMatch, new DependenciesMatchingControl())
		{
		}

		public DependenciesMatchingControlPresenter(Report reportToAddElements,
												ISemanticElement importingElement,
												ReportElementType dependencyTypeToMatch, 
												IDependenciesMatchingControl view)
		{
			_reportToAddElements = reportToAddElements;
			_importingElement = importingElement;
			_dependencyTypeToMatch = dependencyTypeToMatch;
			_view = view;

			// The wrappers are built before the view is bound, so the view's first items source is
			// already the filtered list.
			InitializeDependencyWrappers();
			_view.DependenciesItemsSource = _dependencyWrappers;

			string groupBoxTitleFormat = CommonResources.GetString("Designer.DependenciesMsgFormat");
			string gridColumnTitleFormat = CommonResources.GetString("UIControl.Controls.DependenciesMatchingControlPresenter.DependenciesColumnTitleFormat");
			string groupBoxSecondParam = null;
			string gridColumnNameParam = null;
			// Picks the word that is put into both format strings: DataSet gets query labels and
			// ReportParameter gets report parameter labels, singular for the group box and plural
			// for the column header.
			switch (_dependencyTypeToMatch)
			{
				case ReportElementType.DataSet:
					groupBoxSecondParam = CommonResources.GetString("Designer.Query");
					gridColumnNameParam = CommonResources.GetString("Designer.Queries");
					break;
				case ReportElementType.ReportParameter:
					groupBoxSecondParam = CommonResources.GetString("Designer.ParameterFromReport");
					gridColumnNameParam = CommonResources.GetString("Designer.ParametersFromReport");
					break;
				default:
					groupBoxSecondParam = "(TODO: localized label)";
					gridColumnNameParam = "(TODO: localized label)";
					break;
			}

			_view.GroupBoxTitle = string.Format(groupBoxTitleFormat, groupBoxSecondParam);
			_view.GridColumnNameHeader = string.Format(gridColumnTitleFormat, gridColumnNameParam);
		}

		public IDependenciesMatchingControl View
		{
			get
			{
				return _view;
			}
		}

		public void Close()
		{
			// Each wrapper is unhooked from item_PropertyChanged before it is disposed; removing a
			// handler that was never added is a no-op in C#.
			if (_dependencyWrappers != null && _dependencyWrappers.Count > 0)
			{
				foreach (DependencyUIWrapper wrapper in _dependencyWrappers)
				{
					wrapper.PropertyChanged -= new PropertyChangedEventHandler(item_PropertyChanged);
					wrapper.Dispose();
				}
				_dependencyWrappers = null;
			}

			if (_view != null)
			{
				_view.Close();
				_view = null;
			}
		}

		/// <summary>
		/// Adds a wrapper, built with true, for each incoming dependency whose OriginalName matches
		/// no wrapper already in the list. Because new wrappers join the list as they are added,
		/// repeats within the input are skipped too: with existing "A" and input "A", "B", "B",
		/// only one "B" is added.
		/// </summary>
		public void AddElementRange(IList<Dependency> elements)
		{
			bool moreThanOneElement = false;
			foreach (Dependency dependency in elements)
			{
				// The flag is reset for every incoming dependency, so one match does not suppress
				// the rest.
				moreThanOneElement = false;
				foreach (DependencyUIWrapper wrapper in _dependencyWrappers)
				{
					if (wrapper.UnderlyingSemanticDependency.OriginalName.Equals(dependency.OriginalName))
					{
						moreThanOneElement = true;
						break;
					}
				}

				if (moreThanOneElement == false)
				{
					_dependencyWrappers.Add(new DependencyUIWrapper(dependency, true));
				}
			}

			// Assigning null first makes the view see a changed source, so the same list instance
			// is read again with its new items.
			_view.DependenciesItemsSource = null;
			_view.DependenciesItemsSource = _dependencyWrappers;
		}

		public void ClearAddedElements()
		{
			// Walks backwards so RemoveAt does not shift the indices of items still to be visited.
			for (int i = _dependencyWrappers.Count - 1; i >= 0; i--)
			{
				if (_dependencyWrappers[i].IsSecondLevel)
				{
					// The dependency's ElementToUse is cleared before its wrapper is removed, so
					// no chosen element stays attached to it.
					_dependencyWrappers[i].UnderlyingSemanticDependency.ElementToUse = null;
					_dependencyWrappers.RemoveAt(i);
				}
			}

			_view.DependenciesItemsSource = null;
			_view.DependenciesItemsSource = _dependencyWrappers;
		}

		private void InitializeDependencyWrappers()
		{
			_dependencyWrappers = new List<DependencyUIWrapper>();

			// Only dependencies of the matched type with at least one alternate element get a row;
			// all others are left out of the grid.
			foreach (Dependency dependency in _importingElement.MetaData.Dependencies)
			{
                if (_dependencyTypeToMatch == dependency.DependencyType
                    && dependency.AlternateElements != null
                    && dependency.AlternateElements.Count > 0)
                {
                    DependencyUIWrapper dependencyWrapper = new DependencyUIWrapper( dependency );
                    dependencyWrapper.PropertyChanged += new PropertyChangedEventHandler(item_PropertyChanged);
                    _dependencyWrappers.Add(dependencyWrapper);
                }
            }
        }

		private void item_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Other property changes are ignored, and nothing is raised when no one has
			// subscribed.
			if (string.Equals(e.PropertyName, "IsUsingAlternateElement") && MatchSelectionChanged != null)
			{
				MatchSelectionChanged(sender, e);
			}
		}

		/// <summary>
		/// Returns null both when the element has no repository object and when no dependency
		/// qualifies, so callers never get an empty map. Each dependency visited in a handled type
		/// gets ReportToUse set to the given report, even if it is not added to the map.
		/// </summary>
		internal static IDictionary< ReportElementType, IList< Dependency > > GetMatchingDependencies(ISemanticElement element, RDL.Report report)
		{
			if (element.RepositoryObject == null)
				return null;

			IDictionary< ReportElementType, IList< Dependency > > map = new Dictionary< ReportElementType, IList< Dependency > >();

			string repositoryObjectType = element.RepositoryObject.Type;
			// Report items may map to data set and report parameter dependencies, a data set only
			// to report parameter ones; any other type leaves the map empty.
			switch (repositoryObjectType)
			{
				case "RDL.Rectangle":
				case "RDL.List":
				case "RDL.Textbox":
				case "RDL.Chart":
				case "RDL.Table":
				case "RDL.Matrix":
	
					foreach (Dependency dependency in element.MetaData.Dependencies)
					{
						dependency.ReportToUse = report;

						if (dependency.DependencyType == ReportElementType.DataSet)
						{
							// A dependency of a handled type whose original element has no
							// repository object throws, even when it has no alternates.
							if (dependency.OriginalElement.RepositoryObject == null)
							{
								throw new SemanticEngine.SemanticException("SemanticEngine.Error.GeneralError");
							}

                            if (dependency.AlternateElements != null && dependency.AlternateElements.Count > 0)
                            {
                                if (!map.ContainsKey(ReportElementType.DataSet))
                                {
                                    map.Add(ReportElementType.DataSet, new List<Dependency>());
                                }

                                // The Contains check keeps each dependency in a list only once.
                                if (!map[ReportElementType.DataSet].Contains(dependency))
                                {
                                    map[ReportElementType.DataSet].Add(dependency);
                                }
                            }
						}

						else if (dependency.DependencyType == ReportElementType.ReportParameter)
						{
							if (dependency.OriginalElement.RepositoryObject == null)
							{
								throw new SemanticEngine.SemanticException("SemanticEngine.Error.GeneralError");
							}

							if (dependency.AlternateElements != null && dependency.AlternateElements.Count > 0)
							{
								if (!map.ContainsKey(ReportElementType.ReportParameter))
								{
									map.Add(ReportElementType.ReportParameter, new List<Dependency>());
								}

								if (!map[ReportElementType.ReportParameter].Contains(dependency))
								{
									map[ReportElementType.ReportParameter].Add(dependency);
								}
							}
						}
					}
					break;
				case "RDL.DataSet":
					foreach (Dependency dependency in element.MetaData.Dependencies)
					{
						dependency.ReportToUse = report;

						if (dependency.DependencyType == ReportElementType.ReportParameter)
						{
							if (dependency.OriginalElement.RepositoryObject == null)
							{
								throw new SemanticEngine.SemanticException("SemanticEngine.Error.GeneralError");
							}

							if (dependency.AlternateElements != null && dependency.AlternateElements.Count > 0)
							{
								if (!map.ContainsKey(ReportElementType.ReportParameter))
								{
									map.Add(ReportElementType.ReportParameter, new List<Dependency>());
								}

								if (!map[ReportElementType.ReportParameter].Contains(dependency))
								{
									map[ReportElementType.ReportParameter].Add(dependency);
								}
							}
						}
					}

					break;
            }

            // For example, a table whose only dependencies are two data sets with no alternates
            // gives an empty map here and so returns null.
            if (map.Keys.Count == 0)
                return null;
            else
                return map;
		}

		private RDL.Report _reportToAddElements;
		private IDependenciesMatchingControl _view;
		private ISemanticElement _importingElement;
		private ReportElementType _dependencyTypeToMatch;
		private IList< DependencyUIWrapper > _dependencyWrappers;
	}
}
