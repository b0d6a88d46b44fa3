/*
 * Undoable command that sets a filter's operator and its whole list of values in one call. It
 * keeps the old operator and the old value sources taken at construction.
 */
using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;

namespace TorriRa.Sdk.Commands
{
    public class SetFilterOperatorAndValues : IUndoableCommand
    {
        readonly Filter _filter;
        readonly FilterOperator _newFilterOperator;
        readonly FilterOperator _oldFilterOperator;
        string[] _newFilterValues;
        string[] _oldFilterValues;

        public SetFilterOperatorAndValues(Filter filter, FilterOperator filterOperator, params string[] filterValues)
        {
            _filter = filter;
            _oldFilterOperator = filter.Operator;
            // The current values are snapshotted as their Source strings, so Unexecute passes
            // plain strings back to SetOperatorsAndValues.
            _oldFilterValues = new string[_filter.FilterValues.Count];
            int i = 0;
            foreach (Expression exp in _filter.FilterValues)
            {
                this._oldFilterValues[i++] = exp.Source;
            }

            _newFilterOperator = filterOperator;
            // The caller's params array is stored as given, not copied.
            _newFilterValues = filterValues;
        }

        #region IUndoableCommand Members

        public bool Unexecute()
        {
            _filter.SetOperatorsAndValues(_oldFilterOperator, _oldFilterValues);

            return true;
        }

        public bool Execute()
        {
            // There is no comparison with the old state, so Execute always applies the new
            // operator and values and returns true.
            _filter.SetOperatorsAndValues(_newFilterOperator, _newFilterValues);
            return true;
        }
    
    
    #endregion
    }
}
