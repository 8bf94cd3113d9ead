/*
 * Invite state for the player, parsed from MiniJSON; every key except HasInvitedReward is
 * required.
 */
namespace Velrolia.CodyCross.Domain
{
    using System.Collections.Generic;
    using LiteDB;
    using MiniJSON;

    public class PlayerAppInvite
    {
        public PlayerAppInvite()
        {
            this.Active = false;
            this.PlayersAccepted = 0;
            this.HasInvitedReward = false;
            this.Url = string.Empty;
        }

        public PlayerAppInvite(Dictionary<string, object> json) : this()
        {
            this.Active = json["Active"].AsBoolean();
            this.PlayersAccepted = json["PlayersAccepted"].AsInt();
            // HasInvitedReward may be absent, in which case the default false from the
            // parameterless constructor remains.
            if (json.ContainsKey("HasInvitedReward"))
            {
                this.HasInvitedReward = json["HasInvitedReward"].AsBoolean();
            }
            // Url must exist, or the Dictionary indexer throws KeyNotFoundException.
            this.Url = json["Url"].AsString();
        }

        public bool Active { get; set; }
        public int PlayersAccepted { get; set; }
        public bool HasInvitedReward { get; set; }
        public string Url { get; set; }
    }
}
