/// <summary>
/// Registered with the machine but never selected by TutorialManager.SelectCombatTutorialState.
/// </summary>
public class TutorialStateCombat07 : TutorialManager.TutorialState {
}
