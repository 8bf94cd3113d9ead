using System;
using Velrolia.CodyCross.Service;
using LiteDB;

namespace Velrolia.CodyCross.DataMapper
{
    /// <summary>
    /// Opens the database on construction; the caller owns it and must dispose it. All Databases of
    /// one file share one open engine for the life of the process, as Sessions open one each, some
    /// inside another, on worker threads, or read what another returned after it closed.
    /// </summary>
    public class Database : IDisposable
    {
        // Keeps empty strings as they are, so a loaded object has "" where it had "".
        private static readonly BsonMapper Mapper = new BsonMapper { EmptyStringToNull = false };

        public Database()
        {                 
            var path = string.Format("{0}/{1}", BaseService.APLICATION_PERSISTENT_DATA_PATH, BaseService.DATABASE_NAME);
            lock (Engines)
            {
                if (!Engines.TryGetValue(path, out LiteDB.LiteDatabase engine))
                {
                    Engines[path] = engine = new LiteDB.LiteDatabase(path, Mapper);
                    // Closed when the process ends, which writes out what is still queued.
                    AppDomain.CurrentDomain.ProcessExit += (sender, args) => engine.Dispose();
                }
                LiteDatabase = engine;
            }
        }
        private static readonly System.Collections.Generic.Dictionary<string, LiteDB.LiteDatabase> Engines = new System.Collections.Generic.Dictionary<string, LiteDB.LiteDatabase>();
        public LiteDB.LiteDatabase LiteDatabase { get; private set; }
        
        /// <summary>
        /// Each type is stored in a collection named after its class name, so renaming a class
        /// leaves its old data in a collection nothing reads.
        /// </summary>
        public ILiteCollection<T> GetCollection<T>() where T:new()
        {
            return LiteDatabase.GetCollection<T>(typeof (T).Name);
        }
        
        public void Save<T>(T o) where T:new()
        {
            ILiteCollection<T> col = GetCollection<T>();
            // Upsert: Update returns false when no document has the id, and then the object is
            // inserted.
            if (!col.Update(o)) col.Insert(o);
        }

        public void DeleteAll<T>() where T : new()
        {
            ILiteCollection<T> col = GetCollection<T>();
            col.DeleteAll();
        }
        
        public void Delete<T>(Guid id) where T : new()
        {
            ILiteCollection<T> col = GetCollection<T>();
            col.Delete(id);
        }

        /// <summary>
        /// The shared engine stays open for the next Database of the file.
        /// </summary>
        public void Dispose()
        {            
        }

        /// <summary>
        /// Rolling back only disposes the Database.
        /// </summary>
        public void Rollback()
        {
            Dispose();
        }
    }
}
