// Unity engine stand-in written for this project: UNet's NetworkWriter and NetworkReader, the
// message serialization the game's scripts use. Everything is little endian; strings are UTF-8
// bytes after a 16-bit length (null is written as the empty string); packed integers use UNet's
// variable-length packing.
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
	public class NetworkWriter
	{
		static readonly UTF8Encoding utf8 = new UTF8Encoding(false);

		readonly MemoryStream stream = new MemoryStream();
		readonly BinaryWriter writer;

		public NetworkWriter()
		{
			writer = new BinaryWriter(stream, utf8, true);
		}

		/// <summary>Rewinds, so the next writes overwrite from the start and the arrays end where they end.</summary>
		public void SeekZero()
		{
			writer.Flush();
			stream.Position = 0;
		}

		/// <summary>A copy of the bytes written since the last SeekZero (up to the current position).</summary>
		public byte[] ToArray()
		{
			writer.Flush();
			byte[] bytes = new byte[stream.Position];
			Array.Copy(stream.GetBuffer(), bytes, bytes.Length);
			return bytes;
		}

		/// <summary>Same as ToArray: the bytes up to the current position.</summary>
		public byte[] AsArray() { return ToArray(); }

		public void Write(short value) { writer.Write(value); }
		public void Write(int value) { writer.Write(value); }
		public void Write(long value) { writer.Write(value); }
		public void Write(float value) { writer.Write(value); }
		public void Write(bool value) { writer.Write(value); }

		public void Write(string value)
		{
			if (value == null)
			{
				writer.Write((ushort)0);
				return;
			}
			byte[] bytes = utf8.GetBytes(value);
			if (bytes.Length > ushort.MaxValue)
				throw new ArgumentException("NetworkWriter: string of " + bytes.Length + " bytes is longer than " + ushort.MaxValue);
			writer.Write((ushort)bytes.Length);
			writer.Write(bytes);
		}

		/// <summary>
		/// UNet's packing: up to 240 in one byte, up to 2287 in two, up to 67823 in three, up to
		/// 2^24-1 in four (marker 250) and the rest in five (marker 251).
		/// </summary>
		public void WritePackedUInt32(uint value)
		{
			if (value <= 240)
			{
				writer.Write((byte)value);
			}
			else if (value <= 2287)
			{
				writer.Write((byte)((value - 240) / 256 + 241));
				writer.Write((byte)((value - 240) % 256));
			}
			else if (value <= 67823)
			{
				writer.Write((byte)249);
				writer.Write((byte)((value - 2288) / 256));
				writer.Write((byte)((value - 2288) % 256));
			}
			else if (value <= 16777215)
			{
				writer.Write((byte)250);
				writer.Write((byte)(value & 0xFF));
				writer.Write((byte)((value >> 8) & 0xFF));
				writer.Write((byte)((value >> 16) & 0xFF));
			}
			else
			{
				writer.Write((byte)251);
				writer.Write((byte)(value & 0xFF));
				writer.Write((byte)((value >> 8) & 0xFF));
				writer.Write((byte)((value >> 16) & 0xFF));
				writer.Write((byte)((value >> 24) & 0xFF));
			}
		}

		public void Write(Vector2 value)
		{
			writer.Write(value.x);
			writer.Write(value.y);
		}

		public void Write(Vector3 value)
		{
			writer.Write(value.x);
			writer.Write(value.y);
			writer.Write(value.z);
		}

		public void Write(Quaternion value)
		{
			writer.Write(value.x);
			writer.Write(value.y);
			writer.Write(value.z);
			writer.Write(value.w);
		}

		public void Write(NetworkInstanceId value) { WritePackedUInt32(value.Value); }
	}

	/// <summary>Reads what NetworkWriter wrote; reading past the end throws EndOfStreamException.</summary>
	public class NetworkReader
	{
		static readonly UTF8Encoding utf8 = new UTF8Encoding(false);

		readonly BinaryReader reader;

		public NetworkReader(byte[] buffer)
		{
			reader = new BinaryReader(new MemoryStream(buffer, false), utf8);
		}

		public int ReadInt32() { return reader.ReadInt32(); }
		public long ReadInt64() { return reader.ReadInt64(); }
		public float ReadSingle() { return reader.ReadSingle(); }
		public bool ReadBoolean() { return reader.ReadBoolean(); }

		public string ReadString()
		{
			int length = reader.ReadUInt16();
			if (length == 0) return string.Empty;
			byte[] bytes = reader.ReadBytes(length);
			if (bytes.Length < length) throw new EndOfStreamException("NetworkReader: string runs past the end of the data");
			return utf8.GetString(bytes);
		}

		public uint ReadPackedUInt32()
		{
			byte a0 = reader.ReadByte();
			if (a0 < 241) return a0;
			byte a1 = reader.ReadByte();
			if (a0 <= 248) return (uint)(240 + 256 * (a0 - 241) + a1);
			byte a2 = reader.ReadByte();
			if (a0 == 249) return (uint)(2288 + 256 * a1 + a2);
			byte a3 = reader.ReadByte();
			if (a0 == 250) return a1 + ((uint)a2 << 8) + ((uint)a3 << 16);
			byte a4 = reader.ReadByte();
			if (a0 == 251) return a1 + ((uint)a2 << 8) + ((uint)a3 << 16) + ((uint)a4 << 24);
			throw new IndexOutOfRangeException("NetworkReader: bad packed UInt32 marker " + a0);
		}

		public Vector2 ReadVector2()
		{
			float x = reader.ReadSingle();
			float y = reader.ReadSingle();
			return new Vector2(x, y);
		}

		public Vector3 ReadVector3()
		{
			float x = reader.ReadSingle();
			float y = reader.ReadSingle();
			float z = reader.ReadSingle();
			return new Vector3(x, y, z);
		}

		public Quaternion ReadQuaternion()
		{
			float x = reader.ReadSingle();
			float y = reader.ReadSingle();
			float z = reader.ReadSingle();
			float w = reader.ReadSingle();
			return new Quaternion(x, y, z, w);
		}
	}
}
