// Part of the plain stand-in for the sprite UI toolkit: an item held by a scroll list.
public interface IUIListObject : IUIObject
{
	/// <summary>Position in the list; -1 while a page slot shows no data.</summary>
	int Index { get; set; }
}
