namespace TorriRa.UI.Controls {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Forms.Integration;
    using ICommand				= System.Windows.Input.ICommand;
    using System.Windows.Input;
    using TorriRa.UI.ReportControls;

    /// <summary>
    /// Describes the needed interface for the group of methods that the Mediator in the application design needs for interacting with a
    /// document control.
    /// </summary>
    public interface IDocumentControl {
        /// <summary>
        /// The report control shown in this document area.
        /// </summary>
        ReportControl Document { get; set; }

        /// <summary>
        /// Host that embeds Windows Forms content inside the WPF document control.
        /// </summary>
        WindowsFormsHost WinformHost { get; }

        /// <summary>
        /// These keyboard and clipboard actions are raised as events, so the mediator performs the
        /// actual command and keeps one undo history.
        /// </summary>
        event EventHandler DeletePressed;
        event EventHandler EscapePressed;
        event EventHandler MouseEntered;
        event EventHandler NudgeKeyPressed;
        event EventHandler ExecuteCopyCommand;
        event EventHandler ExecuteCutCommand;
        event EventHandler ExecutePasteCommand;
        event EventHandler ExecuteRedoCommand;
        event EventHandler ExecuteUndoCommand;

        /// <summary>
        /// Gives focus back to the document so keyboard events reach it again.
        /// </summary>
        void Refocus();

        /// <summary>
        /// Raised when the control's size changes, so the layout around it can be updated.
        /// </summary>
        event EventHandler DocumentControlSizeChanged;
    }
}
