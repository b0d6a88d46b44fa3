/*
 * Drives the field browser tree. Two selectors pick a data template and an item style for each
 * tree node from the node object's runtime type, and look them up as resources starting from the
 * node's container. A converter replaces a missing or empty dataset or parameter collection with a
 * one-entry list that holds a localized placeholder message. The presenter subscribes to the
 * view's add, edit and delete commands and shows modal dialogs parented through the engine. It
 * applies each confirmed change to the report as an undoable command through the document's
 * command manager.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Collections.Generic;
using TorriRa.UI.Templates;
using TorriRa.RDL; 
using TorriRa.BusinessLayer;
using TorriRa.Sdk.Commands;
using TorriRa.Common;
using Visibility = System.Windows.Visibility;
using Style = System.Windows.Style;


namespace TorriRa.UI.Controls
{
    /// <summary>
    /// Maps each tree node type to a template resource key. The three category node types and the
    /// dataset node also expand their TreeViewItem so their children show at once, while field and
    /// parameter leaves are left unchanged.
    /// </summary>
    public class DatasetsDataTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            // Always replaced below before use, because any unmatched type returns null early.
            string templateResourceKey = "";

            // Type tests run in this order, so an object matching more than one of these types
            // gets the first template listed.
            if (item is DataSetsCategory)
            {
                templateResourceKey = "FieldsRootNodeTemplate";

                if ((item != null) && (container is TreeViewItem))
                {
                    (container as TreeViewItem).IsExpanded = true;
                }
            }
            else if (item is ParametersCategory)
            {
                templateResourceKey = "ParametersRootNodeTemplate";

                if ((item != null) && (container is TreeViewItem))
                {
                    (container as TreeViewItem).IsExpanded = true;
                }
            }
            else if (item is SingleDatasetCategory)
            {
                templateResourceKey = "SingleDatasetRootNodeTemplate";

                if ((item != null) && (container is TreeViewItem))
                {
                    (container as TreeViewItem).IsExpanded = true;
                }
            }
            else if (item is DataSet)
            {
                templateResourceKey = "DatasetObjectTemplate";

                if ((item != null) && (container is TreeViewItem))
                {
                    (container as TreeViewItem).IsExpanded = true;
                }
            }
            else if (item is Field)
            {
                templateResourceKey = "DataFieldTemplate";
            }
            else if (item is ReportParameter)
            {
                templateResourceKey = "ParameterTemplate";
            }
            else
                return null;

            // FindResource searches upward from the container and throws on a missing key. A
            // container that is not a FrameworkElement makes the cast yield null, so the call also
            // throws. Both cases are caught here and return null.
            try
            {
                return (DataTemplate)(container as FrameworkElement).FindResource(templateResourceKey);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Chooses an item style by node type. Parameters, the parameters root and datasets each get
    /// their own style, and every other node, such as a field or a dataset category, gets
    /// NoContextMenuStyle.
    /// </summary>
    public class FieldItemStyleSelector : StyleSelector
    {
        public override Style SelectStyle(object item, DependencyObject container)
        {
            Style style = null;
            // A lookup failure of any kind returns null instead of a style.
            try
            {
                if (item is ReportParameter)
                {
                    style = (Style)(container as FrameworkElement).FindResource("ParameterItemStyle");
                }
                else if (item is ParametersCategory)
                {
                    style = (Style)(container as FrameworkElement).FindResource("ParameterRootNodeStyle");
                }
                else if (item is DataSet)
                {
                    style = (Style)(container as FrameworkElement).FindResource("DataSetItemStyle");
                }
                else
                {
                    style = (Style)(container as FrameworkElement).FindResource("NoContextMenuStyle");
                }

            }
            catch (Exception)
            {
                return null;
            }
            return style;
        }

    }

    /// <summary>
    /// Binding converter for the tree's child collections; Instance is a single shared object,
    /// which works because the converter keeps no state.
    /// </summary>
    public class NullorEmptyCollectionConverter : IValueConverter
    {
        public static readonly NullorEmptyCollectionConverter Instance = new NullorEmptyCollectionConverter();

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A list holding one localized message is returned in place of the real value, so the
            // tree shows a hint entry when there is nothing to list.
            List<string> returnCollection = new List<string>();

            // An empty DataSets matches here whatever the parameter is, but a null value only
            // matches when the parameter text is "Queries". Example: a report with no datasets,
            // bound with "Queries", gets a list holding only the NoDatasets text.
            if ((parameter.ToString().Equals("Queries") && value == null)
             || ((value is DataSets) && (value as DataSets).Count < 1))
            {
                returnCollection.Add(CommonResources.GetString("Designer.FieldBrowserControl.NoDatasets"));
                return returnCollection;
            }

            // Same rule for parameters: a null value with "Parameters", or a ReportParameters with
            // zero items, yields the NoParameters message.
            if ((parameter.ToString().Equals("Parameters") && value == null)
             || ((value is ReportParameters) && (value as ReportParameters).Count < 1))
            {
                returnCollection.Add(CommonResources.GetString("Designer.FieldBrowserControl.NoParameters"));
                return returnCollection;
            }

            // Non-empty collections and all other values pass through unchanged.
            return value;
        }


        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">Not used</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Conversion is one-way, and any attempt to write back through this converter throws.
            throw new System.Exception("The method or operation is not implemented.");
        }
    }


    /// <summary>
    /// PResentation logic for the FieldBrowser
    /// </summary>
    public class FieldBrowserControlPresenter
    {
        /// <summary>
        /// The view this presenter drives; its command events are subscribed in the constructor.
        /// </summary>
        IFieldBrowserControl _fieldBrowserControl;
        /// <summary>
        /// Supplies the report being edited, the command manager used for undo, and the parenting
        /// of dialogs.
        /// </summary>
        UIEngine _engine;

        public FieldBrowserControlPresenter(IFieldBrowserControl fieldBrowserControl, UIEngine engine)
        {
            _fieldBrowserControl = fieldBrowserControl;
            _engine = engine;

            // Event arguments are cast with as, so arguments of an unexpected type arrive as null,
            // and the handlers' null checks then ignore the command.
            _fieldBrowserControl.AddCalculatedFieldCommandExecuted += (sender, e) => AddNewCalculatedField(e as ItemEventArgs<DataSet>);
            _fieldBrowserControl.AddParameterCommandExecuted += (sender, e) => AddNewParamter();
            
            _fieldBrowserControl.DeleteParameterCommandExecuted += (sender, e) => DeleteParameter(e as ParameterEventArgs);
            _fieldBrowserControl.EditParameterCommandExecuted += (sender, e) => EditParameter(e as ParameterEventArgs);
        }

        /// <summary>
        /// Read-only here; reports the view's current visibility.
        /// </summary>
        public Visibility Visible
        {
            get
            {
                return _fieldBrowserControl.Visibility;
            }
        }

        /// <summary>
        /// Reads and writes go straight to the view's tree data source, so assigning a new
        /// FieldsCollection replaces what the tree shows.
        /// </summary>
        public FieldsCollection FieldsCollection
        {
            get
            {
                return _fieldBrowserControl.FieldsTreeViewDataSource;
            }
            set
            {
                _fieldBrowserControl.FieldsTreeViewDataSource = value;
            }
        }

        /// <summary>
        /// Adds a new calculated field.  
        /// This asks for a name in a modal dialog and then shows the expression editor.
        /// </summary>
        void AddNewCalculatedField(ItemEventArgs<DataSet> e)
        {
            if (e != null)
            {
                GetNameControlPresenter getNameControlPresenter;

                ModalDialogHost getNameDialog;
                string calculatedFieldName = string.Empty;
                Field tempField = null;
                bool needToAddName = true;

                // Keeps reopening the name dialog until a name is accepted. Cancelling at any
                // attempt returns without changing the fields.
                while (needToAddName)
                {
                    try
                    {
                        //Desplay the getName Dialog
                        getNameControlPresenter = new GetNameControlPresenter();
                        getNameDialog = new ModalDialogHost(true, getNameControlPresenter);
                        // Parenting through the engine ties the modal dialog to the application
                        // window.
                        _engine.AssociateDialogToParentWindow(getNameDialog);
                        if (getNameDialog.ShowDialog() == false)
                        {
                            return;
                        }

                        //Set the calculated field name to either the default name or the user specified one
                        calculatedFieldName = getNameControlPresenter.ObjectToBeReturned as string;
                        // Adding the field is the step that checks the name. If it throws, the
                        // message is shown and the loop asks for a name again.
                        e.Item.Fields.AddUsingDisplayName(calculatedFieldName, string.Empty, CommonResources.GetString("Designer.TextBoxDefaultText"));
                        // The field just added is taken to be the last entry of the collection.
                        tempField = e.Item.Fields [e.Item.Fields.Count - 1];
                        needToAddName = false;
                    }
                    catch (Exception ex)
                    {
                        MessageBoxTools.ShowOKMessage(ex.Message, MessageBoxTools.MessageBoxType.Information);
                    }
                }

                //We created our tempfield so that we could do validation.  Now remove it
                if (tempField != null)
                {
                    //Display dialog for editing the fields
                    ExpressionEditorControl ctl = new ExpressionEditorControl(CommonResources.GetString("Designer.TextBoxDefaultText"), new CategoryList(_engine.DocumentControlPresenter.ReportControl.RDLReport.DataSets, null), tempField);

                    _engine.AssociateDialogToParentWindow(ctl);
                    // The expression editor opens while the temporary field is still in its
                    // dataset. It is given a category list built from all of the report's
                    // datasets.
                    bool? returnvalue = ctl.ShowDialog();
                    // The temporary field is removed whatever the dialog result, which relies on
                    // it still being the last entry. The dataset is left as it was before the
                    // command.
                    e.Item.Fields.RemoveAt(e.Item.Fields.Count - 1);

                    //If we want actual information that we would like to do something with
                    if (returnvalue.HasValue && returnvalue.Value)
                    {
                        try
                        {
                            //First validate the the field then attempt to add it
                            tempField.Value.Source = ctl.ExpressionString;
                            // An RDLException from setting or validating the expression is caught
                            // below, so nothing is added. Other exceptions are not caught here.
                            tempField.Value.Validate();
                            // The field is added back through an undoable command instead of
                            // directly, so the addition appears in the undo history.
                            IUndoableCommand command = FieldCommandFactory.CreateAddFieldCommand(e.Item, tempField);
                            _engine.DocumentControlPresenter.GetCommandManager().DoCommand(command);
                        }
                        catch (RDLException)
                        {
                            MessageBoxTools.ShowOKMessage(CommonResources.GetString("UIControl.FieldBrowser.CalculatedFieldExpressionError"), MessageBoxTools.MessageBoxType.Information);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Adds a new paramter to the report
        /// </summary>
        void AddNewParamter()
        {
            // Passing null opens the editor on the report itself instead of on an existing
            // parameter.
            DisplayParameterEditorControlDialog(null);
        }

        /// <summary>
        /// Closes and releases all resources for this control.
        /// </summary>
        public void Close()
        {
            // Delegates entirely to the view.
            _fieldBrowserControl.Close();
        }


        /// <summary>
        /// Deletes a parameter
        /// </summary>
        public void DeleteParameter(ParameterEventArgs e)
        {
            if (e != null)
            {
                System.Windows.Forms.DialogResult result;
                // Confirmation uses a Windows Forms message box owned by the shell window. The
                // parameter's display name is inserted into the localized warning text.
                result = System.Windows.Forms.MessageBox.Show(_engine.WinFormShellWindow, string.Format(CommonResources.GetString("UIControl.FieldControl.ParameterDeleterWarning"), e.ReportParameter.DisplayName), CommonResources.GetString("RibbonControl.ApplicationTitle"), System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning);
                if (result == System.Windows.Forms.DialogResult.Yes)
                {
                    // Only a Yes answer deletes. The deletion goes through the command manager, so
                    // it can be undone.
                    IUndoableCommand deleteReportParameterCommand = new DeleteReportParameterCommand(e.ReportParameter);
                    _engine.DocumentControlPresenter.GetCommandManager().DoCommand(deleteReportParameterCommand);
                }
            }
        }

        /// <summary>
        /// Displays the ParamaterEditorControl as a Dialog box to the Presentation layer.
        /// </summary>
        void DisplayParameterEditorControlDialog(ReportParameter reportParameter)
        {
            ParameterEditorControlPresenter presenter;
            // A non-null parameter opens the editor on that parameter. Null opens it on the
            // report, which is the path used for adding a new one.
            if(reportParameter != null)
                presenter = new ParameterEditorControlPresenter(_engine, _engine.DocumentControlPresenter.ReportControl.RDLReport.DataSets, reportParameter);
            else
                presenter = new ParameterEditorControlPresenter(_engine, _engine.DocumentControlPresenter.ReportControl.RDLReport.DataSets, _engine.DocumentControlPresenter.ReportControl.RDLReport);
            ModalDialogHost dialog = new ModalDialogHost(true, presenter);
            // The minimum dialog size comes from shared constants.
            dialog.MinHeight = Constants.ParameterEditorControlDialogMinHeight;
            dialog.MinWidth = Constants.ParameterEditorControlDialogMinWidth;
            _engine.AssociateDialogToParentWindow(dialog);
            dialog.ShowDialog();
            // The dialog result is not checked. Whether anything changes depends only on whether
            // the presenter collected commands, and those are applied together as one composite
            // command.
            if (presenter.CompositeCommand.Count > 0)
            {
                // Add the command to the undo/redo history
                _engine.DocumentControlPresenter.GetCommandManager().DoCommand(presenter.CompositeCommand);
            }
        }

        /// <summary>
        /// Edits the specified parameter.
        /// </summary>
        void EditParameter(ParameterEventArgs e)
        {
            // Null or mistyped event arguments are ignored.
            if (e != null)
            {
                DisplayParameterEditorControlDialog(e.ReportParameter);
            }
        }
    }
}
