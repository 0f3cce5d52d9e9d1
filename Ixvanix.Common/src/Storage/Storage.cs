/*
 * Contracts for two kinds of storage: named document databases whose typed collections are
 * addressed by string id, and a SQL store that runs statements and hands back rows through a
 * disposable reader read column by column.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Ixvanix.Common.Storage
{
    /// <summary>
    /// Opens and drops named document databases.
    /// </summary>
    public interface IStorageService
    {
        /// <summary>
        /// The default name "main" is the same value as Constants.ApplicationDatabase.
        /// </summary>
        IDatabase GetDatabase(string name = "main");

        void DropDatabase(string name = "main");
    }

    /// <summary>
    /// A document database; collections are named after the type unless a name is given.
    /// </summary>
    public interface IDatabase : IDisposable
    {
        IDatabaseCollection<T> GetCollection<T>();

        IDatabaseCollection<T> GetCollection<T>(string name);

        void DropCollection(string name);

        /// <summary>
        /// Names the member of T that serves as its id, given as an expression such as x =&gt;
        /// x.Id.
        /// </summary>
        void ConfigureEntityId<T, TKey>(Expression<Func<T, TKey>> id);
    }

    public interface IDatabaseCollection<T>
    {
        List<T> FindAll();

        T FindById(string id);

        void Insert(T item);

        void Update(T item);

        void Upsert(T item);

        void Delete(string id);
    }

    /// <summary>
    /// A relational (SQL) store.
    /// </summary>
    public interface IRelationalDbStorageService
    {
        void Connect();

        void ExecuteNonQuery(string query, bool useTransaction = false);

        void ExecuteNonQueryWithParameters(string query, string[] parameters, List<object[]> dataToWrite);

        /// <summary>
        /// The caller owns the returned reader and must dispose it; ReadNext moves to the next row
        /// and the getters read a column of that row by index.
        /// </summary>
        IRelationalDbStorageReader ExecuteQuery(string query);
    }

    public interface IRelationalDbStorageReader : IDisposable
    {
        bool ReadNext();

        string GetString(int i);

        int GetInt(int i);

        decimal GetDecimal(int i);

        long GetLong(int i);

        double GetDouble(int i);
    }
}
