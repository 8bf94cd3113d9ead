/*
 * LiteDB record of a Facebook user's id, first and last name and picture URL, all defaulting to
 * empty strings, with Id as the stored key.
 */
using LiteDB;

namespace Velrolia.CodyCross.Domain
{
    public class FacebookUser
    {
        public FacebookUser()
        {
            Id = string.Empty;
            FirstName = string.Empty;
            LastName = string.Empty;
            ProfilePictureUrl = string.Empty;
        }

        [BsonId]
        public string Id { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string ProfilePictureUrl { get; set; }
    }
}
