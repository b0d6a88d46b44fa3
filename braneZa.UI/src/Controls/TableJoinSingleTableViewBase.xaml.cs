/*
 * Base panel for the table-join view that loads the XAML layout and gives four grid columns a
 * template selector. Each selector picks a cell's template by whether the row's relation is
 * modifiable. It keeps the panel, to look up DataTemplates by key in the panel's resources, and
 * the column it serves, which picks the key within the Enabled or Disabled set. The two empty
 * virtual handlers are hooks for a subclass to override.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace TorriRa.UI.Controls
{
	/// <summary>
	/// Interaction logic for TableJoinSingleTableView.xaml
	/// </summary>
	public partial class TableJoinSingleTableViewBase : DockPanel
	{
		public TableJoinSingleTableViewBase()
		{
			this.InitializeComponent();

			// Each column gets its own selector instance because the Column value fixed at
			// construction decides which resource keys that selector uses.
			_otherTableFieldGridViewColumn.CellTemplateSelector = new TableJoinSingleTableViewBaseTemplateSelector(this, TableJoinSingleTableViewBaseTemplateSelector.Column.OtherField);
			_otherTableGridViewColumn.CellTemplateSelector = new TableJoinSingleTableViewBaseTemplateSelector(this, TableJoinSingleTableViewBaseTemplateSelector.Column.OtherTable);
			_ownerTableFieldGridViewColumn.CellTemplateSelector = new TableJoinSingleTableViewBaseTemplateSelector(this, TableJoinSingleTableViewBaseTemplateSelector.Column.OwnerTable);
			_joinTypeGridViewColumn.CellTemplateSelector = new TableJoinSingleTableViewBaseTemplateSelector(this, TableJoinSingleTableViewBaseTemplateSelector.Column.JoinType);
		}

		private sealed class TableJoinSingleTableViewBaseTemplateSelector : DataTemplateSelector
		{

			internal TableJoinSingleTableViewBaseTemplateSelector(TableJoinSingleTableViewBase parent, Column type)
			{
				_parent = parent;
				_type = type;
			}
			/// <summary>
			/// For a wrapper, IsRelationModifiable picks the Enabled or Disabled set and the column
			/// picks the key; for example, a non-modifiable row in the join type column gets
			/// "DisabledSqlRelationJoinType". If a resource is missing or is not a DataTemplate,
			/// the as cast yields null.
			/// </summary>
			public override System.Windows.DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
			{
				if (item is TorriRa.UI.Controls.Internals.TableRelationUIWrapper)
				{
					TorriRa.UI.Controls.Internals.TableRelationUIWrapper wrapperItem = (TorriRa.UI.Controls.Internals.TableRelationUIWrapper)item;
					if (wrapperItem.IsRelationModifiable)
					{
						switch (_type)
						{
							case Column.JoinType:
								return _parent.Resources["EnabledSqlRelationJoinType"] as DataTemplate;
							case Column.OtherField:
								return _parent.Resources["EnabledSqlRelationOtherTableField"] as DataTemplate;
							case Column.OtherTable:
								return _parent.Resources["EnabledSqlRelationOtherTable"] as DataTemplate;
							case Column.OwnerTable:
								return _parent.Resources["EnabledSqlRelationOwnerTableField"] as DataTemplate;
						}
					}
					else
					{
						switch (_type)
						{
							case Column.JoinType:
								return _parent.Resources["DisabledSqlRelationJoinType"] as DataTemplate;
							case Column.OtherField:
								return _parent.Resources["DisabledSqlRelationOtherTableField"] as DataTemplate;
							case Column.OtherTable:
								return _parent.Resources["DisabledSqlRelationOtherTable"] as DataTemplate;
							case Column.OwnerTable:
								return _parent.Resources["DisabledSqlRelationOwnerTableField"] as DataTemplate;
						}
					}
				}

				// Items that are not wrappers fall through to the base DataTemplateSelector, which
				// returns null.
				return base.SelectTemplate(item, container);
			}

			TableJoinSingleTableViewBase _parent;
			Column _type;
			internal enum Column
			{
				JoinType,
				OtherField,
				OtherTable,
				OwnerTable
			}
		}

		/// <summary>
		/// Empty by default; TableJoinSingleTableView overrides both, one to select a clicked
		/// cell's relation and the other to raise ShowAllFieldPairs.
		/// </summary>
		protected virtual void HandleSelectEditCellItem(object sender, MouseButtonEventArgs e) { }
		protected virtual void HandleShowAllFieldPairsButtonClick(object sender, EventArgs e) { }
	}
}
