/*
 * Returns true when no re-authentication is needed; otherwise shows LoginWindow.ReAuth and returns
 * its result.
 */
namespace Daltaria.UserInterface
{
    using System.Windows;
    using API.Connection;
    using LoginWindow;
    using Daltaria.Common;

    internal static class Permissions
    {
        public static bool CheckPermission()
        {
            return !ConnectionStatus.NeedAuthentication || LoginWindow.LoginWindow.ReAuth();
        }
    }
}
