/*
 * Base class for insertion logic that wraps another IInsertionLogicImpl and forwards BeginAction,
 * AdjustInsertionResult and EndAction to it. Subclasses override any of the three virtual members
 * and can call base to keep the wrapped behaviour. Because the decorator itself implements the
 * interface, decorators can be stacked around another implementation.
 */
using System.Linq;
using System.Windows;

using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.Sdk;
using TorriRa.Sdk.Commands;

namespace TorriRa.UI.InteractionLogic.InsertionImpl
{
    /// <summary>
    /// <para>(Design Pattern) Decorator for IInsertionImpl.</para>
    /// <para>Basically allows inheriting from InsertionLogicImpl with some optional overriding</para>
    /// <para>in exchange for not implementing IInsertionLogicImpl from scratch</para>
    /// </summary>
    internal abstract class InsertionLogicImplDecorator : IInsertionLogicImpl
    {
        #region Fields (1)

        IInsertionLogicImpl _underlyingLogic;

        #endregion Fields

        #region Constructors (1)

        public InsertionLogicImplDecorator(IInsertionLogicImpl underlyingLogic)
        {
            // There is no null check here, so a null underlying logic fails only when a forwarding
            // method is first called.
            _underlyingLogic = underlyingLogic;
        }

        #endregion Constructors

        #region Properties (1)

        protected IInsertionLogicImpl UnderlyingLogic
        {
            get { return _underlyingLogic; }
            // Lets a subclass swap the wrapped logic. Later calls go to the new instance, so a
            // swap between BeginAction and EndAction splits one action across two implementations.
            set { _underlyingLogic = value; }
        }

        #endregion Properties

        #region Methods (3)

        #region Public Methods

        public virtual bool BeginAction(IRdlReportRegion reportRegionToInsert)
        {
            return _underlyingLogic.BeginAction(reportRegionToInsert);
        }

        public virtual IMutableReportItemCtrlInsertionResult AdjustInsertionResult(IReportItemContainer originalContainer, Point startPointWrtContainerInInch, Point endPointWrtContainerInInch)
        {
            return _underlyingLogic.AdjustInsertionResult(originalContainer, startPointWrtContainerInInch, endPointWrtContainerInInch);
        }

        public virtual void EndAction()
        {
            _underlyingLogic.EndAction();
        }

        #endregion

        #endregion
    }
}
