/*
 * Carries a player's refreshed coin and subscription state from a server reply: coins, next
 * reward, daily reward amount, buyer flag, subscription expiration and free-trial availability.
 * The JSON constructor requires all six keys. AchievementService builds one from the Player part
 * of a claim reply and passes it to PlayerService.RefreshPlayer.
 */
using System.Collections.Generic;
using Velrolia.MiniJSON;

namespace Velrolia.CodyCross.Model
{
	public class PlayerRefresh
	{
		public int NextReward { get; set; }
		public int DailyRewardAmount { get; set; }
		public int Coins { get; set; }
		public bool Buyer { get; set; }
        public int SubscriptionExpiration { get; set; }
        public bool SubscriptionFreeTrialAvailable { get; set; }

		public PlayerRefresh(){
			NextReward = 0;
			DailyRewardAmount = 0;
			Coins = 0;
            Buyer = false;
            SubscriptionExpiration = 0;
            SubscriptionFreeTrialAvailable = false;
        }

		public PlayerRefresh (Dictionary<string, object> json) : this()
		{
			NextReward = json["NextReward"].AsInt();
			DailyRewardAmount = json["DailyRewardAmount"].AsInt();
			Coins = json["Coins"].AsInt();
            Buyer = json["Buyer"].AsBoolean();
            SubscriptionExpiration = json["SubscriptionExpiration"].AsInt();
            SubscriptionFreeTrialAvailable = json["SubscriptionFreeTrialAvailable"].AsBoolean();
        }
	}
}
