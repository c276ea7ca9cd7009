
/*
 * Pages of the decrypt window: the decrypt form and success page.
 */
namespace Daltaria.UserInterface.DecryptWindow.Models
{
    public enum DecryptPages
    {
        Decrypt,
        Success
    }
}
