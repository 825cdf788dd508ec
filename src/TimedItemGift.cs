using UnityEngine;
using System;

/// <summary>
/// Timed gift event carrying the id of the item to give, reported by TimedEventManager when its
/// event id is new.
/// </summary>
public class TimedItemGift : TimedEventCommand
{
    private string _itemId;

    public TimedItemGift(CommandType type, string id, 
        DateTime startDate, DateTime endDate, string itemId)
        : base(type, id, startDate, endDate)
    {
        _itemId = itemId;
    }

    public string ItemId
    {
        get { return _itemId; }
    }
}
