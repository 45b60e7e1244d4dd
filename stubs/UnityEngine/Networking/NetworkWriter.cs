// Stand-in for the Unity engine: little-endian message writer over the caller's buffer.
using System;
using System.Buffers.Binary;
using System.Text;

namespace UnityEngine.Networking
{
    public class NetworkWriter
    {
        private byte[] buffer;
        private int position;

        /// <summary>
        /// Writes go straight into the given array and throw once they pass its end. Unity's writer
        /// grows its buffer as needed.
        /// </summary>
        public NetworkWriter(byte[] buffer)
        {
            this.buffer = buffer;
        }

        // Number of bytes written since the last SeekZero.
        public short Position
        {
            get { return (short)position; }
        }

        public void SeekZero()
        {
            position = 0;
        }

        public void Write(byte value)
        {
            buffer[position++] = value;
        }

        public void Write(sbyte value)
        {
            buffer[position++] = (byte)value;
        }

        public void Write(bool value)
        {
            buffer[position++] = (byte)(value ? 1 : 0);
        }

        public void Write(short value)
        {
            BinaryPrimitives.WriteInt16LittleEndian(buffer.AsSpan(position), value);
            position += 2;
        }

        public void Write(ushort value)
        {
            BinaryPrimitives.WriteUInt16LittleEndian(buffer.AsSpan(position), value);
            position += 2;
        }

        public void Write(int value)
        {
            BinaryPrimitives.WriteInt32LittleEndian(buffer.AsSpan(position), value);
            position += 4;
        }

        public void Write(uint value)
        {
            BinaryPrimitives.WriteUInt32LittleEndian(buffer.AsSpan(position), value);
            position += 4;
        }

        public void Write(float value)
        {
            BinaryPrimitives.WriteSingleLittleEndian(buffer.AsSpan(position), value);
            position += 4;
        }

        // A ushort byte count, then the UTF-8 bytes.
        public void Write(string value)
        {
            // A null string throws here, whereas Unity writes a zero count.
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            WriteBytesAndSize(bytes, bytes.Length);
        }

        public void Write(Vector3 value)
        {
            Write(value.x);
            Write(value.y);
            Write(value.z);
        }

        public void Write(Quaternion value)
        {
            Write(value.x);
            Write(value.y);
            Write(value.z);
            Write(value.w);
        }

        public void WriteBytesFull(byte[] buffer)
        {
            WriteBytesAndSize(buffer, buffer.Length);
        }

        // A ushort count, then the first count bytes of the array.
        public void WriteBytesAndSize(byte[] buffer, int count)
        {
            Write((ushort)count);
            Array.Copy(buffer, 0, this.buffer, position, count);
            position += count;
        }
    }
}
