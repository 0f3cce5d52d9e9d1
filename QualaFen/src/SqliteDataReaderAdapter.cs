/*
 * Wraps a System.Data.SQLite data reader behind the storage reader interface, mapping each typed
 * getter to the reader's column-index getter. ReadNext must return true before any getter is
 * called, and Dispose closes the reader.
 */
using Ixvanix.Common.Storage;
using System.Data;
using System.Data.SQLite;
using System.Data.Common;

public sealed class SqliteDataReaderAdapter : IRelationalDbStorageReader
{
    private readonly SQLiteDataReader _reader;

    public SqliteDataReaderAdapter(SQLiteDataReader sqliteDataReader)
    {
        _reader = sqliteDataReader;
    }

    public void Dispose()
    {
        _reader.Close();
    }

    public bool ReadNext()
    {
        return _reader.Read();
    }

    public string GetString(int i)
    {
        return _reader.GetString(i);
    }

    public int GetInt(int i)
    {
        return _reader.GetInt32(i);
    }

    public decimal GetDecimal(int i)
    {
        return _reader.GetDecimal(i);
    }

    public long GetLong(int i)
    {
        return _reader.GetInt64(i);
    }

    public double GetDouble(int i)
    {
        return _reader.GetDouble(i);
    }
}
