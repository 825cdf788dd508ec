/*
 * Wraps another stream so that bytes read or written also feed a running CRC-32 and, when a key is
 * given, pass through an RC4 keystream. Length, position, seeking and flushing go straight to the
 * wrapped stream. Reading checksums bytes before decryption, and writing checksums them after
 * encryption, so Crc always describes the wrapped stream's bytes.
 */
using System;
using System.IO;

public class SaveStream : Stream
{
	public SaveStream(Stream decoratedStream)
	{
		_decoratedStream = decoratedStream;
		_crc32 = new Crc32();
	}

	/// <summary>
	/// A null key leaves _rc4 null, so data passes through unciphered and only the CRC is kept.
	/// </summary>
	public SaveStream(Stream decoratedStream, byte[] key)
	{
		_decoratedStream = decoratedStream;
		_crc32 = new Crc32();
		if(key != null)
		{
			_rc4 = new Rc4(key);
		}
	}

	public uint Crc
	{
		get
		{
			return _crc32.Value;
		}
	}

	public override bool CanRead
	{
		get
		{
			return _decoratedStream.CanRead;
		}
	}

	public override bool CanSeek
	{
		get
		{
			return _decoratedStream.CanSeek;
		}
	}

	public override bool CanWrite
	{
		get
		{
			return _decoratedStream.CanWrite;
		}
	}

	public override long Length
	{
		get
		{
			return _decoratedStream.Length;
		}
	}

	public override long Position
	{
		get
		{
			return _decoratedStream.Position;
		}
		set
		{
			_decoratedStream.Position = value;
		}
	}
	
	public override int Read(byte [] buffer, int offset, int count)
	{
		// Only the bytes actually read are checksummed and deciphered.
		int result = _decoratedStream.Read(buffer, offset, count);
		_crc32.Add(buffer, offset, result);
		if(_rc4 != null)
		{
			_rc4.ProcessInPlace(buffer, offset, result);
		}
		return result;
	}

	/// <summary>
	/// Writes a block of bytes to the current stream using data read from a buffer.
	/// </summary>
	public override void Write(byte [] buffer, int offset, int count)
	{
		// Encryption happens in place, so the caller's buffer holds ciphertext after this call.
		if(_rc4 != null)
		{
			_rc4.ProcessInPlace(buffer, offset, count);
		}
		_crc32.Add(buffer, offset, count);
		_decoratedStream.Write(buffer, offset, count);
	}
	
	/// <summary>
	/// Sets the position within the current stream
	/// </summary>
	public override long Seek(long offset, SeekOrigin origin)
	{
		return _decoratedStream.Seek(offset, origin);
	}

	/// <summary>
	/// Sets the length of the current stream.
	/// </summary>
	public override void SetLength(long value)
	{
		_decoratedStream.SetLength(value);
	}

	/// <summary>
	/// Clears all buffers for this stream and causes any buffered data to be written to the underlying device.
	/// </summary>
	public override void Flush()
	{
		_decoratedStream.Flush();
	}
	
	protected override void Dispose(bool disposing)
	{
		// Only the base class is disposed; the wrapped stream stays open.
		base.Dispose(disposing);
	}

    /// <summary>
    /// Reads in 512-byte blocks from the current position until a read returns fewer bytes than a
    /// full block, then restores the position, so the stream must support seeking.
    /// </summary>
    public static uint GetCrc( Stream stream )
    {
		long offset = stream.Position;
		byte[] buffer = new byte[512];
		Crc32 crc32 = new Crc32();
		int length = 0;
		do
		{
			length = stream.Read(buffer, 0, buffer.Length);
			crc32.Add(buffer, 0, length);
		} while(length == buffer.Length);
		stream.Position = offset;
		return crc32.Value;
    }

	private Stream _decoratedStream;
	private Crc32 _crc32;
	private Rc4 _rc4;

    public class Crc32
    {
		public const uint DefaultSeed = 0xFFFFFFFF;

		public Crc32()
		{
		}

		public uint Value
		{
			get { return _value; }
		}

		/// <summary>
		/// XORing the seed before and after each call makes calls chain: adding bytes in two calls
		/// gives the same value as adding them in one. The first call starts from 0xFFFFFFFF.
		/// </summary>
		public void Add(byte[] buffer, int offset, int count)
		{
			_value ^= DefaultSeed;
			while (--count >= 0)
			{
				_value = _table[(_value ^ buffer[offset++]) & 0xFF] ^ (_value >> 8);
			}
			_value ^= DefaultSeed;
		}

		/// <summary>
		/// Builds the byte lookup table once: each entry is its index shifted right eight times,
		/// XORing in the polynomial whenever the low bit is 1.
		/// </summary>
		static Crc32()
		{
			uint u;
			const uint polynomial = 0xEDB88320;

			_table = new UInt32[256];
			for (uint i = 0; i < _table.Length; ++i)
			{
				u = i;
				for (int j = 8; j > 0; --j)
				{
					if ((u & 1) == 1)
					{
						u = (u >> 1) ^ polynomial;
					}
					else
					{
						u >>= 1;
					}
				}
				_table[i] = u;
			}
		}

		private static uint[] _table;
		private uint _value;
	}

	public class Rc4
	{
		public Rc4(byte[] key)
		{
			SetKey(key);
		}

		/// <summary>
		/// Standard RC4 key schedule; the key must be non-empty because of i % keyLength. Calling
		/// SetKey again refills the existing table and restarts the keystream.
		/// </summary>
		public void SetKey(byte[] key)
		{
			int keyLength = key.Length;
			if (_S == null)
			{
				_S = new byte[RC4_TABLE_SIZE];
			}
			for (int i = 0; i < RC4_TABLE_SIZE; ++i)
			{
				_S[i] = (byte)i;
			}
			int temp;
			int j = 0;
			for (int i = 0; i < RC4_TABLE_SIZE; ++i)
			{
				j = (j + key[i % keyLength] + _S[i]) & RC4_TABLE_MASK;
				temp = _S[i];
				_S[i] = _S[j];
				_S[j] = (byte)temp;
			}
			Reset();
		}

		public void Reset()
		{
			_x = _y = 0;
		}

		/// <summary>
		/// Advances the state one step and returns the next keystream byte; a given key always
		/// yields the same sequence, so processing twice from a fresh key restores the data.
		/// </summary>
		private byte GetNextMask()
		{
			int temp;
			_x = (_x + 1) & RC4_TABLE_MASK;
			_y = (_y + _S[_x]) & RC4_TABLE_MASK;
			temp = _S[_x];
			_S[_x] = _S[_y];
			_S[_y] = (byte)temp;
			return _S[(_S[_x] + _S[_y]) & RC4_TABLE_MASK];
		}

		public void ProcessInPlace(byte[] buffer, int offset, int count)
		{
			while(--count >= 0)
			{
				buffer[offset++] ^= GetNextMask();
			}
		}

		private byte[] _S;
		private int _x;
		private int _y;

		// algorithm constants
        // do not change!
		const int RC4_TABLE_MASK = 0xFF;
		const int RC4_TABLE_SIZE = 1 << 8;
	}
}
