/*
 * A WPF user control records which cell of a field pair the user clicked, and a presenter hosts
 * that control in a modal dialog that edits the field pairs of a table relation wrapper. The
 * presenter hands the wrapper's field pair collection to the view, handles the view's delete
 * requests by removing the item from that collection, and then restores a selection nearby. OK is
 * accepted only when the collection is empty or complete. Disposing sets the view's items source
 * to null.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using TorriRa.UI.Controls.Internals;
using TorriRa.UI.Templates;
using AdornerLayer = System.Windows.Documents.AdornerLayer;

namespace TorriRa.UI.Controls
{
	/// <summary>
	/// Interaction logic for TableJoinFieldPairsControl.xaml
	/// </summary>
	public partial class TableJoinFieldPairsControlBase : UserControl
	{
		public TableJoinFieldPairsControlBase()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Finds the clicked column by reading the property path of the TextBlock's Text binding
		/// and storing it as the pair's SelectedCell. A TextBlock whose DataContext is not a
		/// FieldPair is ignored.
		/// </summary>
		private void HandleSelectEditCellItem(object sender, MouseButtonEventArgs e)
		{
			TextBlock textBlock = sender as TextBlock;

			TableRelationUIWrapper.FieldPair fieldPair = textBlock.DataContext as TableRelationUIWrapper.FieldPair;
			if (fieldPair != null)
			{
				Binding binding = BindingOperations.GetBinding(textBlock, TextBlock.TextProperty);
				fieldPair.SelectedCell = binding.Path.Path;
			}
		}
	}

	internal class TableJoinFieldPairsPresenter : IDisposable, IModalDialogPresenter, IControlPresenter
	{
		private TableRelationUIWrapper m_OwnerUIWrapper;
		private ITableJoinFieldPairsControl m_View;
		private bool m_IsDisposed;

		public static Window CreateDialog(TableRelationUIWrapper ownerUIWrapper, UIEngine ownerUIEngine)
		{
			TableJoinFieldPairsPresenter presenter = new TableJoinFieldPairsPresenter(ownerUIWrapper);
			var result = new NoCancelModalDialogHost(presenter, true);
			ownerUIEngine.AssociateDialogToParentWindow(result);
			return result;
		}

		/// <summary>
		/// Builds the concrete control; the other overload takes any ITableJoinFieldPairsControl as
		/// the view.
		/// </summary>
		public TableJoinFieldPairsPresenter(TableRelationUIWrapper ownerUIWrapper)
			: this(new TableJoinFieldPairsControl(), ownerUIWrapper)
		{
		}

		public TableJoinFieldPairsPresenter(ITableJoinFieldPairsControl view, TableRelationUIWrapper ownerUIWrapper)
		{
			m_View = view;
			m_OwnerUIWrapper = ownerUIWrapper;

			m_View.FieldPairItemsSource = m_OwnerUIWrapper.FieldPairs;
			m_View.DeleteFieldPair += view_DeleteFieldPair;
		}

		public FrameworkElement View
		{
			get
			{
				if (m_View == null)
					return null;

				return m_View.AsFrameworkElement;
			}
		}

		public bool IsFieldPairsInfoComplete
		{
			get { return m_OwnerUIWrapper.FieldPairs.IsFieldPairCollectionComplete; }
		}

		public bool IsFieldPairInfoEmpty
		{
			get { return m_OwnerUIWrapper.FieldPairs.IsFieldPairCollectionEmpty; }
		}

		public string PresenterName
		{
			get { return "Field Pairs Editor"; }
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		public BindingBase GetDialogTitleBinding()
		{
			return new Binding() { Source = PresenterName };
		}

		public bool IsReturning
		{
			get { return false; }
		}

		public object ObjectToBeReturned
		{
			get { return null; }
		}

		public bool OKAction()
		{
			// An empty collection also passes, so the dialog can be confirmed with no pairs at
			// all. Partial pairs show a message and return false.
			bool result = (this.IsFieldPairInfoEmpty || this.IsFieldPairsInfoComplete);
			if (!result)
			{
				MessageBoxTools.ShowOKMessage("Please complete your field pairs.", PresenterName, MessageBoxTools.MessageBoxType.Information);
			}

			return result;
		}

		public void TryFocus()
		{
		}

		private void Dispose(bool disposeManagedResources)
		{
			// The flag makes every Dispose call after the first do nothing.
			if (!m_IsDisposed)
			{
				if (disposeManagedResources)
				{
					DisposeManagedResources();
				}

				m_IsDisposed = true;
			}
		}

		private void DisposeManagedResources()
		{
			if (m_View != null)
			{
				m_View.FieldPairItemsSource = null;
			}
		}

		private void view_DeleteFieldPair(object sender, ItemEventArgs<TableRelationUIWrapper.FieldPair> e)
		{
			// The index is captured only when the deleted item is the selected one, and it must be
			// read before the removal.
			int? oldSelectedIndex = null;
			if (m_View.HasSelectedFieldPair && (ReferenceEquals(m_View.SelectedFieldPair, e.Item)))
			{
				oldSelectedIndex = m_View.SelectedFieldPairIndex;
			}

			this.m_OwnerUIWrapper.FieldPairs.Remove(e.Item);

			if (oldSelectedIndex != null)
			{
				// The new index comes from the old index and the count after removal, so this step
				// has to run after Remove.
				m_View.SelectedFieldPairIndex = CommonTools.GetNewSelectedIndexOnListViewItemRemove(1, oldSelectedIndex.Value, m_OwnerUIWrapper.FieldPairs.Count);
			}
		}
	}
}
