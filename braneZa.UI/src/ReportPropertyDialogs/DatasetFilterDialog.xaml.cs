/*
 * Edits a dataset filter's relation and value text in a modal window. The relation list is filled
 * with the names of the RelationType enum, and the SelectedRelation property converts between
 * those name strings and enum values. Both constructors go through InitializeComponentStepTwo,
 * which wires the handlers. OK, or Return in the value box, closes with DialogResult true. Cancel
 * or Escape sets it to false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.DataAccess.Sql;
using TorriRa.UI.Appearance;
using static TorriRa.Sdk.Constants;


namespace TorriRa.UI.ReportPropertyDialogs
{
    /// <summary>
    /// Modal dialog for editing the relation and value of a dataset filter.
    /// </summary>
    public partial class DatasetFilterDialog : Window
    {
        //---------------------------------------------------------------------
        #region Initiailization
        public DatasetFilterDialog()
        {
            this.InitializeComponent();
            // This must run after InitializeComponent because it uses the named controls that call
            // creates.
            this.InitializeComponentStepTwo();
        }

        /// <summary>
        /// Chains to the parameterless constructor so the combo box already holds the enum names
        /// before the setters below select one.
        /// </summary>
        public DatasetFilterDialog(RelationType selectedRelation, string valueText)
            :
            this()
        {
            this.SelectedRelation = selectedRelation;
            this.ValueText = valueText;
        }
        #endregion

        //---------------------------------------------------------------------
        #region Public Properties
        public RelationType SelectedRelation
        {
            get 
            {
                // The combo box items are the strings from Enum.GetNames, so the selected name
                // parses back to the matching RelationType value.
                Object o = Enum.Parse
                    (
                    typeof(RelationType),
                    (string)_operatorComboBox.SelectedItem
                    );

                if (o == null)
                {
                    return RelationType.Equal;
                }
                else
                {
                    return (RelationType)o;
                }
            }
            set
            {
                // Selects by name string, which works only because the items are the enum names
                // and not the enum values.
                _operatorComboBox.SelectedItem = value.ToString();
            }
        }

        public string ValueText
        {
            get { return _valueTextBox.Text; }
            set { _valueTextBox.Text = value; }
        }
        #endregion

        //---------------------------------------------------------------------
        #region Private Members
        private void InitializeComponentStepTwo()
        {
            // Items are plain name strings. The data template controls how each name is displayed,
            // and index 0 preselects the first declared name.
            this._operatorComboBox.ItemsSource = Enum.GetNames(typeof(RelationType));
            this._operatorComboBox.ItemTemplate = DataTemplates.SqlRelationTypeDataTemplate;
            this._operatorComboBox.SelectedIndex = 0;

            this._buttonOk.Click += new RoutedEventHandler(this._buttonOk_Click);
            this._valueTextBox.KeyDown += new KeyEventHandler(this._valueTextBox_KeyDown);

            this._buttonCancel.Click += new RoutedEventHandler(this._buttonCancel_Click);
            this.KeyDown += new KeyEventHandler(this.HandleKeyDown);
            this.PreviewKeyDown += new KeyEventHandler(HandlePreviewKeyDown);
        }

        private void _buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void _valueTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (Key.Return == e.Key)
            {
                this.TryCommit();
            }
        }

        private void _buttonOk_Click(object sender, RoutedEventArgs e)
        {
            this.TryCommit();
        }


        private void HandleKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {

            if (e.Key == Key.Escape)
            {
                this._buttonCancel_Click(sender, e);
            }
        }

        private void HandlePreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Returns on a focused OK or Cancel button are marked handled in the preview pass, so
            // the bubbling KeyDown handlers never see that key press.
            if (e.Key == Key.Return)
            {
                if (_buttonOk.IsFocused || _buttonCancel.IsFocused)
                {
                    e.Handled = true;
                }
            }
        }

        private void TryCommit()
        {
            // No check is made on ValueText here, so any text, including empty text, is accepted.
            this.DialogResult = true;
            this.Close();
        }
        #endregion
    }
}
