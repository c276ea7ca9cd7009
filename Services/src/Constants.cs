/*
 * Shared constants: PBKDF2 key lengths and iteration counts, and the per-user folders where unit
 * and item storage keep their files.
 */
using System;

namespace Services
{
    class Constants
    {
        public const int PBKDF2_LOGIN_KEY_LENGTH = 64;
        public const int PBKDF2_LOGIN_ITERATIONS = 10;

        public const int PBKDF2_LOCAL_KEY_LENGTH = 32;
        public const int PBKDF2_LOCAL_ITERATIONS = 210000;

        /// <summary>
        /// Rebuilt on each read; the trailing slash lets callers append subfolders directly.
        /// </summary>
        public static string UNIT_STORAGE_SERVICE_LOCATION => System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "/daltaria/services/unit_st/";
        public static string ITEM_STORAGE_SERVICE_LOCATION => System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "/daltaria/services/item_st/";
    }
}
