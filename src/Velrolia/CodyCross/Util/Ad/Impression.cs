/*
 * Groups the ad units configured for one impression; the wrapper tries them in list order.
 */
using System.Collections.Generic;


namespace Velrolia.CodyCross.Util.Ad
{
    public class Impression
    {
        public Impression(List<AdUnit> adUnits)
        {
            AdUnits = adUnits;
        }

        public List<AdUnit> AdUnits { get; private set; }
    }
}
