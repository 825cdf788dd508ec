/// <summary>
/// The type byte written before each value in the save file.
/// </summary>
public enum SaveValueType : byte
{
	Object,
	Array,
	String,
	Number,
	Bool
}
