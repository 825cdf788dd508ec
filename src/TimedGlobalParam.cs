using System;

/// <summary>
/// Timed event pairing a parameter name with a float multiplier, which TimedEventManager returns
/// when the upper-cased name equals XP, HC, SC or SK.
/// </summary>
public class TimedGlobalParam : TimedEventCommand
{
    private string _param;
    private float _multiplier;

    public TimedGlobalParam(CommandType type, string id, DateTime startDate, DateTime endDate, string param, float multiplier)
        : base(type, id, startDate, endDate)
    {
        _param = param;
        _multiplier = multiplier;
    }

    public string Param
    {
        get { return _param; }
    }

    public float Multiplier
    {
        get { return _multiplier; }
    }
}
