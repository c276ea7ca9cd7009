/*
 * Wallet reply with personal and company balance, blocked amount, message cost and reward, all
 * integers that are zero when absent.
 */
namespace API.Responses
{
    public class APIWalletStatusResponse : APIBaseResponse
    {
        public int PersonalBalance { get; set; } = 0;

        public int PersonalBlocked { get; set; } = 0;

        public int PersonalMsgCost { get; set; } = 0;

        public int PersonalMsgReward { get; set; } = 0;

        /// <summary>
        /// Defaults to false when the JSON omits it, like the zeroed amounts.
        /// </summary>
        public bool CompanyAccess { get; set; } = false;

        public int CompanyBalance { get; set; } = 0;

        public int CompanyBlocked { get; set; } = 0;

        public int CompanyMsgCost { get; set; } = 0;

        public int CompanyMsgReward { get; set; } = 0;
    }
}
