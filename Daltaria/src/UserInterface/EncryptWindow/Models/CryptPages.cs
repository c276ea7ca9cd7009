
/*
 * Pages the encrypt window can show for sharing and sending.
 */
namespace Daltaria.UserInterface.EncryptWindow.Models
{
    public enum CryptPages
    {
        Share,
        ShareSuccess,
        Send,
        SendSuccess,
        PaidSend
    }
}
