/*
 * Looks up and removes AssetBundleCache documents by their string key in the session's database.
 * FindById returns the type's default when the key is absent.
 */
namespace Velrolia.CodyCross.DataMapper.Repository
{
	using Domain;
	using LiteDB;

	public class AssetBundleRepository
	{
		private ILiteCollection<AssetBundleCache> Collection { get; set; }

		public AssetBundleRepository(Session session)
		{
			this.Collection = session.Database.GetCollection<AssetBundleCache>();
		}

		public AssetBundleCache FindById(string key)
		{
			return this.Collection.FindById(key);
		}

		public void Delete(string key)
		{
			this.Collection.Delete(key);
		}
	}
}
