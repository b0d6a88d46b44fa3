/*
 * Holds the state shared by interaction results: whether the operation is invalid, whether it was
 * adjusted and why. Building the command is left to subclasses. The three properties are linked:
 * setting a reason marks the result as adjusted, clearing IsAdjusted drops the reason, and marking
 * the result invalid supplies a default reason when no adjustment was recorded.
 */
using System.Text;

using TorriRa.Common;
using TorriRa.BusinessLayer;

namespace TorriRa.UI.InteractionLogic
{
    /// <summary>
    /// <para>Provide default implementation of IMutableReportItemCtrlInteractionResult</para>
    /// </summary>
    internal abstract class MutableReportItemCtrlInteractionResultBase : IMutableReportItemCtrlInteractionResult
    {
        #region Fields (3)

        private bool _isInvalidOperation;

        private bool _isAdjusted;
        private string _adjustmentReason;

        #endregion Fields

        #region Constructors (1)

        public MutableReportItemCtrlInteractionResultBase()
        {
        }

        #endregion Constructors

        #region Properties (4)

                #region IMutableReportItemCtrlInsertionResult Members

        public bool IsInvalidOperation
        {
            get { return _isInvalidOperation; }
            set 
            { 
                // Assigning either true or false to an unadjusted result stores the
                // invalid-operation reason and marks the result adjusted; an existing reason is
                // kept.
                _isInvalidOperation = value;
                if (!this.IsAdjusted)
                {
                    this.AdjustmentReason = CommonResources.GetString("UIControl.InteractionLogic.InvalidOperation"); ;
                }
            }        
        }

        public bool IsAdjusted
        {
            get { return _isAdjusted; }
            set 
            {                 
                _isAdjusted = value;
                if (!_isAdjusted)
                {
                    _adjustmentReason = null;
                }
            }
        }

        public string AdjustmentReason
        {
            get
            {
                // An unadjusted result has no reason to report.
                if (!this.IsAdjusted)
                {
                    return null;
                }

                // An adjusted result with a null reason reports the unspecified-error text. This
                // happens, for example, after IsAdjusted = true alone or after AdjustmentReason =
                // null.
                if (null == _adjustmentReason)
                {
                    return CommonResources.GetString("UIControl.Error.UnspecifiedError");
                }
                                
                return _adjustmentReason; 
            }
            set 
            { 
                _adjustmentReason = value;
                // Any assignment, null included, marks the result as adjusted.
                IsAdjusted = true;
            }
        }
                #endregion

        #endregion Properties

        #region Methods (1+)

                #region IMutableReportItemCtrlInsertionResult Members

        /// <summary>
        /// Subclasses return the undoable command for this result, or null when there is nothing to
        /// do.
        /// </summary>
        public abstract IUndoableCommand CreateCommandFromResult();
                #endregion

        #endregion Methods
    }
}
