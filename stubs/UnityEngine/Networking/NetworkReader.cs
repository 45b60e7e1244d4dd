// Stand-in for the Unity engine: reads back what NetworkWriter writes.
using System;
using System.Buffers.Binary;
using System.Text;

namespace UnityEngine.Networking
{
    public class NetworkReader
    {
        private byte[] buffer;
        private int position;

        public NetworkReader(byte[] buffer)
        {
            this.buffer = buffer;
        }

        public short Position
        {
            get { return (short)position; }
        }

        public void SeekZero()
        {
            position = 0;
        }

        public byte ReadByte()
        {
            return buffer[position++];
        }

        public sbyte ReadSByte()
        {
            return (sbyte)buffer[position++];
        }

        public bool ReadBoolean()
        {
            return buffer[position++] != 0;
        }

        public short ReadInt16()
        {
            short value = BinaryPrimitives.ReadInt16LittleEndian(buffer.AsSpan(position));
            position += 2;
            return value;
        }

        public ushort ReadUInt16()
        {
            ushort value = BinaryPrimitives.ReadUInt16LittleEndian(buffer.AsSpan(position));
            position += 2;
            return value;
        }

        public int ReadInt32()
        {
            int value = BinaryPrimitives.ReadInt32LittleEndian(buffer.AsSpan(position));
            position += 4;
            return value;
        }

        public uint ReadUInt32()
        {
            uint value = BinaryPrimitives.ReadUInt32LittleEndian(buffer.AsSpan(position));
            position += 4;
            return value;
        }

        public float ReadSingle()
        {
            float value = BinaryPrimitives.ReadSingleLittleEndian(buffer.AsSpan(position));
            position += 4;
            return value;
        }

        public string ReadString()
        {
            int count = ReadUInt16();
            string value = Encoding.UTF8.GetString(buffer, position, count);
            position += count;
            return value;
        }

        public Vector3 ReadVector3()
        {
            return new Vector3(ReadSingle(), ReadSingle(), ReadSingle());
        }

        public Quaternion ReadQuaternion()
        {
            return new Quaternion(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle());
        }

        public byte[] ReadBytes(int count)
        {
            byte[] bytes = new byte[count];
            Array.Copy(buffer, position, bytes, 0, count);
            position += count;
            return bytes;
        }

        public byte[] ReadBytesAndSize()
        {
            return ReadBytes(ReadUInt16());
        }
    }
}
