using Velrolia.CodyCross.Domain;
using System;
using System.Collections.Generic;

namespace Velrolia.CodyCross.DataMapper
{
    /// <summary>
    /// Owns one Database for its lifetime; repositories built from it share that database, and
    /// Dispose closes it.
    /// </summary>
    public class Session : IDisposable
    {
        public Session()
        {
            Database = new Database();
        }

        public Database Database { get; private set; }

        public Transaction BeginTransaction()
        {
            return new Transaction(Database);
        }

        public void Save<T>(T o) where T : new()
        {
            Database.Save(o);
        }

        /// <summary>
        /// Saves each item one at a time; wrap the call in a Transaction so a failure partway does
        /// not leave only some saved.
        /// </summary>
        public void SaveAll<T>(IEnumerable<T> os) where T : new()
        {
            foreach(var o in os)
            {
                Database.Save(o);
            }
        }

        public void DeleteAll<T>() where T : new()
        {
            Database.DeleteAll<T>();
        }

        public void Delete<T>(Guid id) where T : new()
        {
            Database.Delete<T>(id);
        }

        public void Dispose()
        {
            Database.Dispose();
        }
    }

    /// <summary>
    /// Starts a LiteDB transaction as soon as it is constructed. Until it ends, other Sessions
    /// write on this thread inside it.
    /// </summary>
    public class Transaction : IDisposable
    {
        public Transaction(Database db)
        {
            LiteDatabase = db.LiteDatabase;
            LiteDatabase.BeginTrans();
        }

        public LiteDB.LiteDatabase LiteDatabase { get; private set; }

        /// <summary>
        /// Is true only after Commit has succeeded, not merely once the transaction is finished.
        /// </summary>
        public bool Complete { get; private set; }

        public void Commit()
        {
            Complete = LiteDatabase.Commit();
        }

        public void Rollback()
        {
            LiteDatabase.Rollback();
        }

        /// <summary>
        /// Rolls back whatever Commit did not write, whether or not Commit or Rollback was called.
        /// </summary>
        public void Dispose()
        {
            if (!Complete) LiteDatabase.Rollback();
        }
    }
}
