/// <summary>
/// Idle state: no tutorial is running. The machine starts here and every scene change returns here.
/// </summary>
public class TutorialStateNone : TutorialManager.TutorialState {
}
