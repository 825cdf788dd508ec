// Part of the plain stand-in for the sprite UI toolkit: a tappable item of a scroll list.
public class UIListItem : AutoSpriteControlBase, IUIListObject
{
	#region Properties
	public int Index { get; set; }
	#endregion
}
