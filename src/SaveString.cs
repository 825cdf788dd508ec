/*
 * Holds one string save value, writes it as its type byte plus a length-prefixed string, and
 * converts implicitly to and from string.
 */
using System;
using System.IO;

public class SaveString : SaveValue, IBinarizable
{
	public SaveString()
	{
        Value = string.Empty;
	}

    public SaveString(string val)
    {
        Value = val;
    }

    public string Value
    {
        get;
        set;
    }

    public void WriteBinary(BinaryWriter writer)
    {
        writer.Write((byte)SaveValueType.String);
        // A null Value is saved as empty.
        writer.Write(Value != null ? Value : String.Empty);
    }

    public void ReadBinary(BinaryReader reader)
    {
        // Reads no type byte, so the caller must consume it first.
        Value = reader.ReadString();
    }

    public static implicit operator SaveString(string val)
    {
        return new SaveString(val);
    }

    public static implicit operator string(SaveString val)
    {
        return val.Value;
    }
}
