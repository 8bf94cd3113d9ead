using System;
using Velrolia.CodyCross.Service;
using LiteDB;

namespace Velrolia.CodyCross.DataMapper
{
    /// <summary>
    /// Opens the database file on construction; the caller owns it and must dispose it.
    /// </summary>
    public class Database : IDisposable
    {
        public Database()
        {                 
            var path = string.Format("{0}/{1}", BaseService.APLICATION_PERSISTENT_DATA_PATH, BaseService.DATABASE_NAME);
            LiteDatabase = new LiteDB.LiteDatabase(path);
        }
        public LiteDB.LiteDatabase LiteDatabase { get; private set; }
        public LiteTransaction LiteTransaction { get; private set; }
        
        /// <summary>
        /// Each type is stored in a collection named after its class name, so renaming a class
        /// leaves its old data in a collection nothing reads.
        /// </summary>
        public LiteCollection<T> GetCollection<T>() where T:new()
        {
            return LiteDatabase.GetCollection<T>(typeof (T).Name);
        }
        
        public void Save<T>(T o) where T:new()
        {
            LiteCollection<T> col = GetCollection<T>();
            // Upsert: Update returns false when no document has the id, and then the object is
            // inserted.
            if (!col.Update(o)) col.Insert(o);
        }

        public void DeleteAll<T>() where T : new()
        {
            LiteCollection<T> col = GetCollection<T>();
            col.Delete(Query.All());
        }
        
        public void Delete<T>(Guid id) where T : new()
        {
            LiteCollection<T> col = GetCollection<T>();
            col.Delete(id);
        }

        public void Dispose()
        {            
            LiteDatabase.Dispose();        
        }

        /// <summary>
        /// Rolling back only closes the database.
        /// </summary>
        public void Rollback()
        {
            Dispose();
        }
    }
}
