/*
 * Moves an existing report item into a target container as one undoable step, and moves it back on
 * undo. The first Execute records where the item came from and, when the target holds a single
 * item, which item it will displace; later Execute and Unexecute calls reuse those saved values.
 * _isExecuted turns a repeated Execute or an Unexecute without a prior Execute into a no-op that
 * reports success. On a failed undo the command re-applies the move and rethrows.
 */
#region using
using System;

using System.Xml.XPath;
using System.Collections.Generic;
using System.Linq;

using TorriRa.BusinessLayer;
using TorriRa.BusinessLayer.Report;
using TorriRa.RDL;
#endregion

namespace TorriRa.Sdk.Commands
{
   /// <summary>
   /// appends an existing reportItem to an existing region in a report
   /// </summary>
   internal class ChangeReportItemParentCommand : IUndoableCommand
   {
      private static readonly Logging.ILogger LOGGER = 
         SDK.GetLogger(typeof(ChangeReportItemParentCommand));
      #region Constructor
      /// <summary>
      /// Both arguments are required: a null one raises ArgumentNullException before any field is
      /// set.
      /// </summary>
      public ChangeReportItemParentCommand(ReportItem reportItem, IReportItemContainer targetReportItemContainer)
      {
         if (reportItem == null)
         {
            throw new ArgumentNullException("reportItem");
         }
         if (targetReportItemContainer == null)
         {
            throw new ArgumentNullException("targetReportItemContainer");
         }
         _MovingReportItem = reportItem;
         _TargetReportItemContainer = targetReportItemContainer;
      }
      #endregion Constructor

      #region IUndoableCommand Members
      /// <summary>
      /// does the selected item - reimplement unexecute
      /// </summary>
      /// <returns>succeed or not</returns>
      public bool Unexecute()
      {
         // Nothing has been moved yet, so there is nothing to restore and success is reported.
         if (!_isExecuted)
         {
            return true;
         }
         if (!_isOldStateSaved)
         {
            LOGGER.Warn("Cannot unexecute this command because it has never gotten" +
               " to save the old state");
            return false;
         }

         UnexecutionImpl();
         _isExecuted = false;

         if (LOGGER.IsInfoEnabled) LOGGER.Info(
            "Unexecute() Changed the parent of " + _MovingReportItem.Name + " from "
            + (_TargetReportItemContainer != null
                ? _TargetReportItemContainer.ToString()
                : "null") + " to "
            + (_SourceReportItemContainer != null
                ? _SourceReportItemContainer.ToString()
                : "null"));

         return true;
      }
      #endregion

      #region ICommand Members
      /// <summary>
      /// does the selected item - reimplement execute
      /// </summary>
      /// <returns>succeed or not</returns>
      public bool Execute()
      {
         if (_isExecuted)
         {
            return true;
         }

         // Saved only on the first Execute, so each redo after an undo works against the same
         // original source and displaced item.
         if (!_isOldStateSaved)
         {
            _SourceReportItemContainer = GetContainer(_MovingReportItem);

            // A single-item target can hold only one child, so moving in pushes out the current
            // one; it is remembered so UnexecutionImpl can put it back.
            RDLOneItemContainer containerOne = _TargetReportItemContainer as RDLOneItemContainer;
            if (containerOne != null)
            {
               _ReplacedReportItem = containerOne.ReportItem;
            }
            _isOldStateSaved = true;
         }
         ExecutionImpl();
         _isExecuted = true;

         if (LOGGER.IsInfoEnabled) LOGGER.Info(
            "Execute() Changed the parent of " + _MovingReportItem.Name + " from "
            + (_SourceReportItemContainer != null
                ? _SourceReportItemContainer.ToString()
                : "null") + " to "
            + (_TargetReportItemContainer != null
                ? _TargetReportItemContainer.ToString()
                : "null"));

         return true;
      }

      private void ExecutionImpl()
      {
         // When source and target are the same container the move is skipped, yet Execute still
         // reports success.
         if (_SourceReportItemContainer != _TargetReportItemContainer)
         {
            _MovingReportItem.MoveTo(_TargetReportItemContainer);
         }
      }
      private void UnexecutionImpl()
      {
         try
         {
            if (_SourceReportItemContainer != null)
            {
               if (_SourceReportItemContainer != _TargetReportItemContainer)
               {
                  _MovingReportItem.MoveTo(_SourceReportItemContainer);
               }
            }
            else
            {
               // A null source means the item had no recognised parent container before Execute,
               // so undo just takes it out of the target's collection instead of moving it.
               IHasReportItems targetAsHasItems = _TargetReportItemContainer as IHasReportItems;
               if (targetAsHasItems != null)
               {
                  targetAsHasItems.ReportItems.Remove(_MovingReportItem);
               }
            }
            // Runs after the moving item has left the target, so the displaced item can return to
            // the single-item container.
            if (_ReplacedReportItem != null)
            {
               _ReplacedReportItem.MoveTo(_TargetReportItemContainer);
            }
         }
         catch (Exception exception)
         {
            LOGGER.Error("Unexecute() failed with an exception: " + exception.Message);
            // Tries to return to the executed state by moving the item again; _isExecuted stays
            // true either way.
            try
            {
               ExecutionImpl();
            }
            catch (Exception exceptionAgain)
            {
               LOGGER.Error("Unexecute() failed to recover data by executing the command again: " + exceptionAgain.Message);
            }
            // Rethrows the original exception so the caller still sees why the undo failed.
            throw;
         }
      }
      #endregion

      /// <summary>
      /// Returns the item's grandparent: ParentElement is taken to be the item collection, and its
      /// own ParentElement the owning container. Returns null when the item has no parent, or when
      /// that grandparent does not implement IReportItemContainer.
      /// </summary>
      private IReportItemContainer GetContainer(ReportItem item)
      {
         if (item.ParentElement != null)
         {
            return item.ParentElement.ParentElement as IReportItemContainer;
         }
         else
         {
            return null;
         }
      }


      #region private Properties & const
      private IReportItemContainer _TargetReportItemContainer;
      private IReportItemContainer _SourceReportItemContainer;

      private ReportItem _MovingReportItem;
      private ReportItem _ReplacedReportItem; // if target item container is an RDLOneItemContainer

      bool _isOldStateSaved = false;
      bool _isExecuted = false;
      #endregion
   }  // ChangeReportItemParentCommand
}
