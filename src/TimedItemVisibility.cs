using System;

/// <summary>
/// Timed event naming an item, a store data id and a visibility flag, taken from the last three
/// fields of a seven-field ITEM_VISIBILITY line.
/// </summary>
public class TimedItemVisibility : TimedEventCommand
{
    private string _itemId;
    private string _storeDataId;
    private bool _visible;

    public TimedItemVisibility(CommandType type, string id, DateTime startDate, DateTime endDate, string itemId, string storeDataId, bool visible)
        : base(type, id, startDate, endDate)
    {
        _itemId = itemId;
        _storeDataId = storeDataId;
        _visible = visible;
    }

    public string ItemId
    {
        get { return _itemId; }
    }

    public string StoreDataId
    {
        get { return _storeDataId;}
    }

    public bool Visible
    {
        get { return _visible; }
    }
}
