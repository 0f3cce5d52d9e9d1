/*
 * Hands out LiteDB-backed IDatabase instances, one per name, each stored as name.db under the
 * application data directory. Opened instances are cached in a dictionary, so repeated GetDatabase
 * calls for a name share one instance. Both public methods take the same lock, so opening and
 * dropping databases never interleave within one service.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Ixvanix.Common;
using Ixvanix.Common.Storage;
using LiteDB;
using IDatabase = Ixvanix.Common.Storage.IDatabase;

public sealed class LiteDbStorageService : IStorageService
{
    private readonly string _dataDir;
    /// <summary>
    /// Keyed by database name, and read and written only inside _lock.
    /// </summary>
    private readonly Dictionary<string, IDatabase> _databases;
    private readonly object _lock = new();

    public LiteDbStorageService(IAppInfoService appInfo)
    {
        _dataDir = appInfo.DataDir;
        _databases = new Dictionary<string, IDatabase>();

        // Configures the process-wide BsonMapper so that SettingsBase.Id is the document id, with
        // auto-generation turned on.
        BsonMapper.Global.Entity<Ixvanix.Models.Models.SettingsBase>().Id(x => x.Id, true);
    }

    public IDatabase GetDatabase(string name = "user")
    {
        lock (_lock)
        {
            if (_databases.TryGetValue(name, out var database))
            {
                return database;
            }

            // With the default name this resolves to DataDir/user.db. A name containing a path
            // separator puts the file in a subfolder, which is why the directory is created first.
            var path = Path.Combine(_dataDir, name + ".db");
            var dirPath = Path.GetDirectoryName(path);
            if (!Directory.Exists(dirPath))
            {
                Directory.CreateDirectory(dirPath ?? throw new Exception("dirPath cannot be null"));
            }

            // Connection=shared makes LiteDB open the file per operation, so other LiteDatabase
            // instances or processes can use the same file.
            var instance = new LiteDbDatabase(new LiteDatabase($@"Filename={path};Connection=shared"));
            _databases[name] = instance;

            return instance;
        }
    }

    public void DropDatabase(string name = "user")
    {
        lock (_lock)
        {
            var path = Path.Combine(_dataDir, name + ".db");

            if (File.Exists(path))
            {
                // After the file is deleted and the name leaves the cache, the next GetDatabase
                // for this name opens a fresh, empty database.
                File.Delete(path);
            }

            if (_databases.ContainsKey(name))
            {
                _databases.Remove(name);
            }
        }
    }
}
