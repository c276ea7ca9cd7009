using System;
using System.Threading.Tasks;

namespace Services.Wallet
{
    public static class WalletService
    {
        /// <summary>
        /// The context is returned even when initialisation fails; the bool tells whether its
        /// values were loaded.
        /// </summary>
        public static async Task<Tuple<bool, WalletContext>> CreateNewWalletContext()
        {
            var waleltContext = new WalletContext();

            return await waleltContext.Initialize()
                ? new Tuple<bool, WalletContext>(true, waleltContext)
                : new Tuple<bool, WalletContext>(false, waleltContext);
        }
    }
}
