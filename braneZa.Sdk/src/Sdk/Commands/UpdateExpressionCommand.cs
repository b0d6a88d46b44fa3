using System;
using TorriRa.BusinessLayer;
using TorriRa.RDL;
using TorriRa.BusinessLayer.Report;

namespace TorriRa.Sdk.Commands {
	/// <summary>
    /// Used to update the source of an <see cref="Expression"/> through undo and redo.
    /// </summary>
	public class UpdateExpressionCommand : IUndoableCommand {
		private readonly Expression _expr;
		private readonly string _newSource;
		private readonly string _oldSource;
		private readonly bool _forceExprValidation;

		/// <summary>
		/// The old source is captured here, so undo restores the text as it was at construction.
		/// forceExpressionValidation makes Execute revalidate even when the text is unchanged.
		/// </summary>
		public UpdateExpressionCommand(Expression expr, string newSource, bool forceExpressionValidation) {
			_expr = expr;
			_oldSource = _expr.Source;
			_newSource = newSource;
			_forceExprValidation = forceExpressionValidation;
		}

        public UpdateExpressionCommand(Expression expr, string newSource) : this(expr, newSource, false) {
		}

		public bool Unexecute() {
			_expr.SetSourceAndValidate(_oldSource);
			return true;
		}

		public bool Execute() {
			// An unchanged source, compared with the current culture, is skipped with a false
			// result unless validation is forced.
			if (!_forceExprValidation && string.Equals(_expr.Source, _newSource, System.StringComparison.CurrentCulture)) {
				return false;
			}

			_expr.SetSourceAndValidate(_newSource);
			return true;
		}
	}

	/// <summary>
	/// Updates the aggregate type of an existing <see cref="TorriRa.RDL.Expression"/>
	/// and revalidates its source with the new aggregation type.
	/// </summary>
	public class UpdateAggregateTypeCommand : IUndoableCommand {
		private readonly Expression _expr;
		private readonly string _oldExpression;
		private readonly string _newType;

		/// <summary>
		/// Only the source text is saved. Unexecute restores and revalidates that text but does not
		/// reset AggregateType.
		/// </summary>
		public UpdateAggregateTypeCommand(Expression expr, string newType) {
			_expr = expr;
			_oldExpression = _expr.Source;
			_newType = newType;
		}

		public bool Unexecute() {
			_expr.SetSourceAndValidate(_oldExpression);
			return true;
		}

		public bool Execute() {
			// The aggregate type is set before revalidating, so the unchanged source is checked
			// under the new type.
			_expr.AggregateType = _newType;
			_expr.SetSourceAndValidate(_expr.Source);
			return true;
		}
	}
}
