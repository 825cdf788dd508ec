/*
 * Holds a versioned save made of two SaveObject trees, Properties and Root, and stores it in a
 * tagged file or as raw bytes. A file holds the 4-byte BinaryTag, a 4-byte CRC slot and one
 * encryption flag byte. After them come Version, Properties and Root, written through a SaveStream
 * that can encrypt with the given key. Saving writes a zero CRC first and seeks back to fill it in
 * once the body is written. Loading checks the tag, flag and CRC before it reads the body; file
 * loads give null on failure, and file saves give false.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public class SaveDocument
{
    public const int UndefinedVersion = 0;
    /// <summary>
    /// Static, so it is shared by all loads; LoadFromBinary sets it just before each read, and
    /// FromRawBytes clears it.
    /// </summary>
    private static bool _onlyReadProperties = false;

    public SaveDocument()
    {
        // Constructors without a version use UndefinedVersion, which is 0; every constructor
        // starts Properties empty.
        Version = UndefinedVersion;
        Properties = new SaveObject();
        Root = new SaveObject();
    }
    public SaveDocument(int version)
    {
        Version = version;
        Properties = new SaveObject();
        Root = new SaveObject();
    }

    public SaveDocument(int version, SaveObject root)
    {
        Version = version;
        Properties = new SaveObject();
        Root = root;
    }
    public SaveDocument(SaveObject root)
    {
        Version = UndefinedVersion;
        Properties = new SaveObject();
        Root = root;
    }

    // basically a "magic number" for the savefile format, so it can be identified.
    private static readonly byte[] BinaryTag = new byte[] { 71, 76, 85, 50 };

    public SaveObject Root { get; set;}
    
    public int Version { get; set; }
    public SaveObject Properties { get; set; }
    
    private void WriteBinary(BinaryWriter writer)
    {
        // Version is a 4-byte int; SaveObject.WriteBinary writes each tree's own Object tag before
        // its contents.
        writer.Write(Version);
        Properties.WriteBinary(writer);
        Root.WriteBinary(writer);
    }

    private void ReadBinary(BinaryReader reader)
    {
        Version = reader.ReadInt32();
        reader.ReadByte(); // assume properties are of type object here to save a byte
        Properties.ReadBinary(reader);

        // When the flag is set, Root stays the empty SaveObject made by the constructor.
        if (_onlyReadProperties)
            return;
        
        reader.ReadByte(); // assume root is of type object here to save a byte
        Root.ReadBinary(reader);
    }

    public bool SaveToBinary( string savePath )
    {
        return SaveToBinary( savePath, null );
    }

    public bool Save(string savePath)
    {
        // Save and Load add the .bin extension; SaveToBinary and LoadFromBinary use the path as
        // given.
        return SaveToBinary(savePath + ".bin");
    }

    public bool SaveToBinary(string savePath, byte[] encryptionKey)
    {
        try
        {
            // File.Create replaces any existing file at the path.
            using (FileStream stream = File.Create(savePath))
            {
                // magic number + placeholder for CRC and encryption flag
                // 4 bytes CRC needed since I don't want to abuse MemoryStream and bloat memory
                stream.Write(BinaryTag, 0, BinaryTag.Length);
                byte[] crcBytes = new byte[4];
                stream.Write(crcBytes, 0, crcBytes.Length);
                
                // byte for encryption flag
                stream.WriteByte(encryptionKey != null ? (byte)1 : (byte)0);

                using (SaveStream cStream = new SaveStream(stream, encryptionKey))
                {
                    using (BinaryWriter writer = new BinaryWriter(cStream))
                    {
                        WriteBinary(writer);
                    }
                    // With a key, the stored CRC is the stream CRC XORed with the key's first four
                    // bytes read as a uint. A key shorter than four bytes makes BitConverter
                    // throw, and the save returns false.
                    uint crc = (encryptionKey != null) ? BitConverter.ToUInt32(encryptionKey, 0) : 0;
                    crc ^= cStream.Crc;
                    crcBytes = BitConverter.GetBytes(crc);
                }

                // write CRC
                stream.Seek(BinaryTag.Length, SeekOrigin.Begin); // skip magic number
                // Seeking to offset 4 overwrites the zero placeholder written earlier.
                stream.Write(crcBytes, 0, crcBytes.Length);
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Error writing savegame: " + e.Message);
            return false;
        }
        
        return true;
    }

    public static SaveDocument LoadFromBinary( string savePath )
    {
        return LoadFromBinary( savePath, null );
    }

    public static SaveDocument Load(string savePath)
    {
        return LoadFromBinary(savePath + ".bin");
    }

    public static SaveDocument LoadFromBinary(string savePath, byte[] encryptionKey)
    {
        return LoadFromBinary(savePath, encryptionKey, false);
    }

    public static SaveDocument LoadFromBinary(string savePath, bool onlyReadProperties)
    {
        return LoadFromBinary(savePath, null, onlyReadProperties);
    }
    
    public static SaveDocument LoadFromBinary(string savePath, byte[] encryptionKey, bool onlyReadProperties)
    {
        // A missing file gives null without logging anything.
        if (!File.Exists(savePath))
            return null;

        SaveDocument doc = new SaveDocument();

        try
        {        
            using (FileStream stream = File.OpenRead(savePath))
            {
                // magic number + placeholder for CRC and encryption flag
                // 4 bytes CRC needed since I don't want to abuse MemoryStream and bloat memory
                byte[] magic = new byte[BinaryTag.Length];
                stream.Read(magic, 0, BinaryTag.Length);
                // Any file that does not start with BinaryTag is rejected.
                if (!Enumerable.SequenceEqual(magic, BinaryTag))
                    return null;
					
					// check crc
	                byte[] crcBytes = new byte[4];
	                stream.Read(crcBytes, 0, crcBytes.Length);
	                
	                // check encryption flag
	                bool isEncrypted = stream.ReadByte() == 1;
	                // An encrypted file needs a key. A key given for an unencrypted file is
	                // dropped, so neither the CRC check nor the reader uses it.
	                if (isEncrypted && encryptionKey == null)
	                    return null;
	                if (!isEncrypted)
	                    encryptionKey = null; // savegame is not stored encrypted, but a key was passed
	                
	                uint crcEncryption = encryptionKey != null ? BitConverter.ToUInt32(encryptionKey, 0) : 0;
	                // XORing with the same key-derived value undoes the XOR done on save; without
	                // a key this value is 0, and the stored CRC is compared as it is.
	                uint crc = BitConverter.ToUInt32(crcBytes, 0) ^ crcEncryption;
	                if (crc != SaveStream.GetCrc(stream))
	                    return null;
				
                using (SaveStream cStream = new SaveStream(stream, encryptionKey))
                using (BinaryReader reader = new BinaryReader(cStream))
                {
                    // Set right before the read, since ReadBinary consults this static flag.
                    _onlyReadProperties = onlyReadProperties;
                    doc.ReadBinary(reader);
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Error reading savegame: " + e.Message);
            return null;
        }

        return doc;
    }

    public byte[] ToRawBytes()
    {
        // Raw bytes hold only Version, Properties and Root, with no tag, CRC, flag or encryption;
        // FromRawBytes reads that same layout.
        using (MemoryStream mStream = new MemoryStream())
        using (BinaryWriter writer = new BinaryWriter(mStream))
        {
            WriteBinary(writer);
            return mStream.GetBuffer();
        }
    }

    public static SaveDocument FromRawBytes(byte[] data)
    {
        using (MemoryStream mStream = new MemoryStream(data))
        using (BinaryReader reader = new BinaryReader(mStream))
        {
            // Cleared so that a raw load always reads Root as well.
            _onlyReadProperties = false;
            var doc = new SaveDocument();
            doc.ReadBinary(reader);
            return doc;
        }
    }
}
