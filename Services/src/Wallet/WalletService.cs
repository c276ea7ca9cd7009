/*
 * Creates a wallet context and loads its first status. The flag is Initialize's result, and the
 * context comes back either way, so callers must check the flag.
 */
using System;
using System.Threading.Tasks;

namespace Services.Wallet
{
    public static class WalletService
    {
        public static async Task<Tuple<bool, WalletContext>> CreateNewWalletContext()
        {
            var walletContext = new WalletContext();

            return await walletContext.Initialize()
                ? new Tuple<bool, WalletContext>(true, walletContext)
                : new Tuple<bool, WalletContext>(false, walletContext);
        }
    }
}
