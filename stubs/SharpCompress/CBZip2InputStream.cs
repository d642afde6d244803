// Stands in for SharpCompress.Compressor.BZip2.CBZip2InputStream, the old (0.x) SharpCompress name
// the code uses: a read-only stream that hands on to the SharpCompress 0.34.2 package's
// SharpCompress.Compressors.BZip2.BZip2Stream in decompress mode.
using System;
using System.IO;
using SharpCompress.Compressors;
using SharpCompress.Compressors.BZip2;

namespace SharpCompress.Compressor.BZip2
{
    public class CBZip2InputStream : Stream
    {
        private readonly Stream m_Decompressor;
        private readonly bool m_LeaveOpen;

        /// <summary>
        /// decompressConcatenated reads on past the end of the first bzip2 stream; leaveOpen keeps
        /// zStream open when this stream is closed.
        /// </summary>
        public CBZip2InputStream(Stream zStream, bool decompressConcatenated, bool leaveOpen)
        {
            m_Decompressor = new BZip2Stream(zStream, CompressionMode.Decompress, decompressConcatenated);
            m_LeaveOpen = leaveOpen;
        }

        public override bool CanRead { get { return m_Decompressor.CanRead; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return false; } }
        public override long Length { get { throw new NotSupportedException(); } }

        public override long Position
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return m_Decompressor.Read(buffer, offset, count);
        }

        public override int ReadByte()
        {
            return m_Decompressor.ReadByte();
        }

        public override void Flush()
        {
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Disposing the package's stream closes zStream too, so with leaveOpen it is only dropped.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && !m_LeaveOpen)
                m_Decompressor.Dispose();
            base.Dispose(disposing);
        }
    }
}
