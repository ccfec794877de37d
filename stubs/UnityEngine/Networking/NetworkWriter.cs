// Stand-in for Unity's UNET low-level transport (UnityEngine.Networking): a small working replacement over sockets. Not Unity's code.
using System;
using System.Text;

namespace UnityEngine.Networking
{
	// Little-endian; strings and sized byte arrays carry a ushort length.
	public class NetworkWriter
	{
		byte[] buf = new byte[64];
		int pos;

		public int Position { get { return pos; } }

		public void SeekZero() { pos = 0; }

		public byte[] AsArray() { return buf; }

		public byte[] ToArray()
		{
			byte[] copy = new byte[pos];
			Buffer.BlockCopy(buf, 0, copy, 0, pos);
			return copy;
		}

		// Header: ushort payload size (set by FinishMessage), short msgType.
		public void StartMessage(short msgType)
		{
			SeekZero();
			Write((ushort)0);
			Write(msgType);
		}

		public void FinishMessage()
		{
			int end = pos;
			pos = 0;
			Write((ushort)(end - 4));
			pos = end;
		}

		void Put(ulong v, int n)
		{
			Grow(n);
			for (int i = 0; i < n; i++)
				buf[pos++] = (byte)(v >> (8 * i));
		}

		void Grow(int n)
		{
			if (pos + n > buf.Length)
				Array.Resize(ref buf, Math.Max(buf.Length * 2, pos + n));
		}

		public void Write(byte value) { Put(value, 1); }
		public void Write(sbyte value) { Put((byte)value, 1); }
		public void Write(bool value) { Put(value ? 1UL : 0UL, 1); }
		public void Write(char value) { Put(value, 2); }
		public void Write(short value) { Put((ushort)value, 2); }
		public void Write(ushort value) { Put(value, 2); }
		public void Write(int value) { Put((uint)value, 4); }
		public void Write(uint value) { Put(value, 4); }
		public void Write(long value) { Put((ulong)value, 8); }
		public void Write(ulong value) { Put(value, 8); }
		public void Write(float value) { Put((uint)BitConverter.SingleToInt32Bits(value), 4); }
		public void Write(double value) { Put((ulong)BitConverter.DoubleToInt64Bits(value), 8); }
		public void Write(Vector2 value) { Write(value.x); Write(value.y); }
		public void Write(Vector3 value) { Write(value.x); Write(value.y); Write(value.z); }
		public void Write(Quaternion value) { Write(value.x); Write(value.y); Write(value.z); Write(value.w); }

		public void Write(string value)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
			WriteBytesAndSize(bytes, bytes.Length);
		}

		public void Write(byte[] buffer, int count) { Write(buffer, 0, count); }

		public void Write(byte[] buffer, int offset, int count)
		{
			Grow(count);
			Buffer.BlockCopy(buffer, offset, buf, pos, count);
			pos += count;
		}

		public void WriteBytesAndSize(byte[] buffer, int count)
		{
			if (buffer == null)
				count = 0;
			if (count > ushort.MaxValue)
				throw new ArgumentOutOfRangeException("count", "NetworkWriter: more than 65535 bytes");
			Write((ushort)count);
			if (count > 0)
				Write(buffer, 0, count);
		}

		public void WriteBytesFull(byte[] buffer) { WriteBytesAndSize(buffer, buffer == null ? 0 : buffer.Length); }
	}
}
