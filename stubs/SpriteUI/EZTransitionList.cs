// Part of the plain stand-in for the sprite UI toolkit: a panel's transitions, indexed by UIPanelManager.SHOW_MODE.
[System.Serializable]
public class EZTransitionList
{
	/// <summary>Bring in forward, bring in back, dismiss forward, dismiss back.</summary>
	public EZTransition[] list = { new EZTransition(), new EZTransition(), new EZTransition(), new EZTransition() };
}
