/*
 * String-keyed map of SaveValue items that serializes as one node of the binary save format. It
 * writes the Object tag byte, a value count, then each key as a length-prefixed string followed by
 * its value with the value's own tag.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

public class SaveObject : SaveValue, IEnumerable<KeyValuePair<string, SaveValue>>, IBinarizable
{
    private Dictionary<string, SaveValue> _items;
    public SaveObject()
    {
        _items = new Dictionary<string, SaveValue>();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public SaveValue this[string key]
    {
        get
        {
            // A missing key gives null instead of throwing; the setter adds a new entry or
            // replaces an existing one.
            SaveValue val;
            if (_items.TryGetValue(key, out val))
            {
                return val;
            }
            // return nothing
            return null;
        }
        set
        {
            _items[key] = value;
        }
    }
    public bool Has(string key)
    {
        return _items.ContainsKey(key);
    }

    public IEnumerator<KeyValuePair<string, SaveValue>> GetEnumerator()
    {
        return _items.GetEnumerator();
    }

    public void WriteBinary(BinaryWriter writer)
    {
        writer.Write((byte)SaveValueType.Object);

        // Null values and values that are not IBinarizable are left out of both the count and the
        // loop, so they are absent from the saved data.
        writer.Write(_items.Values.OfType<IBinarizable>().Count());

        foreach (var pair in _items)
        {
            IBinarizable o = pair.Value as IBinarizable;
            if (o != null)
            {
                writer.Write(pair.Key);
                o.WriteBinary(writer);
            }
        }
    }

    public void ReadBinary(BinaryReader reader)
    {
        int count = reader.ReadInt32();
        for (var i = 0; i < count; ++i)
        {
            // Each entry is read as key, tag, then payload; when a key is repeated in the data,
            // the later value replaces the earlier one.
            string key = reader.ReadString();
            int type = reader.ReadByte();
            SaveValue o = SaveValue.Instantiate(type);
            IBinarizable bin = o as IBinarizable;
            if (bin != null)
            {
                bin.ReadBinary(reader);
                _items[key] = o;
            }
        }
    }
}
