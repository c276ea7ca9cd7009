/*
 * Holds one public key string together with its Email and UUID.
 */
namespace Daltaria.UserInterface.EncryptWindow.DataTypes
{
	class PublicKey
	{
		public string Email { get; set; }

		public string UUID { get; set; }

		public string Key { get; set; }
	}
}
