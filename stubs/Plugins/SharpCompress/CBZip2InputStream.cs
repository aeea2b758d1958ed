// Stand-in for the old SharpCompress.Compressor.BZip2.CBZip2InputStream (outside library): the
// SharpCompress package now has that class internal, under another namespace, so this one hands
// on to the package's public BZip2Stream.
using System.IO;
using SharpCompress.Compressors;
using SharpCompress.Compressors.BZip2;

namespace SharpCompress.Compressor.BZip2
{
	public partial class CBZip2InputStream : Stream
	{
		private readonly BZip2Stream m_Stream;
		private readonly bool m_LeaveOpen;

		public CBZip2InputStream(Stream zStream, bool decompressConcatenated, bool leaveOpen)
		{
			m_Stream = new BZip2Stream(zStream, CompressionMode.Decompress, decompressConcatenated);
			m_LeaveOpen = leaveOpen;
		}

		public override bool CanRead { get { return m_Stream.CanRead; } }
		public override bool CanSeek { get { return m_Stream.CanSeek; } }
		public override bool CanWrite { get { return m_Stream.CanWrite; } }
		public override long Length { get { return m_Stream.Length; } }
		public override long Position { get { return m_Stream.Position; } set { m_Stream.Position = value; } }
		public override void Flush() { m_Stream.Flush(); }
		public override int Read(byte[] buffer, int offset, int count) { return m_Stream.Read(buffer, offset, count); }
		public override long Seek(long offset, SeekOrigin origin) { return m_Stream.Seek(offset, origin); }
		public override void SetLength(long value) { m_Stream.SetLength(value); }
		public override void Write(byte[] buffer, int offset, int count) { m_Stream.Write(buffer, offset, count); }

		// The package's stream closes the stream it reads from, so it is only disposed when that
		// stream is not to be left open.
		protected override void Dispose(bool disposing)
		{
			if (disposing && !m_LeaveOpen)
			{
				m_Stream.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
