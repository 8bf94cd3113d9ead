/*
 * Read-only result saying whether the free-tokens placement button may be shown, whether it is on
 * cooldown, and when that cooldown ends.
 */
using System;

namespace Velrolia.CodyCross.Service.Model
{
    public class CanShowButtonForPlcmtFreeTokensResult
    {
        /// <summary>
        /// Values are set only here; private setters keep them fixed afterwards.
        /// </summary>
        public CanShowButtonForPlcmtFreeTokensResult(bool canSeePlacement, bool onCooldown, DateTime timeCooldownWillFinish)
        {
            CanSeePlacement = canSeePlacement;
            OnCooldown = onCooldown;
            TimeCooldownWillFinish = timeCooldownWillFinish;
        }
                
        public bool CanSeePlacement { get; private set; }
        public bool OnCooldown { get; private set; }
        public DateTime TimeCooldownWillFinish { get; private set; }
    }
}
