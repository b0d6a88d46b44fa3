/*
 * Edits a report item's metadata as a grid with one row per key in sorted key order, plus a
 * trailing blank row for adding a new pair. BuildMetaDataGrid rebuilds the grid from the metadata
 * and records in _metadataPropertyMap which key each row index shows. CommitChanges reads the text
 * boxes back through that row-to-key map, writes their values into the metadata, adds any new pair
 * and then rebuilds the grid. Edits raise ChangeExecuted for the host dialog, and leaving a box
 * trims its text. The Category row takes comma-separated values and has a button that opens a
 * category picker and writes its result back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Schema;
using TorriRa.BusinessLayer.Repository;
using TorriRa.Common;
using TorriRa.RDL;
using TorriRa.UI.Controls;
using TorriRa.UI.Templates;
using Style = System.Windows.Style;
using ICommandManager = TorriRa.BusinessLayer.ICommandManager;

namespace TorriRa.UI.ReportPropertyDialogs.TabItems
{
	/// <summary>
	/// Interaction logic for MetadataTab.xaml
	/// </summary>
    public partial class MetadataTab : TabItem, ITabItem, INotifyChangeExecuted
	{
		#region Static Fields
		/// <summary>
		/// Separates the entries typed into the Category box, both on commit and when seeding the
		/// category picker.
		/// </summary>
		private static readonly char _delimiter = ',';
		#endregion

        /// <summary>
        /// Placeholder in the new-key box; on commit, a key equal to it is treated as no new key.
        /// </summary>
        private static readonly string NEW_KEY_TEXT_BOX_DEFAULT_TEXT = "*";

		#region Instance Members
		private TorriRa.RDL.ReportItem _rdlObject;
		/// <summary>
		/// Index is a grid row and the value is the key shown there. Its length is the number of
		/// existing-key rows, so the row equal to the length is the new-entry row.
		/// </summary>
		private string[] _metadataPropertyMap;
		private IMetaDataProperties _metadata;
		private TextBox _newKeyTextBox;
		private TextBox _newValueTextBox;
		private TextBox _categoryTextBox;
		/// <summary>
		/// Used as the owner of the category picker dialog.
		/// </summary>
		private Window _ownerWindow;
		#endregion

        public event RoutedEventHandler ChangeExecuted;

		#region CTors
		public MetadataTab( TorriRa.RDL.ReportItem rdlObject, Window ownerWindow )
			: base()
		{
			this.InitializeComponent();

			_rdlObject = rdlObject;
			_metadata = _rdlObject.MetaData;
			_ownerWindow = ownerWindow;

			BuildMetaDataGrid();
		}
		#endregion

		#region Implementation
		private void BuildMetaDataGrid()
		{
			// Cleared first because the grid is rebuilt after every commit.
			this.MetadataGrid.Children.Clear();
			this.MetadataGrid.RowDefinitions.Clear();

			Label label;
			UIElement control;
			string value = "";

			// Sort the MetaDataProperties by key.
			SortedList<string, IMetaDataProperty> metadataSorted = new SortedList<string,IMetaDataProperty>( _metadata );
			// Remove the "Name" entry, because changing it will result in the object inside the repository to be updated
			// but not the reference to the object.
			metadataSorted.Remove( "Name" );

			IMetaDataProperty metadataProperty;
			int index = 0;
			// Sized after "Name" is removed, so row indices run from 0 to Count-1 with no gaps.
			_metadataPropertyMap = new string[metadataSorted.Count];
			foreach( string key in metadataSorted.Keys )
			{
				RowDefinition rowDef = new RowDefinition();
				rowDef.Height = new GridLength( 25 );
				this.MetadataGrid.RowDefinitions.Add( rowDef );

				label = new Label();
				label.Content = key;
				label.Style = this.MetadataGrid.FindResource("DataGridLabel") as Style;
				Grid.SetRow( label, index );
				Grid.SetColumn( label, 0 );
				this.MetadataGrid.Children.Add( label );

				metadataSorted.TryGetValue( key, out metadataProperty );
				// The Type property is matched by reference and shown in a friendly form; every
				// other property shows its values joined with ", ".
				if( object.ReferenceEquals( metadataProperty, _metadata.Type ) )
				{
					value = CommonTools.GetUIFriendlyType(metadataProperty);
				}
                else
				{
					value = GetCategoryString( metadataProperty );
				}

				// Only properties with CustomValues get an editable TextBox. The rest get a
				// read-only TextBlock, which CommitChanges skips because it looks only at
				// TextBoxes.
				if( metadataProperty.CustomValues )
				{
					TextBox textBox = new TextBox();
					textBox.Style = this.MetadataGrid.FindResource("DataGridTextBox") as Style;
					textBox.LostFocus += OnLostFocus;
                    textBox.TextChanged += ContentChanged;
					// TextChanged is attached before this assignment, so filling the box runs
					// ContentChanged. During the constructor nothing has subscribed to
					// ChangeExecuted yet, so nothing is raised.
					textBox.Text = value;

                    // The Category box gets a tooltip and a "..." button in column 2; it is the
                    // only value control that does not span columns 1 and 2.
                    if( key.Equals("Category") )
                    {
                        _categoryTextBox = textBox;
                        ToolTip toolTip = new ToolTip();
                        toolTip.Content = TorriRa.Common.CommonResources.GetString("Designer.PropertiesDialog.MetadataTab.ToolTipText");
                        textBox.ToolTip = toolTip;

                        // A button next to the "Category" text box
                        Button button = new Button();
                        button.Content = "...";
                        button.Click += OnSelectCategoryButtonClick;
                        Grid.SetRow( button, index );
                        Grid.SetColumn( button, 2 );
                        this.MetadataGrid.Children.Add( button );
                    }
					control = textBox;
				}
                else
				{
					control = new TextBlock()
								{
									Style = this.MetadataGrid.FindResource("DataGridTextBlock") as Style,
									Text = value
								};
				}

				Grid.SetRow( control, index );
				Grid.SetColumn( control, 1 );
				if( !key.Equals("Category") )
				{
					Grid.SetColumnSpan( control, 2 );
				}
				this.MetadataGrid.Children.Add( control );

				// Records the key for this row so CommitChanges can map the TextBox back to its
				// property.
				_metadataPropertyMap[index] = key;

				index++;
			}

			// Add a row for new key-value pair.
			RowDefinition rowDefinition = new RowDefinition();
			rowDefinition.Height = new GridLength(25);
			this.MetadataGrid.RowDefinitions.Add(rowDefinition);

			_newKeyTextBox = new TextBox();
			_newKeyTextBox.Text = NEW_KEY_TEXT_BOX_DEFAULT_TEXT;
            _newKeyTextBox.TextChanged += ContentChanged;
			_newKeyTextBox.Style = this.MetadataGrid.FindResource("DataGridKeyTextBox") as Style;
			_newKeyTextBox.LostFocus += OnLostFocus;
			Grid.SetRow( _newKeyTextBox, index );
			Grid.SetColumn( _newKeyTextBox, 0 );
			this.MetadataGrid.Children.Add(_newKeyTextBox);

			_newValueTextBox = new TextBox();
			_newValueTextBox.Text = string.Empty;
			_newValueTextBox.Style = this.MetadataGrid.FindResource("DataGridTextBox") as Style;
			_newValueTextBox.LostFocus += OnLostFocus;
            _newValueTextBox.TextChanged += ContentChanged;
			Grid.SetRow(_newValueTextBox, index);
			Grid.SetColumn(_newValueTextBox, 1);
			Grid.SetColumnSpan(_newValueTextBox, 2);
			this.MetadataGrid.Children.Add(_newValueTextBox);
		}

		private string GetCategoryString( IMetaDataProperty metadataProperty )
		{
			// Joins the property's display values with ", ": values "A" and "B" give "A, B", and a
			// null property or one with no values gives an empty string.
			string str = string.Empty;
			if( metadataProperty != null && metadataProperty.Values.Count > 0 )
			{
                str = ((IList<IMetaDataValue>) metadataProperty.Values)[0].DisplayValue;
                if( metadataProperty.Values.Count > 1 )
				{
                    for( int i = 1; i < metadataProperty.Values.Count; i++ )
					{
                        str = str + ", " + ((IList<IMetaDataValue>) metadataProperty.Values)[i].DisplayValue;
					}
				}
			}
			return str;
		}

		private string GetCategoryString( string[] arrayOfCategory )
		{
			// Joins the array the same way: {"A","B"} first builds "A, B, " and then the trailing
			// two characters are cut, giving "A, B". A null or empty array gives an empty string.
			string str = string.Empty;

			if( arrayOfCategory != null )
			{
				for( int i = 0; i < arrayOfCategory.Length; i++ )
					str = str + arrayOfCategory[i] + ", ";
				if( str.Length >= 2 )
					str = str.Substring(0, str.Length-2);
			}
			return str;
		}


		public void CommitChanges( ICommandManager cmdMgr )
		{
			// Each TextBox finds its key through its grid row. Rows inside the map are existing
			// keys; the new-entry row fails the bounds check and is handled after the loop.
			foreach( UIElement element in this.MetadataGrid.Children )
			{
				TextBox textBox = element as TextBox;
				if( textBox != null )
				{
					int row = Grid.GetRow(element);
					IMetaDataProperty metadataProperty;
					if( row < _metadataPropertyMap.GetLength(0) && _metadata.TryGetValue( _metadataPropertyMap[row], out metadataProperty ) )
					{
						// Values are replaced rather than merged, so the box text becomes the
						// whole value list.
						metadataProperty.Values.Clear();
						if( _metadataPropertyMap[row].Equals("Category") )
						{
							// Category text is split on commas, trimmed, and empty pieces are
							// dropped: " A, ,B" gives the values "A" and "B".
							string[] arrayOfCategory = textBox.Text.Split( new char[]{_delimiter} );
							foreach( string category in arrayOfCategory )
							{
								if( !category.Trim().Equals( string.Empty ) )
								{
									metadataProperty.Values.Add( category.Trim() );
								}
							}
						}
						else
						{
							// Other keys get exactly one value, the trimmed text, even when that
							// text is empty.
							metadataProperty.Values.Add( textBox.Text.Trim() );
						}
					}
				}
			}
			// A pair is added only when the key box is neither blank nor still the "*"
			// placeholder.
			if( !_newKeyTextBox.Text.Trim().Equals(string.Empty) && !_newKeyTextBox.Text.Trim().Equals(NEW_KEY_TEXT_BOX_DEFAULT_TEXT) )
            {
                _rdlObject.MetaData.Add( _newKeyTextBox.Text.Trim(), string.Empty.Trim() );
                // This lookup uses the same trimmed key as the Add above, so the new key is
                // found here.
                _rdlObject.MetaData[_newKeyTextBox.Text.Trim()].Values.Add( _newValueTextBox.Text.Trim() );
            }
			// The rebuild gives the new key its own row, resets the new-entry row to "*", and
			// refreshes the row-to-key map.
			BuildMetaDataGrid();
		}

		private void OnLostFocus( object sender, RoutedEventArgs args )
		{
			TextBox textBox = sender as TextBox;
			if( textBox != null )
			{
				// Trimming here means a box that only had extra spaces shows its committed form.
				textBox.Text = textBox.Text.Trim();
			}
		}

        private void ContentChanged( object sender, RoutedEventArgs e )
        {
            if( ChangeExecuted != null )
            {
                // Forwards every text edit to the host so it can enable Apply.
                ChangeExecuted(sender, e);
            }
        }

		private void OnSelectCategoryButtonClick( object sender, RoutedEventArgs args )
		{
			if( _categoryTextBox != null )
			{
				// The current box text, split on commas but not trimmed, seeds the picker.
				string[] arrayOfCategory = _categoryTextBox.Text.Split( new char[]{_delimiter} );
				ManageCategoryControlPresenter presenter = new ManageCategoryControlPresenter( arrayOfCategory );
                ModalDialogHost dialogHost = new ModalDialogHost(true, presenter);
				dialogHost.MinHeight = 350;
				dialogHost.MinWidth = 217;
                dialogHost.Owner = _ownerWindow;

				presenter.SetFocusToCategoryTextBox();

				Nullable<bool> retVal = dialogHost.ShowDialog();
				// Only an explicit false result stops here; a null result goes on to read the
				// presenter's output.
				if( retVal == false )
					return;

				// If the presenter does not return a string array, categories is null and the box
				// is cleared to an empty string.
				string[] categories = presenter.ObjectToBeReturned as string[];
                _categoryTextBox.Text = GetCategoryString(categories);
			}
		}
		#endregion
	}
}
