/*
 * Base for timed game events, holding a command type, an id and a start and end date. All are set
 * once in the constructor and are read-only after that.
 */
using System;

public abstract class TimedEventCommand
{
    /// <summary>
    /// Names must match the first field of an event text line exactly, because TimedEventManager
    /// reads that field with a case-sensitive Enum.Parse.
    /// </summary>
    public enum CommandType
    {
        MESSAGE,
        GLOBAL_MULTIPLYER,
        ITEM_VISIBILITY,
        GIFT,
    }

    private CommandType _type;
    private string _id;
    private DateTime _startDate;
    private DateTime _endDate;

    public TimedEventCommand(CommandType type, string id, DateTime startDate, DateTime endDate)
    {
        _type = type;
        _id = id;

        _startDate = startDate;
        _endDate = endDate;
    }

    public CommandType Type
    {
        get { return _type; }
    }

    public string Id
    {
        get { return _id; }
    }

    public DateTime StartDate
    {
        get { return _startDate; }
    }

    public DateTime EndDate
    {
        get { return _endDate; }
    }
}
