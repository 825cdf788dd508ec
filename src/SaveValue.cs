/**
 * This file contains the .Net representation of JS values.
 * It's made so there can be no dependency on other .Net types
 * inside the savegame.
 */

public abstract class SaveValue
{
    /// <summary>
    /// Protected so that only subclasses can be created; Instantiate makes them from a tag.
    /// </summary>
    protected SaveValue() { }

    /// <summary>
    /// Maps a tag byte from the save format to an empty value of that kind, which its ReadBinary
    /// then fills. An unknown tag gives null, which the SaveObject and SaveArray readers skip.
    /// </summary>
    public static SaveValue Instantiate(int type)
    {
        SaveValueType sType = (SaveValueType)type;
        switch (sType)
        {
            case SaveValueType.Object:
                return new SaveObject();

            case SaveValueType.Array:
                return new SaveArray();

            case SaveValueType.String:
                return new SaveString();

            case SaveValueType.Number:
                return new SaveNumber();

            case SaveValueType.Bool:
                return new SaveBool();

            default:
                return null;
        }
    }

    /// <summary>
    /// Implicit conversions let plain values be stored directly; for example, obj["level"] = 3
    /// creates a SaveNumber.
    /// </summary>
    public static implicit operator SaveValue(string val)
    {
        return new SaveString(val);
    }
    /// <summary>
    /// Explicit conversions never throw on a wrong kind: a null value or a value of another kind
    /// gives a default. For example, (int) of a SaveString is 0, and (string) of a SaveNumber is
    /// string.Empty.
    /// </summary>
    public static explicit operator string(SaveValue val)
    {
        SaveString sVal = val as SaveString;
        return sVal != null ? sVal.Value : string.Empty;
    }

    public static implicit operator SaveValue(float val)
    {
        return new SaveNumber(val);
    }

    public static explicit operator float(SaveValue val)
    {
        SaveNumber sVal = val as SaveNumber;
        return sVal != null ? (float)sVal : 0.0f;
    }

    public static implicit operator SaveValue(int val)
    {
        return new SaveNumber(val);
    }

    public static explicit operator int(SaveValue val)
    {
        SaveNumber sVal = val as SaveNumber;
        return sVal != null ? (int)sVal : 0;
    }

    public static implicit operator SaveValue(long val)
    {
        return new SaveNumber(val);
    }

    public static explicit operator long(SaveValue val)
    {
        SaveNumber sVal = val as SaveNumber;
        return sVal != null ? (long)sVal : 0L;
    }

    public static implicit operator SaveValue(bool val)
    {
        return new SaveBool(val);
    }

    /// <summary>
    /// A missing or non-bool value reads as false, so this conversion cannot tell a saved false
    /// apart from an absent key.
    /// </summary>
    public static explicit operator bool(SaveValue val)
    {
        SaveBool sVal = val as SaveBool;
        return sVal != null ? (bool)sVal : false;
    }
}
