/// <summary>
/// Registered with the machine but never selected by TutorialManager.SelectCombatTutorialState.
/// </summary>
public class TutorialStateCombat08 : TutorialManager.TutorialState {
}
