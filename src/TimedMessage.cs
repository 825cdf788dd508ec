using System;

/// <summary>
/// Timed event carrying the text from a MESSAGE line's fifth field, which cannot contain commas.
/// </summary>
public class TimedMessage : TimedEventCommand
{
    private string _message;

    public TimedMessage(CommandType type, string id, DateTime startDate, DateTime endDate, string message)
        : base(type, id, startDate, endDate)
    {
        _message = message;
    }

    public string Message
    {
        get { return _message; }
    }
}
