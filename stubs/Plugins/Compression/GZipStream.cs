// Replacement of the gzip plug-in (Unity.IO.Compression): hands on to System.IO.Compression.
using System.IO;

namespace Unity.IO.Compression
{
	public enum CompressionMode
	{
		Decompress = System.IO.Compression.CompressionMode.Decompress,
		Compress = System.IO.Compression.CompressionMode.Compress
	}

	public class GZipStream : System.IO.Compression.GZipStream
	{
		public GZipStream(Stream stream, CompressionMode mode)
			: base(stream, (System.IO.Compression.CompressionMode)mode)
		{
		}
	}
}
