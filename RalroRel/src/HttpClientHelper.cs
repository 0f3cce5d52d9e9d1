/*
 * Copies a source stream into a destination stream in TransferBlockSize blocks and reports the
 * running byte total after each block. It takes ownership of both streams: the destination is
 * disposed and the source closed when the copy ends, fails or is cancelled.
 */
using System;
using System.IO;
using System.Threading;

namespace RalroRel
{
	public static class HttpClientHelper
	{
		public static void Download(Stream destStream, Stream sourceStream, Action<long> bytesTransferred, CancellationToken cancellationToken)
		{
			if (sourceStream == null) throw new NullReferenceException(nameof(sourceStream));
			if (destStream == null) throw new NullReferenceException(nameof(destStream));
			// 8192 × 384 = 3,145,728 bytes written since the last flush must be exceeded before
			// Flush runs.
			long flushMinSize = (long)HttpClient.TransferBlockSize * 384;//3 MB
			using (Stream disposableDestStream = destStream)
			{
				try
				{
					byte[] buffer = new byte[HttpClient.TransferBlockSize];
					int bytesCopied;
					long bytesWritenAfterFlush = 0;
					long bytesWritenTotal = 0;
					while ((bytesCopied = sourceStream.Read(buffer, 0, HttpClient.TransferBlockSize)) != 0)
					{
						disposableDestStream.Write(buffer, 0, bytesCopied);
						bytesWritenTotal += bytesCopied;
						bytesWritenAfterFlush += bytesCopied;

						// Reports the cumulative total, not the block size. Two full blocks report
						// 8192, then 16384.
						bytesTransferred?.Invoke(bytesWritenTotal);

						//Avoid always calling flush for RAM based streams
						if (bytesWritenAfterFlush > flushMinSize)
						{
							disposableDestStream.Flush();
							bytesWritenAfterFlush = 0;
						}
						// Cancellation is checked only after a block has been written. A Read that
						// blocks is not interrupted.
						if (cancellationToken.IsCancellationRequested)
						{
							cancellationToken.ThrowIfCancellationRequested();
						}
					}
				}
				finally
				{
					sourceStream.Close();
				}
			}
		}
	}
}
