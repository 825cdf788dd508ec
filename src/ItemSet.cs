/// <summary>
/// A bundle item: buying it grants each of its elements.
/// </summary>
public class ItemSet : ItemData
{
	public ItemData[] Elements;
}
