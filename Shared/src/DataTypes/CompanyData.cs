/*
 * Plain holder for a company's name, subscription tier, expiry string and recording flag.
 */
using Shared.Enums;

namespace Shared.DataTypes
{
    public class CompanyData
    {
        public string Name { get; set; }
        public Subscription SubscriptionType { get; set; }
        public string SubscriptionExpire { get; set; }
        public bool IsRecording { get; set; }
    }
}
