/// <summary>
/// Something that stores its state under its own object of the save document.
/// </summary>
public interface ISaveable
{
	void Save(SaveObject saveObject, SaveDocument document);

	void Load(SaveObject saveObject, SaveDocument document);
}
