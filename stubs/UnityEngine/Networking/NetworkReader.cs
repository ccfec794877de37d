// Stand-in for Unity's UNET low-level transport (UnityEngine.Networking): a small working replacement over sockets. Not Unity's code.
using System;
using System.Text;

namespace UnityEngine.Networking
{
	// Reads what NetworkWriter wrote, in the same order.
	public class NetworkReader
	{
		readonly byte[] buf;
		int pos;

		public NetworkReader(byte[] buffer) { buf = buffer; }

		public int Position { get { return pos; } }
		public int Length { get { return buf.Length; } }

		public void SeekZero() { pos = 0; }

		ulong Get(int n)
		{
			Need(n);
			ulong v = 0;
			for (int i = 0; i < n; i++)
				v |= (ulong)buf[pos++] << (8 * i);
			return v;
		}

		void Need(int n)
		{
			if (n < 0 || pos + n > buf.Length)
				throw new IndexOutOfRangeException("NetworkReader: " + n + " bytes wanted at " + pos + " of " + buf.Length);
		}

		public byte ReadByte() { return (byte)Get(1); }
		public sbyte ReadSByte() { return (sbyte)Get(1); }
		public bool ReadBoolean() { return Get(1) != 0; }
		public char ReadChar() { return (char)Get(2); }
		public short ReadInt16() { return (short)Get(2); }
		public ushort ReadUInt16() { return (ushort)Get(2); }
		public int ReadInt32() { return (int)Get(4); }
		public uint ReadUInt32() { return (uint)Get(4); }
		public long ReadInt64() { return (long)Get(8); }
		public ulong ReadUInt64() { return Get(8); }
		public float ReadSingle() { return BitConverter.Int32BitsToSingle((int)Get(4)); }
		public double ReadDouble() { return BitConverter.Int64BitsToDouble((long)Get(8)); }
		public Vector2 ReadVector2() { return new Vector2(ReadSingle(), ReadSingle()); }
		public Vector3 ReadVector3() { return new Vector3(ReadSingle(), ReadSingle(), ReadSingle()); }
		public Quaternion ReadQuaternion() { return new Quaternion(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle()); }
		public string ReadString() { return Encoding.UTF8.GetString(ReadBytesAndSize()); }

		public byte[] ReadBytes(int count)
		{
			Need(count);
			byte[] bytes = new byte[count];
			Buffer.BlockCopy(buf, pos, bytes, 0, count);
			pos += count;
			return bytes;
		}

		public byte[] ReadBytesAndSize() { return ReadBytes(ReadUInt16()); }

		public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new()
		{
			TMsg msg = new TMsg();
			msg.Deserialize(this);
			return msg;
		}
	}
}
