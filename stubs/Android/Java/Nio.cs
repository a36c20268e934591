// Stand-in for Mono.Android's java.nio.ByteBuffer: a big-endian buffer over a byte array with a position.
using System;
using System.Buffers.Binary;
using Android.Runtime;

namespace Java.Nio
{
    [Register("java/nio/ByteBuffer", DoNotGenerateAcw = true)]
    public partial class ByteBuffer : Java.Lang.Object
    {
        private readonly byte[] data;
        private int position;

        private ByteBuffer(byte[] data) { this.data = data; }

        public static ByteBuffer Allocate(int capacity) => new ByteBuffer(new byte[capacity]);

        public static ByteBuffer Wrap(byte[] array) => new ByteBuffer(array);

        public ByteBuffer Put(byte[] src)
        {
            Array.Copy(src, 0, data, Advance(src.Length), src.Length);
            return this;
        }

        public ByteBuffer PutInt(int value)
        {
            BinaryPrimitives.WriteInt32BigEndian(data.AsSpan(Advance(4)), value);
            return this;
        }

        public ByteBuffer Position(int newPosition)
        {
            position = newPosition;
            return this;
        }

        /// <summary>
        /// No limit is kept, so this counts to the array's end.
        /// </summary>
        public int Remaining() => data.Length - position;

        public sbyte Get() => (sbyte)data[Advance(1)];

        public ByteBuffer Get(byte[] dst) => Get(dst, 0, dst.Length);

        public ByteBuffer Get(byte[] dst, int offset, int length)
        {
            Array.Copy(data, Advance(length), dst, offset, length);
            return this;
        }

        public int Int => BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(Advance(4)));

        private int Advance(int count)
        {
            // Running past the end throws IndexOutOfRangeException, where Java throws
            // BufferOverflowException on puts and BufferUnderflowException on gets.
            if (position + count > data.Length) throw new IndexOutOfRangeException();
            int start = position;
            position += count;
            return start;
        }
    }
}
