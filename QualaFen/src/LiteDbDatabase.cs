using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Ixvanix.Common.Storage;
using LiteDB;

/// <summary>
/// IDatabase over one LiteDB database; a collection is named after its type unless a name is
/// given. Disposing closes the database.
/// </summary>
public sealed class LiteDbDatabase(LiteDatabase database) : Ixvanix.Common.Storage.IDatabase
{
    /// <summary>
    /// Without a name, LiteDB names the collection after the type T.
    /// </summary>
    public IDatabaseCollection<T> GetCollection<T>() => new Collection<T>(database.GetCollection<T>());

    public IDatabaseCollection<T> GetCollection<T>(string name) => new Collection<T>(database.GetCollection<T>(name));

    public void DropCollection(string name) => database.DropCollection(name);

    public void ConfigureEntityId<T, TKey>(Expression<Func<T, TKey>> id) => database.Mapper.Entity<T>().Id(id);

    public void Dispose() => database.Dispose();

    private sealed class Collection<T>(ILiteCollection<T> collection) : IDatabaseCollection<T>
    {
        /// <summary>
        /// Reads every document into a list at once.
        /// </summary>
        public List<T> FindAll() => collection.FindAll().ToList();

        public T FindById(string id) => collection.FindById(id);

        public void Insert(T item) => collection.Insert(item);

        public void Update(T item) => collection.Update(item);

        /// <summary>
        /// Inserts when no document has the item's id; otherwise replaces that document.
        /// </summary>
        public void Upsert(T item) => collection.Upsert(item);

        public void Delete(string id) => collection.Delete(id);
    }
}
