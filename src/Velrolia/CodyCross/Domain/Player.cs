/*
 * Local copy of the player account: ids, coins, daily reward timing and subscription state. The
 * server sends the next reward and the subscription end as seconds remaining, and these are turned
 * into absolute local DateTimes at parse or Refresh time. Later checks such as IsSubscriber then
 * compare against DateTime.Now alone. Refresh replaces the changing fields, AjustarSaldo debits
 * coins locally, and UltimoRefreshEraAssinante records whether a refresh saw an active
 * subscription.
 */
namespace Velrolia.CodyCross.Domain
{
    using System;
    using System.Collections.Generic;
    using LiteDB;
    using MiniJSON;

    public class Player
    {
        public Player()
        {
            this.Id = Guid.Empty;
            this.Token = Guid.Empty;
            this.FacebookId = string.Empty;
            this.NextReward = 0;
            // MinValue makes an unparsed player count as a non-subscriber, with its reward date
            // already past.
            this.NextRewardDate = DateTime.MinValue;
            this.DailyRewardAmount = 0;
            this.Coins = 0;
            this.SubscriptionExpiration = 0;
            this.SubscriptionExpirationDate = DateTime.MinValue;
            this.SubscriptionFreeTrialAvailable = false;
            
            this.UltimoRefreshEraAssinante = false;
        }

        public Player(Dictionary<string, object> json) : this()
        {
            this.Id = json["Id"].AsGuid();
            this.Token = json["Token"].AsGuid();
            this.FacebookId = json["FacebookId"].AsString();
            this.NextReward = json["NextReward"].AsInt();
            // Relative to parse time: a NextReward of 120 gives a date two minutes after this
            // constructor runs.
            this.NextRewardDate = DateTime.Now.AddSeconds(this.NextReward);
            this.DailyRewardAmount = json["DailyRewardAmount"].AsInt();
            this.Coins = json["Coins"].AsInt();
            this.SubscriptionExpiration = json["SubscriptionExpiration"].AsInt();
            this.SubscriptionExpirationDate = DateTime.Now.AddSeconds(this.SubscriptionExpiration);
            this.SubscriptionFreeTrialAvailable = json["SubscriptionFreeTrialAvailable"].AsBoolean();
        }

        public Guid Id { get; set; }
        public Guid Token { get; set; }
        public string FacebookId { get; set; }
        public int NextReward { get; set; }
        public DateTime NextRewardDate { get; set; }
        public int DailyRewardAmount { get; set; }
        public int Coins { get; set; }
        public int SubscriptionExpiration { get; set; }
        public DateTime SubscriptionExpirationDate { get; set; }
        public bool SubscriptionFreeTrialAvailable { get; set; }
        public bool UltimoRefreshEraAssinante { get; set; }

        public void Refresh(
            int coins,
            bool buyer,
            int nextReward,
            int dailyRewardAmount,
            int subscriptionExpiration,
            bool subscriptionFreeTrialAvailable)
        {
            this.Coins = coins;
            this.NextReward = nextReward;
            this.NextRewardDate = DateTime.Now.AddSeconds(nextReward);
            this.DailyRewardAmount = dailyRewardAmount;

            this.SubscriptionExpiration = subscriptionExpiration;
            this.SubscriptionExpirationDate = DateTime.Now.AddSeconds(this.SubscriptionExpiration);
            this.SubscriptionFreeTrialAvailable = subscriptionFreeTrialAvailable;
            
            // Sticky flag: once a refresh sees an active subscription, it stays true on later
            // refreshes even after expiry, until SetUltimoRefreshEraAssinante clears it or
            // UpdateSubscription recomputes it.
            this.UltimoRefreshEraAssinante = this.UltimoRefreshEraAssinante || DateTime.Now <= this.SubscriptionExpirationDate;
        }

        public void AjustarSaldo(int debit)
        {
            // A negative debit adds coins; a debit larger than the balance, such as 30 against 20,
            // leaves 0 instead of -10.
            this.Coins -= debit;
            if (this.Coins < 0)
            {
                this.Coins = 0;
            }
        }

        public void FacebookLogout()
        {
            this.FacebookId = string.Empty;
        }

        public bool IsFacebookConnected()
        {
            return !string.IsNullOrEmpty(this.FacebookId);
        }

        public bool IsSubscriber()
        {
            // Inclusive comparison against the stored absolute date; an expiration of 0 seconds
            // puts that date at the moment of parsing, so the player stops counting as a
            // subscriber right after.
            return DateTime.Now <= this.SubscriptionExpirationDate;
        }

        public bool IsFreeTrialAvailable()
        {
            return this.SubscriptionFreeTrialAvailable;
        }

        public void SetUltimoRefreshEraAssinante() {
            this.UltimoRefreshEraAssinante = false;
        }
        
        public void UpdateSubscription() {
            this.UltimoRefreshEraAssinante = DateTime.Now <= this.SubscriptionExpirationDate;
        }
    }
}
