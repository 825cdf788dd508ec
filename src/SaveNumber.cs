/*
 * Keeps one save-data number as a double: the constructors and implicit conversions take int,
 * long, float or double, and the explicit ones cast back. WriteBinary writes a
 * SaveValueType.Number tag byte before the 8-byte value. ReadBinary reads only the value, so the
 * caller must already have read the tag to know that a SaveNumber comes next.
 */
using System.IO;

public class SaveNumber : SaveValue, IBinarizable
{
	public SaveNumber()
	{
	}

	public SaveNumber(double val)
	{
		Value = val;
	}

    public SaveNumber(int val)
    {
        Value = val;
    }

	/// <summary>
	/// A float widens to double exactly, but not to the decimal it was written as: 0.1f is stored
	/// as 0.100000001490116...
	/// </summary>
	public SaveNumber(float val)
	{
		Value = val;
	}

	public SaveNumber(long val)
	{
		Value = val;
	}

	/// <summary>
	/// All numbers are stored as double, so longs beyond 2^53 lose precision and explicit casts
	/// back truncate.
	/// </summary>
	public double Value
	{
		get;
        set;
    }

    public void WriteBinary(BinaryWriter writer)
    {
        writer.Write((byte)SaveValueType.Number);
        writer.Write(Value);
    }

    public void ReadBinary(BinaryReader reader)
    {
        Value = reader.ReadDouble();
    }

    public static implicit operator SaveNumber(double val)
    {
        return new SaveNumber(val);
    }

    /// <summary>
    /// Every explicit cast reads val.Value, so casting a null SaveNumber throws
    /// NullReferenceException.
    /// </summary>
    public static explicit operator double(SaveNumber val)
    {
        return val.Value;
    }

    public static implicit operator SaveNumber(int val)
    {
        return new SaveNumber(val);
    }

    public static explicit operator int(SaveNumber val)
    {
        // A value outside int's range gives an unspecified result in unchecked code rather than an
        // exception; the same holds for the long cast.
        return (int)val.Value;
    }

    public static implicit operator SaveNumber(float val)
    {
        return new SaveNumber(val);
    }

    public static explicit operator float(SaveNumber val)
    {
        return (float)val.Value;
    }

    public static implicit operator SaveNumber(long val)
    {
        return new SaveNumber(val);
    }

    public static explicit operator long(SaveNumber val)
    {
        return (long)val.Value;
    }
}
