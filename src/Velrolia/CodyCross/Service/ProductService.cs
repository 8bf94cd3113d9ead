/*
 * Keeps a local copy of the product catalogue in step with the server and reads it back.
 * UpdateProducts posts the player's token and current locale to the product list action, and on an
 * OK response replaces every stored Product inside one transaction. List, ListTokens and
 * CheckLocal each open their own Session and read from that store, so they see whatever the last
 * successful update saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velrolia.CodyCross.Domain;
using Velrolia.CodyCross.DataMapper;
using UnityEngine;
using Velrolia.CodyCross.Model;
using Velrolia.CodyCross.DataMapper.Repository;
using LiteDB;

namespace Velrolia.CodyCross.Service
{
    public class ProductService : BaseService
    {
        private static String CONTROLLER = "product";
        private static String ACTION_LIST = CONTROLLER + "/list";

        public static List<Product> List()
        {
            List<Product> listaProdutos;
            using (Session s = new Session())
            {
                ProductRepository repository = new ProductRepository(s);
                listaProdutos = repository.FindAll();
            }
            return listaProdutos;
        }

		public static List<Product> ListTokens()
		{
			List<Product> listaProdutos;
			using (Session s = new Session())
			{
				ProductRepository repository = new ProductRepository(s);
				// The filter runs in memory after loading every product, keeping only identifiers
				// that begin with "codycross.tokens.pack", so "codycross.tokens.pack1" matches and
				// "codycross.coins" does not.
				listaProdutos = repository.FindAll().Where(x => x.Identificador.StartsWith ("codycross.tokens.pack")).ToList();
			}
			return listaProdutos;
		}

        public static void DeleteAllProducts()
        {
            DeleteAll<Product>();
        }

        public static void UpdateProducts(Action<bool> callback = null)
        {
            Player player = PlayerService.GetPlayer();
            // With no player, the method returns before posting, and the callback is not invoked
            // at all.
            if (player == null)
            {
                return;
            }
            WWWForm wwwForm = new WWWForm();
            wwwForm.AddField("token", player.Token.ToString());
            wwwForm.AddField("androidLang", LanguageService.GetLanguage().Locale);
            Post(ACTION_LIST, wwwForm, (response) =>
            {
                if (response != null && response.Ok)
                {
                    // Each parsed record becomes one Product, so the list holds as many products
                    // as the response has records.
                    List<Product> listaProdutos = ParseRecords(response).Select(x => new Product(x)).ToList();
                    using (Session s = new Session())
                    using (Transaction tx = s.BeginTransaction())
                    {
                        // Deleting before saving, in the same transaction, replaces the catalogue
                        // rather than merging it, so products the server no longer sends are
                        // dropped.
                        s.DeleteAll<Product>();
                        s.SaveAll(listaProdutos);
                        tx.Commit();
                    }
                    if (callback != null)
                    {
                        callback(true);
                    }
                }
                else if (callback != null) {
                    callback(false);
                }
            });
        }

        public static Boolean CheckLocal ()
		{
			IEnumerable<Product> listaProdutos;
			using (Session s = new Session())
			{
				ProductRepository repository = new ProductRepository(s);
				listaProdutos = repository.FindAll();
			}
			// True only when at least one product is stored; an empty or null result counts as no
			// local data.
			if(listaProdutos == null || listaProdutos.Count() == 0)
			{
				return false;
			}
			return true;
		}
    }
}
