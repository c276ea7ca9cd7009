/*
 * Distinguishes personal from company wallets, numbered from one.
 */
namespace Services.Wallet
{
	enum WalletTypeEnum
	{
		Personal = 1,
		/// <summary>
		/// Takes the value 2.
		/// </summary>
		Company
	}
}
