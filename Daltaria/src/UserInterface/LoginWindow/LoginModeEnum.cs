/*
 * Modes in which the login window can run.
 */
namespace Daltaria.UserInterface.LoginWindow
{
    public enum LoginModeEnum
    {
        Standard,
        AdminUpdate,
        ReAuth
    }
}
