/*
 * Builds the two states of the dependencies matching wizard and wires their events to static
 * handlers that set button availability and drive transitions. Datasets matching offers Next only
 * when the owner reports a positive ParameterTypeDependencyCount, and Finish exactly when Next is
 * unavailable. Next moves to the owner's parameters-matching state. Parameters matching offers
 * only Finish, and Back goes through the wizard's backtrack history. Every handler casts
 * OwnerWizard to DependenciesMatchingWizardControl, so states from this factory must be owned by
 * that type.
 */
namespace TorriRa.UI.WizardPanes.DependencyWizard
{
    /// <summary>
    /// Creates wizard states for a DependenciesMatchingWizardControl
    /// </summary>
    internal static class DependenciesMatchingWizardStateFactory
    {

        public static WizardStateDatasetsMatching CreateStateDatasetsMatching(DependenciesMatchingWizardControl ownerWizard, DependenciesMatchingWizardData wizardData)
        {
            WizardStateDatasetsMatching state = new WizardStateDatasetsMatching(ownerWizard, wizardData);

            // EnteredState fires after the state has placed its content, so the buttons are set
            // for the shown view.
            state.EnteredState += stateDatasetsMatching_EnteredState;
            state.WizardNavigateNext += stateDatasetsMatching_WizardNavigateNext;
            state.WizardNavigateFinish += stateDatasetsMatching_WizardNavigateFinish;

            return state;
        }

        public static WizardStateParametersMatching CreateStateParametersMatching(DependenciesMatchingWizardControl ownerWizard, DependenciesMatchingWizardData wizardData)
        {
            WizardStateParametersMatching state = new WizardStateParametersMatching(ownerWizard, wizardData);

            state.EnteredState += stateParametersMatching_EnteredState;
            state.WizardNavigateFinish += stateParametersMatching_WizardNavigateFinish;
            state.WizardNavigateBack += stateParametersMatching_WizardNavigateBack;

            return state;
        }

        private static void stateDatasetsMatching_EnteredState(IWizardState sender)
        {
            sender.OwnerWizard.WizardWindow.IsNavigateNextEnabled = stateDatasetsMatching_IsNavigateNextAvailable(sender);
            sender.OwnerWizard.WizardWindow.IsNavigateFinishEnabled = stateDatasetsMatching_IsNavigateFinishAvailable(sender);
        }

        private static void stateDatasetsMatching_WizardNavigateNext(IWizardState s)
        {
            // Rechecks the count, which may have changed since the buttons were set; if Next is no
            // longer valid, the buttons are refreshed and the wizard stays on this step.
            if (!stateDatasetsMatching_IsNavigateNextAvailable(s))
            {
                s.OwnerWizard.WizardWindow.IsNavigateNextEnabled = false;
                s.OwnerWizard.WizardWindow.IsNavigateFinishEnabled = stateDatasetsMatching_IsNavigateFinishAvailable(s);

                return;
            }

            // transite to WizardStateParametersMatching
            WizardStateDatasetsMatching state = (WizardStateDatasetsMatching)s;
            IWizardState nextState = GetDependenciesMatchingWizardCtrl(state).WizardStateParametersMatching;
            state.ChangeStateWithAutoInvalidate(nextState);
        }

        private static void stateDatasetsMatching_WizardNavigateFinish(IWizardState sender)
        {
            // Same recheck as for Next: on failure the buttons are refreshed instead of closing.
            if (!stateDatasetsMatching_IsNavigateFinishAvailable(sender))
            {
                sender.OwnerWizard.WizardWindow.IsNavigateFinishEnabled = false;
                sender.OwnerWizard.WizardWindow.IsNavigateNextEnabled = stateDatasetsMatching_IsNavigateNextAvailable(sender);

                return;
            }

            sender.OwnerWizard.CloseWizard(WizardResult.Finished);
        }

        private static bool stateDatasetsMatching_IsNavigateNextAvailable(IWizardState state)
        {
            return GetDependenciesMatchingWizardCtrl(state).ParameterTypeDependencyCount > 0;
        }

        private static bool stateDatasetsMatching_IsNavigateFinishAvailable(IWizardState state)
        {
            // Finish is the exact opposite of Next: count 0 gives Next false and Finish true;
            // count 2 gives Next true and Finish false.
            return !stateDatasetsMatching_IsNavigateNextAvailable(state);
        }

        private static void stateParametersMatching_EnteredState(IWizardState sender)
        {
            // Parameters matching is the last step, so only Finish is offered.
            sender.OwnerWizard.WizardWindow.IsNavigateNextEnabled = false;
            sender.OwnerWizard.WizardWindow.IsNavigateFinishEnabled = true;
        }

        private static void stateParametersMatching_WizardNavigateFinish(IWizardState sender)
        {
            sender.OwnerWizard.CloseWizard(WizardResult.Finished);
        }

        private static void stateParametersMatching_WizardNavigateBack(IWizardState sender)
        {
            // When there is no history to return to, the Back button is disabled instead.
            if (sender.OwnerWizard.IsBacktrackAvailable)
                sender.OwnerWizard.BacktrackWizardState();
            else
                sender.OwnerWizard.WizardWindow.IsNavigateBackEnabled = false;
        }

        /// <summary>
        /// Throws InvalidCastException if the state is owned by any other wizard type.
        /// </summary>
        private static DependenciesMatchingWizardControl GetDependenciesMatchingWizardCtrl(IWizardState state)
        {
            return (DependenciesMatchingWizardControl)state.OwnerWizard;
        }
    }
}
