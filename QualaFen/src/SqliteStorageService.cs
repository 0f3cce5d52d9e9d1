/*
 * Holds one shared SQLite connection to candles.2.db in the configured data directory. Connect
 * must be called first; once a connection exists it does nothing. Otherwise it deletes listed
 * retired database files and opens the file, logging and rethrowing any failure. Writes are
 * serialized on a lock, single statements optionally in a transaction and batches always in one.
 * Queries return a reader adapter without taking the lock. Every failure is logged and rethrown.
 */
using System;
using System.Data.SQLite;
using System.IO;
using Ixvanix.Common.Storage;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

public sealed class SqliteStorageService : IRelationalDbStorageService
{
    readonly ILogger<SqliteStorageService> Logger;
    SQLiteConnection _connection;
    readonly string _dataDir;
    readonly object _syncRoot = new object();

    static readonly string[] RetiredDatabaseFileNames = { "sqlite.db" };

    public SqliteStorageService(IConfiguration configuration, ILogger<SqliteStorageService> logger)
    {
        Logger = logger;
        // "DataDir" is one of the keys AppDirectoriesConfigurationProvider fills.
        _dataDir = configuration["DataDir"];
    }

    public void Connect()
    {
        if (_connection != null)
        {
            return;
        }

        // Retired files go before the open; File.Delete ignores a missing file, and any other
        // delete error is only logged, so connecting goes on.
        RemoveRetiredDatabases();

        _connection = new SQLiteConnection($"Data Source={Path.Combine(_dataDir, "candles.2.db")};Version=3;New=True;Compress=True;");
        try
        {
            _connection.Open();
        }
        catch (Exception exception)
        {
            Logger.LogError(exception, "Connecting to sqlite");
            throw;
        }
    }

    void RemoveRetiredDatabases()
    {
        foreach (var retiredFileName in RetiredDatabaseFileNames)
        {
            try
            {
                File.Delete(Path.Combine(_dataDir, retiredFileName));
            }
            catch (Exception exception)
            {
                Logger.LogWarning(exception, "Deleting retired candle database {Name}", retiredFileName);
            }
        }
    }

    public void ExecuteNonQuery(string query, bool useTransaction = false)
    {
        try
        {
            lock (_syncRoot)
            {
                SQLiteTransaction transaction = null;

                if (useTransaction)
                {
                    // Without a transaction the statement commits on its own.
                    transaction = _connection.BeginTransaction();
                }

                // A null transaction is allowed in using. If the statement throws, Commit is
                // skipped and disposing the open transaction rolls it back.
                using (transaction)
                using (var sqLiteCommand = _connection.CreateCommand())
                {
                    sqLiteCommand.CommandText = query;
                    sqLiteCommand.ExecuteNonQuery();
                    transaction?.Commit();
                }
            }
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Executing non-query");
            throw;
        }
    }

    public void ExecuteNonQueryWithParameters(string query, string[] parameters, System.Collections.Generic.List<object[]> dataToWrite)
    {
        try
        {
            lock (_syncRoot)
            {
                SQLiteTransaction dbTransaction = null;
                SQLiteCommand command = null;
                // The whole batch runs in one transaction, so its rows are written all or nothing.
                dbTransaction = _connection.BeginTransaction();
                command = _connection.CreateCommand();
                try
                {
                    command.CommandText = query;

                    // Adds one positional parameter for each entry in parameters.
                    foreach (var parameterName in parameters)
                    {
                        // Placeholder values only so the parameters exist; each row overwrites
                        // them before executing. Callers pass value types here, not names, so
                        // the parameters stay unnamed and bind to the "?" placeholders by position.
                        command.Parameters.AddWithValue(null, "");
                    }

                    foreach (var row in dataToWrite)
                    {
                        // Values bind by index: a row longer than the parameter list throws and
                        // rolls the batch back, while a shorter one leaves the previous row's
                        // values in the remaining slots.
                        for (int i = 0; i < row.Length; i++)
                        {
                            command.Parameters[i].Value = row[i];
                        }

                        command.ExecuteNonQuery();
                    }

                    if (dbTransaction != null)
                    {
                        dbTransaction.Commit();
                    }
                }
                finally
                {
                    if (command != null)
                    {
                        command.Dispose();
                    }

                    dbTransaction?.Dispose();
                }
            }
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Executing non-query");
            throw;
        }
    }

    public IRelationalDbStorageReader ExecuteQuery(string query)
    {
        try
        {
            // No lock is taken here, unlike in the write methods.
            var command = _connection.CreateCommand();
            command.CommandText = query;
            return new SqliteDataReaderAdapter(command.ExecuteReader());
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Executing non-query");
            throw;
        }
    }
}
