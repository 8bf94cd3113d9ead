/*
 * Merges two sources into one friend record: the game JSON supplies FacebookId and Progresso, and
 * the Facebook object supplies the name and picture URL. Stored in LiteDB keyed by FacebookId.
 */
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;
using Velrolia.MiniJSON;
using LiteDB;

namespace Velrolia.CodyCross.Domain
{
    public class FacebookFriend
    {
        public FacebookFriend()
        {
            FacebookId = string.Empty; 
            Name = string.Empty;
            UserPictureURL = string.Empty;          
            Progresso = new Progresso();
        }

        public FacebookFriend(Dictionary<string, object> json, Dictionary<string, object> fbObj) : this()
        {
            FacebookId = json["FacebookId"].AsString();
            Progresso = new Progresso(json["Progresso"].AsDictionary());
            UserPictureURL = string.Empty;
            // The "picture" key is required, but "data" and "url" are optional; if either is
            // missing, UserPictureURL stays empty.
            var pict = fbObj["picture"].AsDictionary();
            if(pict.ContainsKey("data" ))
            {
                var pictData = pict["data"].AsDictionary();
                if (pictData.ContainsKey("url"))
                {
                    // A direct cast, so a non-string url throws InvalidCastException.
                    this.UserPictureURL = (string)pictData["url"];
                }
            }       
            // The "name" key is required and is cast the same way.
            Name = (string)fbObj["name"];
        }

        [BsonId]
        public string FacebookId { get; set; }   

        public string UserPictureURL { get; set; }

        public string Name { get; set; }
        
        public Progresso Progresso { get; set; }
    }
}
