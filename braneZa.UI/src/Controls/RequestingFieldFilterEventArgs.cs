/*
 * Event argument types for filter editing. One requests a filter for a Field, and the others share
 * a base that carries the affected Filter. The subclasses add either a new expression with an
 * optional date-time operation, a new operator, or a move direction.
 */
using System;

using TorriRa.RDL;

namespace TorriRa.UI.Controls
{
	public class RequestingFieldFilterEventArgs : EventArgs
	{
        public readonly Field FieldToFilter;
        
        /// <summary>
		/// Constructor
		/// </summary>
		public RequestingFieldFilterEventArgs(Field field)
		{
			FieldToFilter = field;
		}
	}
	
	public class FilterEventArgs : EventArgs
	{
		public FilterEventArgs(Filter filter) : base()
		{
			Filter = filter;
		}
		
		public readonly Filter Filter;
	}

    public class FilterExpressionChangeEventArgs : FilterEventArgs
    {
        public readonly string NewFilterExpression;
        /// <summary>
        /// Nullable, so callers must allow for null when no date-time operation accompanies the new
        /// expression.
        /// </summary>
        internal readonly DateTimeFieldOperation? DateTimeOperation;

        /// <summary>
        /// Internal, so only this assembly can create these arguments.
        /// </summary>
        internal FilterExpressionChangeEventArgs(Filter filter, string newValue, DateTimeFieldOperation? operation)
            : base(filter)
        {
            NewFilterExpression = newValue;
            DateTimeOperation = operation;
        }
    }

    public class FilterOperatorChangeEventArgs : FilterEventArgs
    {
        public FilterOperatorChangeEventArgs(Filter filter, BusinessLayer.Report.FilterOperator filterOperator)
            : base(filter)
        {
            Operator = filterOperator;
        }

        public readonly BusinessLayer.Report.FilterOperator Operator;
    }

    public class FilterMoveEventArgs : FilterEventArgs
    {
        public FilterMoveEventArgs(Filter filter, bool moveUp)
            : base(filter)
        {
            MoveUp = moveUp;
        }

        /// <summary>
        /// True moves the filter up; false moves it down.
        /// </summary>
        public readonly bool MoveUp;
    }
}
