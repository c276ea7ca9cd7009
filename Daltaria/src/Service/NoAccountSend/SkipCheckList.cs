/*
 * Process-wide list of email addresses kept free of duplicates by an exact, case-sensitive
 * Contains check. GetSkipList returns the live list itself, so changes by callers affect every
 * other caller.
 */
namespace Daltaria.Service.NoAccountSend
{
    using System.Collections.Generic;

    internal static class SkipCheckList
    {
        private static List<string> SkipList = new List<string>();

        public static void AddUser(string user_email)
        {
            if (!SkipList.Contains(user_email))
            {
                SkipList.Add(user_email);
            }
        }

        public static void AddUsers(List<string> users_emails)
        {
            foreach (var e in users_emails)
            {
                AddUser(e);
            }
        }

        public static List<string> GetSkipList()
        {
            return SkipList;
        }
    }
}
