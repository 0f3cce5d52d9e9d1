internal static partial class StringTable
{
    private static short _header;
    private static int _length;
    private static byte[] _data;
    private static byte[] _key;
    /// <summary>
    /// Created in the static constructor, so it exists before any other member runs.
    /// ConcurrentDictionary allows reads and writes from several threads at once.
    /// </summary>
    private static System.Collections.Concurrent.ConcurrentDictionary<int, string> _cache;
    private static int _offset;
    private static Flags _flags;
    private static int _position;
    private static BlockReader _reader;

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    static StringTable()
    {
        int seed = -1284959489;
        int mask = 613822965 ^ seed;

        _cache = new System.Collections.Concurrent.ConcurrentDictionary<int, string>();
        
        // ORs in Initialized and keeps any bits already set.
        _flags = Flags.Initialized | _flags;

        // Adds a value computed only from the two constants above, so the result is the same on
        // every run.
        _offset += ~-(-~~-~-~(146803869 - seed ^ mask));
    }

    private sealed class BlockReader
    {
        System.IO.Stream _stream;
        byte[] _buffer;

        /// <summary>
        /// Keeps the given stream and allocates a fresh 4-byte buffer.
        /// </summary>
        public BlockReader(System.IO.Stream stream)
        {
            _stream = stream;
            _buffer = new byte[4];
        }
    }
}
