// Part of the plain stand-in for the sprite UI toolkit: a panel of controls brought in and dismissed by transitions.
public class UIPanel : UIPanelBase
{
}
