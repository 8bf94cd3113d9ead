/*
 * Records an ad reward waiting to be claimed: an id, a reward type and a coin amount. The
 * two-argument constructor chains to the default one, so every instance gets a fresh Guid and only
 * then takes the given type and coin count.
 */
using System;

namespace Velrolia.CodyCross.Domain
{
    public class ScheduledClaimAdReward
    {
        /// <summary>
        /// The explicit numbers fix each member's stored integer value regardless of declaration
        /// order.
        /// </summary>
        public enum ClaimRewardType
        {
            PUZZLE_FINISH = 0,
            GOOGLER = 1,
            DDR = 2,
            FREE_TOKENS = 3,
        }

        public Guid Id { get; set; }
        public ClaimRewardType Type { get; set; }
        public int NumberOfCoins { get; set; }

        public ScheduledClaimAdReward()
        {
            Id = Guid.NewGuid();
            Type = ClaimRewardType.PUZZLE_FINISH;
            NumberOfCoins = 0;
        }

        public ScheduledClaimAdReward(ClaimRewardType type, int numberOfCoins):this()
        {
            Type = type;
            NumberOfCoins = numberOfCoins;
        }
    }
}
