/// <summary>
/// Registered with the machine but never entered: TutorialManager has no path that selects it.
/// </summary>
public class TutorialStateFirstStartUp : TutorialManager.TutorialState {
}
