/*
 * Appends timestamped lines to a daily file under local app data, named
 * daltaria-yyyy-MM-dd-log.txt from local time. The directory is created on first use only, and
 * each write retries on I/O errors. It also holds helpers that mask values of sensitive keys in
 * JSON text and in form-style key=value lists.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Daltaria
{
    public class Log
    {
        public const string FileNamePattern = "daltaria-????-??-??-log.txt";
        /// <summary>
        /// Once true, the directory is not checked again for the rest of the process, so a folder
        /// removed later is not recreated.
        /// </summary>
        private static bool PathChecked { get; set; } = false;

        public static string Path
        {
            get
            {
                string appData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

                System.Text.StringBuilder s = new System.Text.StringBuilder();
                s.Append(appData);
                s.Append("\\daltaria\\");

                string path = s.ToString();
                CreateDirectory(path);

                return path;
            }
        }

        private static void CreateDirectory(string path)
        {
            if (PathChecked) return;

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            PathChecked = true;
        }

        public static string FileName
        {
            get
            {
                System.Text.StringBuilder s = new System.Text.StringBuilder();
                s.Append(Path);
                s.Append("daltaria-");
                s.Append(DateTime.Now.ToString("yyyy-MM-dd"));
                s.Append("-log.txt");

                return s.ToString();
            }
        }

        private static string[] GetAnonymizedWords()
        {
            return new string[]
            {
                "password",
                "token",
                "keys[personal][private]",
                "keys[company][private]",
                "installAuthToken",
                "userAuthToken",
                "private",
                "Salt",
                "CipherText",
                "MAC",
                "logContent",
                "crashData",
                "messageTextBody",
                "messageHtmlBody",
                "sessionToken"
            };
        }

        /// <summary>
        /// Case-insensitive; turns `"password":"secret"` into `"password":(...)`. The lazy match
        /// stops at the first quote not preceded by a backslash, and a value must have at least two
        /// characters to match.
        /// </summary>
        private static string Anonymize(string text)
        {
            var fields = GetAnonymizedWords();

            foreach (var field in fields)
            {
                //replace value from {"field": "value"}
                text = Regex.Replace(text,
                                       "\"" + Regex.Escape(field) + "\":\".+?[^\\\\]\"",
                                       "\"" + field + "\":(...)",
                                       RegexOptions.IgnoreCase);
            }

            return text;
        }

        private static string AnonymizeDictionary(Dictionary<string, string> fields)
        {
            var anonymizedWords = GetAnonymizedWords();
            var dictionary = new List<string>();

            foreach (var field in fields)
            {
                // Exact, case-sensitive key match, unlike the JSON masking; output is joined as
                // `key=value&key=(...)`.
                var replacement = anonymizedWords.FirstOrDefault(x => x == field.Key);
                if (replacement != null)
                {
                    dictionary.Add(field.Key + "=" + "(...)");
                }
                else
                {
                    dictionary.Add(field.Key + "=" + field.Value);
                }
            }

            return String.Join("&", dictionary);
        }

        public static void File(string format, params object[] arguments)
        {
            var now = $"[{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")}] ";
            string message = null;

            try
            {
                // A format string whose placeholders don't match the arguments still logs a line,
                // holding the error message instead of the text.
                message = now + String.Format(format, arguments);
            }
            catch (FormatException e)
            {
                message = now + $"[System.FormatException: {e.Message}]";
            }

            // Up to six attempts (i from 0 to 5) without delay; if all fail with `IOException` the
            // line is dropped, while other exceptions reach the caller.
            for (int i = 0; i <= 5; i++)
            {
                try
                {
                    System.IO.File.AppendAllText(FileName, message + Environment.NewLine);
                    return;
                }
                catch (IOException)
                {
                    continue;
                }
            }
        }
    }
}
