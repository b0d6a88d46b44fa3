/*
 * Wraps one grouping expression for display in a list. It holds either a data field name or a raw
 * expression source, shows whichever applies, and produces the expression text to save. A
 * non-empty _modifiedSrc wins over the field name in both DisplayName and ActualValue.
 * SetDataField and SetCalculation switch between the two modes and raise PropertyChanged for
 * DisplayName so bound views refresh.
 */
using System.Text;
using System.ComponentModel;
using TorriRa.Common;
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using Expression = TorriRa.RDL.Expression;

namespace TorriRa.UI.ReportPropertyDialogs
{
    internal class GroupingExpressionDisplayElement : INotifyPropertyChanged
    {
        private string _displayName;
        /// <summary>
        /// Holds calculation source; null or empty means the element stands for the field named in
        /// _displayName.
        /// </summary>
        private string _modifiedSrc;        

        internal GroupingExpressionDisplayElement(RDL.Field dataField)
        {
            this._displayName = dataField.Name;
        }//

        internal GroupingExpressionDisplayElement(Expression expression)
        {
            switch (expression.SubType)
            {
                case ExpressionSubType.Field:
                    this._displayName = expression.GetDisplayText();
                    break;
                default:
                    this._modifiedSrc = expression.Source;
                    // This text is shown only if Source is null or empty, since DisplayName
                    // prefers _modifiedSrc.
                    this._displayName = "Not specified";
                    break;
            }//switch
        }//constructor
        
        public string DisplayName
        {
            get
            {
                return (string.IsNullOrEmpty(this._modifiedSrc)) ? this._displayName : this._modifiedSrc;
            }
        }

        public string ActualValue
        {
            get
            {
                // In field mode the name is wrapped in the DataFieldFormat resource string, so the
                // saved value is a field reference rather than the bare name.
                return (string.IsNullOrEmpty(this._modifiedSrc)) ? string.Format(CommonResources.GetString("Designer.Expression.DataFieldFormat"), this._displayName) : this._modifiedSrc;
            }
        }

        public void SetDataField(RDL.Field dataField)
        {
            this._displayName = dataField.Name;
            // Clearing the calculation returns the element to field mode.
            this._modifiedSrc = null;
            this.OnPropertyChanged("DisplayName");
        }//SetDataField

        public void SetCalculation(string calculationStr)
        {
            // Passing an empty string also falls back to field mode. Only DisplayName is raised,
            // although ActualValue changes too.
            this._modifiedSrc = calculationStr;            
            this.OnPropertyChanged("DisplayName");
        }//SetCalculation

        public override string ToString()
        {
            return this.DisplayName;
        }//ToString

        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }//OnPropertyChanged

        private void OnPropertyChanged(PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, propertyChangedEventArgs);
            }
        }//OnPropertyChanged


        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion


    }//end of GroupingExpressionDisplayElement
}
