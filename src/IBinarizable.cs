using System.IO;

/// <summary>
/// A save value that writes itself, type byte first, and reads itself back once its type byte has been read.
/// </summary>
public interface IBinarizable
{
	void WriteBinary(BinaryWriter writer);

	void ReadBinary(BinaryReader reader);
}
