/*
 * Reads fixed-size numeric values in sequence from an in-memory byte stream. Each typed Read
 * method asks ReadBytes for the exact width of its type, then converts those bytes with
 * BitConverter, which follows the host machine's byte order. All reads and Seek share one stream
 * position, so the order of calls decides which bytes each value gets. A reader built with a null
 * stream throws on the first read or seek.
 */
using System;
using System.IO;

namespace Dralavia.IO
{
    public class BinaryReader
    {
        /// <summary>
        /// The one stream every read and seek works on; its Position is the reader's cursor, and
        /// only the constructor sets this field.
        /// </summary>
        private MemoryStream m_BaseStream;

        /// <summary>
        ///     コンストラクタ
        /// </summary>
        /// <param name="_MS">メモリストリーム</param>
        public BinaryReader(MemoryStream _MS)
        {
            m_BaseStream = _MS;
        }

        /// <summary>
        ///     4バイトからint
        /// </summary>
        /// <returns>int</returns>
        public int ReadInt32()
        {
            // Example: on a little-endian machine, the bytes 01 00 00 00 become 1.
            var b = ReadBytes(4);

            return BitConverter.ToInt32(b, 0);
        }

        /// <summary>
        ///     4バイトからunsigned int
        /// </summary>
        /// <returns>unsigned int</returns>
        public uint ReadUInt32()
        {
            var b = ReadBytes(4);

            return BitConverter.ToUInt32(b, 0);
        }

        /// <summary>
        ///     4バイトからfloat
        /// </summary>
        /// <returns>float</returns>
        public float ReadSingle()
        {
            var b = ReadBytes(4);

            return BitConverter.ToSingle(b, 0);
        }

        /// <summary>
        ///     8バイトからdouble
        /// </summary>
        /// <returns>double</returns>
        public double ReadDouble()
        {
            var b = ReadBytes(8);

            return BitConverter.ToDouble(b, 0);
        }

        /// <summary>
        ///     2バイトからShort
        /// </summary>
        /// <returns>Short</returns>
        public short ReadInt16()
        {
            var b = ReadBytes(2);

            return BitConverter.ToInt16(b, 0);
        }

        /// <summary>
        ///     2バイトからunsigned Short
        /// </summary>
        /// <returns>unsigned Short</returns>
        public ushort ReadUInt16()
        {
            var b = ReadBytes(2);

            return BitConverter.ToUInt16(b, 0);
        }

        /// <summary>
        ///     1バイトからbyte
        /// </summary>
        /// <returns>byte</returns>
        public byte ReadByte()
        {
            var b = ReadBytes(1);

            // ReadBytes(1) returns a one-element array, so index 0 is the byte that was read.
            return b[0];
        }

        /// <summary>
        ///     Currentストリームの位置をオフセットした位置にseek
        /// </summary>
        /// <param name="_Offset">オフセット[byte]</param>
        /// <param name="_Origin">起点</param>
        public void Seek(int _Offset, SeekOrigin _Origin)
        {
            // A null stream raises a general Exception instead of moving.
            if (m_BaseStream != null)
                m_BaseStream.Seek(_Offset, _Origin);
            else
                throw new Exception("BinaryReader BaseStream not set!");
        }

        /// <summary>
        ///     _Countで指定したバイト数をbyte配列で返す
        /// </summary>
        /// <param name="_Count">バイト数</param>
        public byte[] ReadBytes(int _Count)
        {
            // The array is allocated before the null check, so each call makes a new array.
            var b = new byte[_Count];

            if (m_BaseStream != null)
            {
                // The bytes are copied from the current Position, which then moves past them.
                m_BaseStream.Read(b, 0, _Count);
            }
            else
            {
                throw new Exception("BinaryReader BaseStream not set!");
            }

            return b;
        }

        /// <summary>
        ///     Property
        /// </summary>
        public MemoryStream BaseStream
        {
            // This is the same stream object, so moving its Position changes where the next read
            // starts.
            get { return m_BaseStream; }
        }
    }
}
