namespace TorriRa.UI.Adorners {
	using System.Windows;
	using TorriRa.UI.InteractionLogic;

	/// <summary>
	/// Describes an adorner that previews a report item control while it is being dragged.
	/// </summary>
	public interface IDropPreviewAdorner {
		/// <summary>
		/// Move logic the preview uses while the control is being dragged.
		/// </summary>
		IReportItemCtrlMoveLogic ReportItemCtrlMoveLogic { get; }

		/// <summary>
		/// The start point is relative to the owning report control, not to the window.
		/// </summary>
		void OnDragStarted( Point initialPositionWrtOwnerReportCtrl );
		void OnDragFinished();
	}
}
