/*
 * ProgressStream wraps a readable stream and calls the callback once for each Read that returns
 * bytes. It passes that read's count rather than a running total, so a caller must sum the counts
 * for bytes read so far. MultipartUploadStream adds nothing to Stream.
 */
using System;
using System.IO;

namespace RalroRel
{
	/// <summary>Reads through to the inner stream and reports the size of each block read.</summary>
	internal class ProgressStream : Stream
	{
		private readonly Stream _inner;
		private readonly Action<long> _progress;

		public ProgressStream(Stream inner, Action<long> progress)
		{
			_inner = inner;
			_progress = progress;
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			var read = _inner.Read(buffer, offset, count);
			if (read > 0) _progress(read);
			return read;
		}

		public override bool CanRead => _inner.CanRead;
		public override bool CanSeek => _inner.CanSeek;
		public override bool CanWrite => false;
		public override long Length => _inner.Length;
		/// <summary>
		/// Seeking moves the inner stream itself. Bytes read again after seeking back are reported
		/// again, so the sum can exceed Length.
		/// </summary>
		public override long Position { get => _inner.Position; set => _inner.Position = value; }
		public override void Flush() => _inner.Flush();
		public override long Seek(long offset, SeekOrigin origin) => _inner.Seek(offset, origin);
		public override void SetLength(long value) => throw new NotSupportedException();
		public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
	}

	/// <summary>An upload stream sent chunked, with no fixed length.</summary>
	public abstract class MultipartUploadStream : Stream
	{
	}
}
