/*
 * Tabbed editor for the joins of a SQL builder, with one option per table in the builder. Each
 * table is backed by a TableJoinSingleTableViewPresenter that is created on first use and cached
 * per table. The base GenericTabControlPresenter handles selection and calls the overrides here to
 * get, unload, load and dispose sub-presenters. Leaving a table commits its relations, and showing
 * a table reloads its relations from the SqlBuilder. When a sub-presenter reports an added,
 * changed or deleted relation, the presenters of the other tables involved are invalidated so
 * their UI catches up.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using TorriRa.UI.Controls.Primatives;
using TorriRa.UI.Appearance;
using TorriRa.UI.Controls.Internals;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.DataAccess.Sql;
using TorriRa.Logging;


namespace TorriRa.UI.Controls
{
    #region TableJoinEditorPresenter class
    internal class TableJoinEditorPresenter :
        GenericTabControlPresenter<Table, TableJoinSingleTableViewPresenter>
    {
        private static readonly ILogger Logger = BusinessLayer.SDK.GetLogger(typeof(TableJoinEditorPresenter));
        private IGenericTabControl<Table> _view;
        private SqlBuilder _ownerSqlBuilder;
        private UIEngine _ownerUIEngine;
        /// <summary>
        /// Cache of sub-presenters keyed by table, filled lazily by GetSubPresenterForOptionItem.
        /// </summary>
        private Dictionary<Table, TableJoinSingleTableViewPresenter> _optionItemPresenterMap;

        /// <summary>
        /// By default the view is a list-style tab control that uses the SQL table icon template.
        /// </summary>
        public TableJoinEditorPresenter(SqlBuilder sqlBuilder, UIEngine ownerUIEngine)
            : this(new ListStyleTabControl<Table>(DataTemplates.IconTemplateForSqlTable), sqlBuilder, ownerUIEngine)
        {
        }

        public TableJoinEditorPresenter
                (IGenericTabControl<Table> view, SqlBuilder sqlBuilder, UIEngine ownerUIEngine)
            : base(view, RetrieveSqlTablesFromSqlBuilder(sqlBuilder))
        {
            // The map and fields are set before SelectFirstOptionItem; if that selection resolves
            // a sub-presenter, GetSubPresenterForOptionItem and the creation it triggers read the
            // map and the UI engine.
            _optionItemPresenterMap = new Dictionary<Table, TableJoinSingleTableViewPresenter>();

            _view = view;
            _ownerSqlBuilder = sqlBuilder;
            _ownerUIEngine = ownerUIEngine;
            SelectFirstOptionItem();
        }

        public SqlBuilder SqlBuilder
        {
            get { return _ownerSqlBuilder; }
        }

        protected override IEnumerable<TableJoinSingleTableViewPresenter> SubPresenters
        {
            // The null check covers the base constructor, which runs before this constructor's
            // body creates the map.
            get { return (_optionItemPresenterMap == null) ? null : _optionItemPresenterMap.Values; }
        }

        /// <summary>
        /// Only the table currently shown is committed; with none shown there is nothing to commit
        /// and true is returned.
        /// </summary>
        public bool CommitAllRelations(bool skipIncompleteRelations)
        {
            if (CurrentSubPresenter == null)
                return true;
            return CurrentSubPresenter.CommitAllRelations(skipIncompleteRelations);
        }

        #region Overriden abstract method
        protected override TableJoinSingleTableViewPresenter GetSubPresenterForOptionItem(Table optionItem)
        {
            TableJoinSingleTableViewPresenter presenter = null;

            // For example, the first request for table A creates a presenter, subscribes to its
            // relation events and caches it, and later requests for A return that same instance; a
            // null presenter is returned but not cached.
            if (!_optionItemPresenterMap.TryGetValue(optionItem, out presenter))
            {
                presenter = CreateAndInitSubPresenterForOptionItem(optionItem);
                if (presenter != null)
                    _optionItemPresenterMap.Add(optionItem, presenter);
            }

            return presenter;
        }

        protected override Table GetOptionItemForSubPresenter(TableJoinSingleTableViewPresenter subPresenter)
        {
            return subPresenter.OwnerSqlTable;
        }

        protected override FrameworkElement GetViewFromSubPresenter(TableJoinSingleTableViewPresenter subPresenter)
        {
            return subPresenter.View;
        }

        protected override void DisposeSubPresenter(TableJoinSingleTableViewPresenter presenterToDispose)
        {
            presenterToDispose.Dispose();
        }

        /// <summary>
        /// Commits without skipping incomplete relations and hands the result back to the base
        /// class.
        /// </summary>
        protected override bool OnSubPresenterUnloading(TableJoinSingleTableViewPresenter subPresenterToUnload)
        {
            return subPresenterToUnload.CommitAllRelations(false);
        }

        protected override void OnSubPresenterLoaded(TableJoinSingleTableViewPresenter subPresenterToUnload)
        {
            // Relations are reloaded from the builder every time a table is shown, because edits
            // made while other tables were shown may have changed them.
            subPresenterToUnload.RefreshRelationsUIFromSqlBuilder();
        }

        #endregion


        #region Private Methods
        private TableJoinSingleTableViewPresenter CreateAndInitSubPresenterForOptionItem(Table optionItem)
        {
            TableJoinSingleTableViewPresenter presenter =
                new TableJoinSingleTableViewPresenter(optionItem, _ownerUIEngine);

            // This subscription is how a relation edited in one table reaches the presenters of
            // the other tables.
            presenter.TableRelationChanged += subPresenter_TableRelationChanged;

            return presenter;
        }


        private void subPresenter_TableRelationChanged(object sender,
            TableJoinSingleTableViewPresenter.TableRelationUIWrapperEventArgs e)
        {
            switch (e.Action)
            {
                case TableJoinSingleTableViewPresenter.TableRelationUIWrapperEventArgs.ActionType.Add:
                    InvalidateSubPresenterForOptionItem(e.MainUITableInRelation);
                    if (e.OtherTableInRelation != null)
                        InvalidateSubPresenterForOptionItem(e.OtherTableInRelation);

                    break;
                // A change can move the relation from one partner table to another, so the old and
                // the new partner are both invalidated.
                case TableJoinSingleTableViewPresenter.TableRelationUIWrapperEventArgs.ActionType.Change:
                    InvalidateSubPresenterForOptionItem(e.MainUITableInRelation);
                    if (e.OldOtherTableInRelation != null)
                        InvalidateSubPresenterForOptionItem(e.OldOtherTableInRelation);
                    if (e.OtherTableInRelation != null)
                        InvalidateSubPresenterForOptionItem(e.OtherTableInRelation);

                    break;
                case TableJoinSingleTableViewPresenter.TableRelationUIWrapperEventArgs.ActionType.Delete:
                    InvalidateSubPresenterForOptionItem(e.MainUITableInRelation);
                    if (e.OtherTableInRelation != null)
                        InvalidateSubPresenterForOptionItem(e.OtherTableInRelation);

                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Tables are matched with SqlTableComparer, not by reference; a table without a presenter
        /// gets one created and cached through GetSubPresenterForOptionItem just to be invalidated.
        /// </summary>
        private void InvalidateSubPresenterForOptionItem(Table optionItem)
        {
            // If currentPresenter is operating on the table that is in relation with the table being modified
            // there is no need to reflect changes
            if (CurrentSubPresenter != null &&
                SqlTableComparer.AreTablesEqual(CurrentSubPresenter.OwnerSqlTable, optionItem))
                return;

            TableJoinSingleTableViewPresenter presenter = GetSubPresenterForOptionItem(optionItem);
            presenter.InvalidateRelationsUI();
        }

        private static IEnumerable<Table> RetrieveSqlTablesFromSqlBuilder(SqlBuilder sqlBuilder)
        {
            // Each value of the builder's Tables dictionary becomes one option item.
            return sqlBuilder.Tables.Values;
        }
        #endregion
    }
    #endregion
}
