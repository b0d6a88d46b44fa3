/*
 * Drives a modal dialog that edits a report parameter, either an existing one or a new one created
 * by the second constructor. The constructor builds the ParameterEditorControl view and a scratch
 * string parameter that serves only as the target value for the expression editor. When OK is
 * pressed, OKAction checks the control's input and then takes one of two paths. A new parameter
 * gets its fields written directly and one add command queued. An existing parameter gets one
 * property-change command per property queued. Both paths fill a single CompositeCommand, which
 * the dialog host reads through IsReturning and ObjectToBeReturned to learn whether anything was
 * produced and to take it.
 */
using System.Windows.Data;
using TorriRa.RDL;
using TorriRa.BusinessLayer;
using TorriRa.Common;
using TorriRa.BusinessLayer.Report;
using System.Collections.Generic;

namespace TorriRa.UI.Controls
{
    /// <summary>
    /// Implements the modal dialog presenter contract: a title binding, the view, an OK handler
    /// that decides whether the dialog closes, and the object handed back when it does.
    /// </summary>
    public class ParameterEditorControlPresenter : UI.Templates.IModalDialogPresenter
    {
        private DataSets _dataSets;
        private ReportParameter _parameter = null;
        /// <summary>
        /// Scratch parameter created in the constructor; its first valid value and first default
        /// value are the values ExpressionEditorControl edits against, never the real parameter.
        /// </summary>
        private ReportParameter _dummyParameter = null;
        private Report _report;
        private ParameterEditorControl _ctrl;
        /// <summary>
        /// Set only by the chaining constructor; OKAction uses it to choose between the add-command
        /// path and the property-change path, and to decide whether to clear values after a
        /// failure.
        /// </summary>
        private bool _isNewParameter = false;
        private UIEngine _engine = null;
        /// <summary>
        /// Replaced by a fresh instance when command building throws in OKAction, so a reference
        /// taken from the CompositeCommand property before OK may point at a discarded collection.
        /// </summary>
        private CompositeCommand _compositeCommand = new CompositeCommand();

        public ParameterEditorControlPresenter(UIEngine engine, DataSets dsCollection, ReportParameter parameter)
        {
            _engine = engine;
            _parameter = parameter;
            _dataSets = dsCollection;
            _report = _dataSets.OwnerReport;
            // The scratch parameter takes the report's next default parameter name and the String
            // type, matching how a new real parameter is built.
            _dummyParameter = new ReportParameter(_report, _report.ReportParameters, _report.DefaultName(IdentifiableKeyType.Name, IdentifiableElementType.ReportParameter), DataType.String);
            // These single empty entries guarantee that ValidValues.ParameterValues[0] and
            // DefaultValue.Values[0] exist, which CreateExpression indexes without checking.
            _dummyParameter.AddValidValuesParameterValue(string.Empty, string.Empty);
            _dummyParameter.AddDefaultValueValue(string.Empty);

            _ctrl = new ParameterEditorControl(_dataSets, _parameter, _dummyParameter);
            // The sender is forwarded unchanged because CreateExpression tells a grid-row combo
            // box apart from the single default-value field by its type and DataContext.
            _ctrl.BuildExpressionClick += new System.EventHandler(delegate(object sender, System.EventArgs e)
            {
                CreateExpression(sender);
            });
        }

        /// <summary>
        /// Builds a fresh String-typed parameter with the report's next default name, runs the main
        /// constructor with it, and only then marks the instance as new.
        /// </summary>
        public ParameterEditorControlPresenter(UIEngine engine, DataSets dsCollection, Report report) : this(engine, dsCollection, new ReportParameter(report, report.ReportParameters, report.DefaultName(IdentifiableKeyType.Name, IdentifiableElementType.ReportParameter), DataType.String))
        {
            _isNewParameter = true;
        }

        public CompositeCommand CompositeCommand
        {
            get { return _compositeCommand; }
        }

        /// <summary>
        /// Turns the localized placeholder texts the grid shows for blank and null back into an
        /// empty string and null; any other text, null included, is returned unchanged.
        /// </summary>
        string CheckForNullorBlankValue(string target)
        {
            if (string.Equals(target, CommonResources.GetString("UIControls.ParameterEditorControl.BlankValue")))
                return string.Empty;
            else if (string.Equals(target, CommonResources.GetString("UIControls.ParameterEditorControl.NullValue")))
                return null;
            else
                return target;
        } // CheckForNullorBlankValue

        /// <summary>
        /// The name is checked only when it differs from the current DisplayName, and the only rule
        /// enforced is that it is non-empty. For example, DisplayName "Region" with an empty
        /// control name shows the blank-name error and returns false, while an unchanged name
        /// always passes.
        /// </summary>
        bool CheckValidReportParameterName()
        {
            bool RetVal = true;
            if (!_parameter.DisplayName.Equals(_ctrl.ParameterName))
            {
                string ErrorMessage = string.Empty;
                if (string.IsNullOrEmpty(_ctrl.ParameterName))
                    ErrorMessage = CommonResources.GetString("UIControls.ParameterEditorControl.BlankNameErrorMessage");
                if (!string.IsNullOrEmpty(ErrorMessage))
                {
                    DisplayErrorMessage(ErrorMessage);
                    RetVal = false;
                }
            }
            return RetVal;
        } //CheckValidReportParameterName

        /// <summary>
        /// New-parameter path: the control's values are copied straight onto _parameter, and then
        /// one AddReportParameterCommand is queued to add it to the report.
        /// </summary>
        void CreateAndInitializeAddReportParameterCommand(Constants.ParameterValuesSourceType validValuesSource,
                                                        Constants.ParameterValuesSourceType defaultValuesSource)
        {
            _parameter.DisplayName = _ctrl.ParameterName;
            _parameter.AllowBlank = _ctrl.AllowBlank;
            _parameter.DataType = _ctrl.DataType;
            _parameter.Hidden = _ctrl.Hidden;
            _parameter.MultiValue = _ctrl.MultiValue;
            _parameter.Nullable = _ctrl.Nullable;
            // An empty prompt falls back to the display name, so the prompt is never left blank.
            if (string.Equals(_ctrl.Prompt, string.Empty))
                _parameter.Prompt = _parameter.DisplayName;
            else
                _parameter.Prompt = _ctrl.Prompt;
            _parameter.UsedInQuery = UsedInQuery.Auto;


            // Any source other than DataSet takes its valid values from the grid rows. Rows
            // flagged LastRow are skipped, and a grid of one row leaves ValidValues null. For
            // example, three rows, one of them the LastRow row, add two value/label pairs after
            // placeholder mapping.
            if (validValuesSource == Constants.ParameterValuesSourceType.DataSet)
            {
                _parameter.AddValidValuesDataSetReference(_ctrl.ValidValuesDataset, _ctrl.ValidValuesValueField, _ctrl.ValidValuesLabelField);
            }
            else if (_ctrl.ParameterValues.Count > 1)
            {
                foreach (ValidValuesValue ip in _ctrl.ParameterValues)
                {
                    if (!ip.LastRow)
                        _parameter.AddValidValuesParameterValue(CheckForNullorBlankValue(ip.TheValue), CheckForNullorBlankValue(ip.TheLabel));
                }
            }
            else
            {
                _parameter.ValidValues = null;
            }

            // Default values come from a dataset field with an empty label field, from the grid or
            // expression field when the source is ParameterValues, and are otherwise cleared.
            if (defaultValuesSource == Constants.ParameterValuesSourceType.DataSet)
            {
                _parameter.AddDefaultValueDataSetReference(_ctrl.DefaultValueDataset, _ctrl.DefaultValueValueField, string.Empty);
            }
            else if (defaultValuesSource == Constants.ParameterValuesSourceType.ParameterValues)
            {
                // Only multi-value, non-Boolean parameters take defaults from the grid rows; in
                // every other case the single expression field supplies at most one default.
                if (_ctrl.MultiValue && _ctrl.DataType != DataType.Boolean)
                {
                    if (_ctrl.Values.Count > 1)
                    {
                        foreach (DefaultValueValue ip in _ctrl.Values)
                        {
                            if (!ip.LastRow)
                                _parameter.AddDefaultValueValue(CheckForNullorBlankValue(ip.TheValue));
                        }
                    }
                    else
                    {
                        _parameter.DefaultValue = null;
                    }

                }
                else
                {
                    if (!string.IsNullOrEmpty(_ctrl.DefaultValueExpression.TheValue))
                        _parameter.AddDefaultValueValue(_ctrl.DefaultValueExpression.TheValue);
                    else
                        _parameter.DefaultValue = null;
                }
            }
            else
            {
                _parameter.DefaultValue = null;
            }

            // The command is queued rather than run here, so the report is changed only when the
            // host executes the CompositeCommand.
            IUndoableCommand Command = new Sdk.Commands.AddReportParameterCommand(_report, _parameter);
            if (Command != null) _compositeCommand.Add(Command);
        }

        /// <summary>
        /// Opens the expression editor seeded with the current text. A combo box whose DataContext
        /// is a ValidValuesValue row edits against the scratch parameter's first valid value, and
        /// any other combo box edits against its first default value. A sender that is not a combo
        /// box edits the single default-value expression field.
        /// </summary>
        void CreateExpression(object sender)
        {
            ExpressionEditorControl ctrl;
            if (sender is System.Windows.Controls.ComboBox)
            {
                if (((System.Windows.Controls.ComboBox)sender).DataContext is ValidValuesValue)
                {
                    ctrl = new ExpressionEditorControl(((System.Windows.Controls.ComboBox)sender).Text,
                                                            _engine.DocumentControlPresenter.ReportControl.ExpressionList,
                                                            _dummyParameter.ValidValues.ParameterValues[0]);

                }
                else
                {
                    ctrl = new ExpressionEditorControl(((System.Windows.Controls.ComboBox)sender).Text,
                                                            _engine.DocumentControlPresenter.ReportControl.ExpressionList,
                                                            _dummyParameter.DefaultValue.Values[0]);
                }
            }
            else
                ctrl = new ExpressionEditorControl(_ctrl.DefaultValueExpression.TheValue,
                                                        _engine.DocumentControlPresenter.ReportControl.ExpressionList,
                                                        _dummyParameter.DefaultValue.Values[0]);

            // Owning the editor by the window that hosts the control keeps it modal over that
            // window.
            ctrl.Owner = System.Windows.Window.GetWindow(_ctrl);
            // ShowDialog returns a nullable bool; the text is written back only on an explicit
            // true, so cancelling leaves the field as it was.
            if (ctrl.ShowDialog() == true)
            {
                if (sender is System.Windows.Controls.ComboBox)
                    ((System.Windows.Controls.ComboBox)sender).Text = ctrl.ExpressionString;
                else
                    _ctrl.DefaultValueExpression.TheValue = ctrl.ExpressionString;
            }
        } //CreateExpression

        /// <summary>
        /// Existing-parameter path: each property becomes its own change command from the factory,
        /// added in a fixed order, with AllowBlank through DataType first and then ValidValues and
        /// DefaultValue. A null from the factory is skipped, so the composite can end up with fewer
        /// commands than properties.
        /// </summary>
        void CreateExistingReportParameterCommands(Constants.ParameterValuesSourceType validValuesSource,
                                                    Constants.ParameterValuesSourceType defaultValuesSource)
        {
            IUndoableCommand Command = Sdk.Commands.ReportParameterPropertyCommandFactory.Instance.CreateReportParameterPropertyChangeCommand(_parameter, "AllowBlank", _ctrl.AllowBlank);
            if (Command != null) _compositeCommand.Add(Command);

            Command = Sdk.Commands.ReportParameterPropertyCommandFactory.Instance.CreateReportParameterPropertyChangeCommand(_parameter, "Hidden", _ctrl.Hidden);
            if (Command != null) _compositeCommand.Add(Command);

            Command = Sdk.Commands.ReportParameterPropertyCommandFactory.Instance.CreateReportParameterPropertyChangeCommand(_parameter, "MultiValue", _ctrl.MultiValue);
            if (Command != null) _compositeCommand.Add(Command);

            Command = Sdk.Commands.ReportParameterPropertyCommandFactory.Instance.CreateReportParameterPropertyChangeCommand(_parameter, "Nullable", _ctrl.Nullable);
            if (Command != null) _compositeCommand.Add(Command);

            Command = Sdk.Commands.ReportParameterPropertyCommandFactory.Instance.CreateReportParameterPropertyChangeCommand(_parameter, "DisplayName", _ctrl.ParameterName);
            if (Command != null) _compositeCommand.Add(Command);

            // Mirrors the new-parameter rule: an empty prompt is replaced by the parameter name.
            if (string.Equals(_ctrl.Prompt, string.Empty))
                Command = Sdk.Commands.ReportParameterPropertyCommandFactory.Instance.CreateReportParameterPropertyChangeCommand(_parameter, "Prompt", _ctrl.ParameterName);
            else
                Command = Sdk.Commands.ReportParameterPropertyCommandFactory.Instance.CreateReportParameterPropertyChangeCommand(_parameter, "Prompt", _ctrl.Prompt);
            if (Command != null) _compositeCommand.Add(Command);

            Command = Sdk.Commands.ReportParameterPropertyCommandFactory.Instance.CreateReportParameterPropertyChangeCommand(_parameter, "DataType", _ctrl.DataType);
            if (Command != null) _compositeCommand.Add(Command);

            if (validValuesSource == Constants.ParameterValuesSourceType.DataSet)
            {
                // The valid-values dataset reference carries the label field; the default-value
                // reference built further down sets no label field.
                DataSetReference r = new DataSetReference(_report,
                                                            _parameter,
                                                            _ctrl.ValidValuesDataset,
                                                            _ctrl.ValidValuesValueField);
                r.LabelField = _ctrl.ValidValuesLabelField;
                Command = Sdk.Commands.ReportParameterPropertyCommandFactory.Instance.CreateReportParameterPropertyChangeCommand(_parameter, "ValidValues", r);
                if (Command != null) _compositeCommand.Add(Command);
            }
            else if (_ctrl.ParameterValues.Count > 1)
            {
                // Fresh ParameterValue objects are built for each non-LastRow grid row, with value
                // and label set through SetSourceAndValidate after placeholder mapping, and handed
                // to the list overload of the factory.
                List<ParameterValue> vv = new List<ParameterValue>();
                foreach (ValidValuesValue ip in _ctrl.ParameterValues)
                {
                    if (!ip.LastRow)
                    {
                        ParameterValue pv = new ParameterValue(_parameter.OwnerReport, _parameter);
                        pv.Value.SetSourceAndValidate(CheckForNullorBlankValue(ip.TheValue));
                        pv.Label.SetSourceAndValidate(CheckForNullorBlankValue(ip.TheLabel));
                        vv.Add(pv);
                    }
                }
                Command = Sdk.Commands.ReportParameterPropertyCommandFactory.Instance.CreateReportParameterPropertyChangeCommand(_parameter, vv);
                if (Command != null) _compositeCommand.Add(Command);
            }
            else
            {
                // The name-only overload, with no value, is used in the cases where the
                // new-parameter path sets the property to null.
                Command = Sdk.Commands.ReportParameterPropertyCommandFactory.Instance.CreateReportParameterPropertyChangeCommand(_parameter, "ValidValues");
                if (Command != null) _compositeCommand.Add(Command);
            }

            if (defaultValuesSource == Constants.ParameterValuesSourceType.DataSet)
            {
                DataSetReference r = new DataSetReference(_report,
                                                            _parameter,
                                                            _ctrl.DefaultValueDataset,
                                                            _ctrl.DefaultValueValueField);
                Command = Sdk.Commands.ReportParameterPropertyCommandFactory.Instance.CreateReportParameterPropertyChangeCommand(_parameter, "DefaultValue", r);
                if (Command != null) _compositeCommand.Add(Command);
            }
            else if (defaultValuesSource == Constants.ParameterValuesSourceType.ParameterValues)
            {
                if (_ctrl.MultiValue && _ctrl.DataType != DataType.Boolean)
                {
                    if (_ctrl.Values.Count > 1)
                    {
                        // The defaults are collected as plain strings after placeholder mapping,
                        // skipping the LastRow row, and passed to the string-list overload.
                        List<string> dv = new List<string>();
                        foreach (DefaultValueValue ip in _ctrl.Values)
                        {
                            if (!ip.LastRow)
                                dv.Add(CheckForNullorBlankValue(ip.TheValue));
                        }
                        Command = Sdk.Commands.ReportParameterPropertyCommandFactory.Instance.CreateReportParameterPropertyChangeCommand(_parameter, dv);
                        if (Command != null) _compositeCommand.Add(Command);
                    }
                    else
                    {
                        Command = Sdk.Commands.ReportParameterPropertyCommandFactory.Instance.CreateReportParameterPropertyChangeCommand(_parameter, "DefaultValue");
                        if (Command != null) _compositeCommand.Add(Command);
                    }

                }
                else
                {
                    if (!string.IsNullOrEmpty(_ctrl.DefaultValueExpression.TheValue))
                    {
                        // A single expression is wrapped in a one-element list so that it goes
                        // through the same overload as grid defaults.
                        List<string> dv = new List<string>();
                        dv.Add(_ctrl.DefaultValueExpression.TheValue);
                        Command = Sdk.Commands.ReportParameterPropertyCommandFactory.Instance.CreateReportParameterPropertyChangeCommand(_parameter, dv);
                        if (Command != null) _compositeCommand.Add(Command);
                    }
                    else
                    {
                        Command = Sdk.Commands.ReportParameterPropertyCommandFactory.Instance.CreateReportParameterPropertyChangeCommand(_parameter, "DefaultValue");
                        if (Command != null) _compositeCommand.Add(Command);
                    }
                }
            }
            else
            {
                Command = Sdk.Commands.ReportParameterPropertyCommandFactory.Instance.CreateReportParameterPropertyChangeCommand(_parameter, "DefaultValue");
                if (Command != null) _compositeCommand.Add(Command);
            }
        } //CreateExistingReportParameterCommands 

        /// <summary>
        /// Every validation and build error reaches the user through this modal OK box.
        /// </summary>
        void DisplayErrorMessage(string errorMessage)
        {
            UI.MessageBoxTools.ShowOKMessage(errorMessage, MessageBoxTools.MessageBoxType.Error);
        }

        /// <summary>
        /// The binding has a Source and no Path, so it binds to the localized title string itself.
        /// </summary>
        public BindingBase GetDialogTitleBinding()
        {
            Binding b = new Binding();
            b.Source = CommonResources.GetString("UIControls.ParameterEditorControl.Title");
            return b;
        }

        /// <summary>
        /// True only once at least one command has been collected.
        /// </summary>
        public bool IsReturning
        {
            get { return _compositeCommand.Count > 0; }
        }

        public object ObjectToBeReturned
        {
            get { return _compositeCommand; }
        }

        /// <summary>
        /// Returns false to keep the dialog open. Checks run in order: the name, then the
        /// valid-values source, then the default-value source, and the first failure shows its
        /// message and stops. Only after all checks pass are commands built.
        /// </summary>
        public bool OKAction()
        {
            // The sources are read once so that the checks and the command builders see the same
            // values.
            Constants.ParameterValuesSourceType ValidValuesSource = _ctrl.ValidValuesSource;
            Constants.ParameterValuesSourceType DefaultValueSource = _ctrl.DefaultValueSource;

            // report parameter's name is correct or changed
            if (!CheckValidReportParameterName())
                return false;

            if (ValidValuesSource == Constants.ParameterValuesSourceType.DataSet)
            {
                // For a dataset source, the dataset name and value field must both be non-empty;
                // the label field is not checked.
                if (_ctrl.ValidValuesDataset.Equals(string.Empty))
                {
                    DisplayErrorMessage(CommonResources.GetString("UIControls.ParameterEditorControl.AvailableValueDatasetEmpty"));
                    return false;
                }

                if (_ctrl.ValidValuesValueField.Equals(string.Empty))
                {
                    DisplayErrorMessage(CommonResources.GetString("UIControls.ParameterEditorControl.AvailableValueValueFieldEmpty"));
                    return false;
                }
            }
            else if (ValidValuesSource == Constants.ParameterValuesSourceType.ParameterValues)
            {
                // A grid row with an error in either its value or its label blocks OK.
                foreach (RowValue ip in _ctrl.ParameterValues)
                {
                    if (ip.HasError || ip.LabelHasError)
                    {
                        DisplayErrorMessage(CommonResources.GetString("UIControls.ParameterEditorControl.InvalidProperties"));
                        return false;
                    }
                }
            }

            if (DefaultValueSource == Constants.ParameterValuesSourceType.DataSet)
            {
                if (_ctrl.DefaultValueDataset.Equals(string.Empty))
                {
                    DisplayErrorMessage(CommonResources.GetString("UIControls.ParameterEditorControl.DefaultValueDatasetEmpty"));
                    return false;
                }

                if (_ctrl.DefaultValueValueField.Equals(string.Empty))
                {
                    DisplayErrorMessage(CommonResources.GetString("UIControls.ParameterEditorControl.DefaultValueValueFieldEmpty"));
                    return false;
                }
            }
            else if (DefaultValueSource == Constants.ParameterValuesSourceType.ParameterValues)
            {
                // Grid rows are checked only for non-Boolean, multi-value
                // parameters; in every other case only the single expression field's error flag is
                // checked.
                if (_ctrl.DataType != DataType.Boolean && _ctrl.MultiValue)
                {
                    foreach (RowValue ip in _ctrl.Values)
                    {
                        if (ip.HasError)
                        {
                            DisplayErrorMessage(CommonResources.GetString("UIControls.ParameterEditorControl.InvalidProperties"));
                            return false;
                        }
                    }
                }
                else if (_ctrl.DefaultValueExpression.HasError)
                {
                    DisplayErrorMessage(CommonResources.GetString("UIControls.ParameterEditorControl.InvalidProperties"));
                    return false;
                }
            }

            // Exceptions while building commands are shown to the user and keep the dialog open.
            // Collected commands and a new parameter's valid and default values are cleared, so a
            // retry starts afresh.
            try
            {
                if (_isNewParameter)
                    CreateAndInitializeAddReportParameterCommand(ValidValuesSource, DefaultValueSource);
                else
                    CreateExistingReportParameterCommands(ValidValuesSource, DefaultValueSource);
            }
            catch (System.Exception ex)
            {
                _compositeCommand = new CompositeCommand();
                if (_isNewParameter)
                {
                    _parameter.ValidValues = null;
                    _parameter.DefaultValue = null;
                }
                DisplayErrorMessage(ex.Message);
                return false;
            }

            // Even when every check passes, OK keeps the dialog open if no command was collected.
            return _compositeCommand.Count > 0;
        }

        public void TryFocus()
        {
        }

        /// <summary>
        /// Returns the control built in the constructor; the same instance is used for the life of
        /// the presenter.
        /// </summary>
        public System.Windows.FrameworkElement View
        {
            get { return _ctrl; }
        }
    }
}
