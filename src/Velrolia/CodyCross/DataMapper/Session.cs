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
    /// Starts a LiteDB transaction as soon as it is constructed.
    /// </summary>
    public class Transaction : IDisposable
    {
        public Transaction(Database db)
        {
            LiteTransaction = db.LiteDatabase.BeginTrans();
        }

        public LiteDB.LiteTransaction LiteTransaction { get; private set; }

        /// <summary>
        /// Is true only after Commit has succeeded, not merely once the transaction is finished.
        /// </summary>
        public bool Complete
        {
            get
            {
                return LiteTransaction.State == LiteDB.TransactionState.Commited;
            }
        }

        public void Commit()
        {
            LiteTransaction.Commit();
        }

        public void Rollback()
        {
            LiteTransaction.Rollback();
        }

        /// <summary>
        /// Disposes the underlying LiteDB transaction whether or not Commit or Rollback was called.
        /// </summary>
        public void Dispose()
        {
            LiteTransaction.Dispose();
        }
    }
}
