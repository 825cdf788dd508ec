/*
 * Stores a bool as a save value, written as a type byte and then the bool, with implicit
 * conversions to and from bool.
 */
using System.IO;

public class SaveBool : SaveValue, IBinarizable
{
	public SaveBool()
	{
	}
	
	public SaveBool(bool val)
	{
		Value = val;
	}
	
	public bool Value { get; set; }
	
	public void WriteBinary(BinaryWriter writer)
	{
		writer.Write((byte) SaveValueType.Bool);
		writer.Write(Value);
	}
	
	/// <summary>
	/// Reads only the bool, so the caller must already have consumed the type byte written first.
	/// </summary>
	public void ReadBinary(BinaryReader reader)
	{
		Value = reader.ReadBoolean();
	}

	public static implicit operator SaveBool(bool val)
	{
		return new SaveBool(val);
	}

	public static implicit operator bool(SaveBool val)
	{
		return val.Value;
	}
}
