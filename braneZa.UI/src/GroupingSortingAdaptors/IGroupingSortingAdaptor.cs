using TorriRa.BusinessLayer;
using TorriRa.RDL;
using System.Collections.ObjectModel;

namespace TorriRa.UI.GroupingSortingAdaptors
{
    /// <summary>
    /// Adapts one grouping of a data region so the grouping editor can read it and change it
    /// through undoable commands.
    /// </summary>
    public interface IGroupingSortingAdaptor
    {
        #region Properties

        /// <summary>
        /// Gets the line of RDL in the RDL file where this Grouping is defined.
        /// </summary>
        object RdlGrouping { get; }

        /// <summary>
        /// Gets the suitable next Grouping name based on itself and its ancestor tree.
        /// </summary>
        string NextGroupingName { get; }

        /// <summary>
        /// Gets the suitable next Grouping display name based on itself and its ancestor tree.
        /// </summary>
        string NextGroupingDisplayName { get; }

        /// <summary>
        /// Gets the Grouping's name.
        /// </summary>
        string GroupingName { get; }

        /// <summary>
        /// Gets the Grouping's display name.
        /// </summary>
        string GroupingDisplayName { get; }

        /// <summary>
        /// Gets the Grouping's label.
        /// </summary>
        string GroupingLabel { get; }

        /// <summary>
        /// Expressions that define which rows belong together in this grouping.
        /// </summary>
        GroupExpressions GroupingExpressions { get; }

        /// <summary>
        /// Gets the command to create the Grouping item with its suggested name.
        /// Even if a command is produced, the actual name used should be looked up
        /// through the NextGroupingName property.
        /// Null may be returned if the command cannot be created.
        /// </summary>
        IUndoableCommand AddDynamicGroupingCommand { get; }
        #endregion

        /// <summary>
        /// Checks if the supplied name has been used within the scope in which this Grouping resides.
        /// If null is returned, this adaptor is read-only.
        /// </summary>
        /// <param name="nameToBeChecked">The name to check.</param>
        /// <returns>True, if the supplied name has been used within the scope in which this Grouping resides. Null, if this adaptor is read-only. Otherwise, returns false.</returns>
        bool? IsNameUsed(string nameToBeChecked);

        /// <summary>
        /// Creates the command to add this Grouping item.
        /// In case the name is already used or referenced within the scope in which this Grouping resides, 
        /// a null is returned.
        /// </summary>
        /// <param name="groupingName">The Grouping name to be used.</param>
        /// <returns>The command to create the this Grouping item. Null if parameters passed in are not satisfactory.</returns>
        IUndoableCommand CreateAddDynamicGroupingCommand(string groupingName);

        /// <summary>
        /// Builds an undoable rename; running the command applies the change, not this call.
        /// </summary>
        IUndoableCommand CreateGroupingNameChangeCommand(string newName);

        /// <summary>
        /// The display name is separate from the name used inside the report definition.
        /// </summary>
        IUndoableCommand CreateGroupingDisplayNameChangeCommand(string newName);

        /// <summary>
        /// The label is a third text, separate from the name and the display name.
        /// </summary>
        IUndoableCommand CreateGroupingLabelChangeCommand(string newGroupingLabel);

        /// <summary>
        /// Replaces the whole set of grouping expressions with the given strings in one undoable
        /// step.
        /// </summary>
        IUndoableCommand CreateUpdateGroupingExpressionCommand(Collection<string> newGroupingExp);
    }
}
