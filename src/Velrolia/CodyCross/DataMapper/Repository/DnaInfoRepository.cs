/*
 * A repository visible only inside its assembly, since the class has no access modifier. It reads
 * DnaInfo documents from the session's database, either all of them copied into a List or one
 * looked up by its Guid id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velrolia.CodyCross.Domain;
using LiteDB;

namespace Velrolia.CodyCross.DataMapper.Repository
{
    class DnaInfoRepository
    {
        public DnaInfoRepository(Session session)
        {
            Collection = session.Database.GetCollection<DnaInfo>();
        }
        
         private ILiteCollection<DnaInfo> Collection { get; set; }

         public List<DnaInfo> FindAll()
         {
             return Collection.FindAll().ToList();
         }

        /// <summary>
        /// An id that matches no document gives the type's default.
        /// </summary>
        public DnaInfo FindById(Guid puzzleId)
        {
            return Collection.FindById(puzzleId);
        }



    }
}
