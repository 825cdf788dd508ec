/*
 * Ordered list of SaveValue items that writes and reads itself as one node of the binary save
 * format: the Array tag byte, an item count, then each item with its own tag.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

public class SaveArray : SaveValue, IEnumerable<SaveValue>, IBinarizable
{
    private List<SaveValue> _items;
    public SaveArray()
    {
        _items = new List<SaveValue>();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public void Add(SaveValue val)
    {
        _items.Add(val);
    }

    public SaveValue this[int index]
    {
        get
        {
            return _items[index];
        }
    }

    public int Count
    {
        get
        {
            return _items.Count;
        }
    }

    public IEnumerator<SaveValue> GetEnumerator()
    {
        return _items.GetEnumerator();
    }

    public void WriteBinary(BinaryWriter writer)
    {
        writer.Write((byte)SaveValueType.Array);
        // Counts only binarizable items so that the count matches the items the loop writes; other
        // items are left out of the output.
        writer.Write(_items.OfType<IBinarizable>().Count());
        foreach (var item in _items)
        {
            IBinarizable o = item as IBinarizable;
            if (o != null)
            {
                o.WriteBinary(writer);
            }
        }
    }

    public void ReadBinary(BinaryReader reader)
    {
        int count = reader.ReadInt32();
        for (var i = 0; i < count; ++i)
        {
            // Each item's tag is read here because item ReadBinary methods start after their tag.
            // The item is added only when Instantiate gives a binarizable value.
            int type = reader.ReadByte();
            SaveValue o = SaveValue.Instantiate(type);
            IBinarizable bin = o as IBinarizable;
            if (bin != null)
            {
                bin.ReadBinary(reader);
                _items.Add(o);
            }
        }
    }
}
