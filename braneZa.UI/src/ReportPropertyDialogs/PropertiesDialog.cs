/*
 * Hosts a modal property editor for a report item with three tab pages: general, visibility and
 * metadata. Each tab raises ChangeExecuted when it is edited, which enables Apply. OK and Apply
 * ask every tab that implements ITabItem to commit its edits through the parent report's command
 * manager. OK then closes the dialog, while Apply disables itself again. A commit exception shows
 * an error box and leaves the dialog open.
 */
using System;
using System.Windows;
using System.Windows.Input;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Repository;
using TorriRa.Common;
using TorriRa.RDL;
using TorriRa.Sdk;
using TorriRa.Sdk.Commands;
using TorriRa.UI.ReportControls;
using TorriRa.UI.ReportPropertyDialogs.TabItems;

namespace TorriRa.UI.ReportPropertyDialogs
{
	/// <summary>
	/// Interaction logic for PropertiesDialog.xaml
	/// </summary>
    public partial class PropertiesDialog : Window, IRDLPropertyDialog
	{
		#region Instance Members
		private ReportItem _rdlObject;
		private ReportControl _parentReport;
		private VisibilityTab _visibility;
		private GeneralTab _general;
		private MetadataTab _metadata;
		#endregion
		
		#region CTors
		public PropertiesDialog( ReportItem rdlObject, ReportControl parentReport ) : base()
		{
			this.InitializeComponent();	
			_rdlObject = rdlObject;
			_parentReport = parentReport;

			this.ctrlTabs.Margin = new Thickness(7, 5, 7, 5);

			// Tabs are committed in the order they are added here, so general edits run before
			// visibility and metadata edits.
			_general = new GeneralTab( _rdlObject, _parentReport, this );
			_general.ChangeExecuted += OnChange;
			this.ctrlTabs.Items.Add( _general );

			// The visibility tab is given only the item's Visibility object, not the whole item.
			_visibility = new VisibilityTab( _rdlObject.Visibility, this );
			_visibility.ChangeExecuted += OnChange;
			this.ctrlTabs.Items.Add( _visibility );

			_metadata = new MetadataTab( _rdlObject, this );
			_metadata.ChangeExecuted += OnChange;
			this.ctrlTabs.Items.Add(_metadata);

			this.KeyDown += HandleKeyDown;
			this.PreviewKeyDown += HandlePreviewKeyDown;
		}
		#endregion

		#region Implementation
		private void OnChange( object sender, RoutedEventArgs e )
		{
			// Once enabled, Apply stays enabled until a successful apply turns it off.
			if( !btnApply.IsEnabled )
                btnApply.IsEnabled = true;
		}

		/// <summary>
		/// Applies the changes made to the corresponding report object.
		/// Then close the dialog.
		/// </summary>
		private void OnOK(object sender, RoutedEventArgs e)
		{
			try
			{
				ITabItem tabItem;
				// If one tab throws, the tabs before it have already committed and the dialog
				// stays open.
				foreach( object obj in this.ctrlTabs.Items )
				{
					tabItem = obj as ITabItem;
					if( tabItem != null )
					{
						tabItem.CommitChanges( _parentReport.GetCommandManager() );
					}
				}
				// Reached only when every tab committed without throwing.
				Close();
			}
            catch( Exception ex )
            {
                MessageBoxTools.ShowOKMessage(ex, MessageBoxTools.MessageBoxType.Error);
            }
		}

		/// <summary>
		/// Closes the dialog without applying the changes.
		/// </summary>
		private void OnCancel(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void HandleKeyDown( object sender, KeyEventArgs e )
		{
			if( e.Key == Key.Escape )
			{
				OnCancel( sender, e );
			}
		}

		private void HandlePreviewKeyDown( object sender, KeyEventArgs e )
		{
			if( e.Key == Key.Return )
			{
				// Return is marked handled while a dialog button has focus, so that key press goes
				// no further.
				if( this.btnOK.IsFocused || this.btnCancel.IsFocused || this.btnApply.IsFocused )
					e.Handled = true;
			}
		}

		/// <summary>
		/// Applies the changes made to the corresponding report object.
		/// </summary>
		private void OnApply(object sender, RoutedEventArgs e)
		{
			try
			{
                ITabItem tabItem;
				foreach( object obj in this.ctrlTabs.Items )
				{
					tabItem = obj as ITabItem;
					if( tabItem != null )
					{
						tabItem.CommitChanges( _parentReport.GetCommandManager() );
					}
				}

				// The dialog stays open after Apply; a later edit enables the button again through
				// OnChange.
				btnApply.IsEnabled = false;
			}
            catch( Exception ex )
            {
                MessageBoxTools.ShowOKMessage(ex, MessageBoxTools.MessageBoxType.Error);
            }
		}
        
        #region IRDLPropertyDialog Members
        public void ShowPropDialog()
        {
            // Blocks until the dialog closes.
            this.ShowDialog();
        }
        #endregion

        #endregion
	}
}
