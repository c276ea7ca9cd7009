/*
 * Remembers the user's password on this machine for a chosen span of time. Save turns the
 * password's UTF-8 bytes into a protected blob and wraps it, with an expiry and the chosen option,
 * in LocalPasswordStruct. That struct is serialized to JSON and stored in
 * Config.Property.Password. Has and Load read it back, and an entry found expired or not
 * decryptable is erased through Forget. The stored value is JSON holding, in Pwd, a second JSON
 * string for the protected data, so the two layers are parsed one after the other.
 */
using Newtonsoft.Json;
using Services.Crypto;
using System;
using System.Security;
using System.Security.Cryptography;
using System.Text;


namespace Daltaria
{
    /// <summary>
    /// Shape of the stored JSON; Pwd holds serialized protected data, not the plain password.
    /// </summary>
    public class LocalPasswordStruct
    {
        public DateTime ExpireDate { get; set; }
        public PasswordRememberOptions Option { get; set; }
        public string Pwd { get; set; }

        public LocalPasswordStruct()
        {

        }
    }

    public class LocalPassword
    {
        public PasswordBase Password { get; set; }

        public LocalPassword()
        {
            Password = new PasswordBase();
        }

        public LocalPassword(SecureString password) : this()
        {
            Password.Secure = password;
        }

        // save/load/has

        static private DateTime GetExpireDate(PasswordRememberOptions time)
        {
            // Times count from the call, so saving at 10:00 with Hour2 gives an expiry of 12:00;
            // an enum value without a case throws.
            switch (time)
            {
                case PasswordRememberOptions.Dont: return DateTime.Now;
                case PasswordRememberOptions.Min15: return DateTime.Now.AddMinutes(15);
                case PasswordRememberOptions.Min30: return DateTime.Now.AddMinutes(30);
                case PasswordRememberOptions.Hour1: return DateTime.Now.AddHours(1);
                case PasswordRememberOptions.Hour2: return DateTime.Now.AddHours(2);
                case PasswordRememberOptions.Hour8: return DateTime.Now.AddHours(8);
                case PasswordRememberOptions.Hour24: return DateTime.Now.AddDays(1); // 24 godziny pozniej exp
                default: throw new System.ArgumentException("invalid GetExpireDate(time)");
            }
        }

        // Protected for the Windows user, as the local key is, so the settings file alone does not
        // give the password away.
        private string GetEncryptedPassword()
        {
            return JsonConvert.SerializeObject(DataProtectionService.ProtectDataUser(Password.PlainBytesUTF8));
        }

        public void Save(PasswordRememberOptions time)
        {
            // Cleared first so that choosing Dont, or calling Forget, leaves no remembered
            // password behind.
            Config.Property.Password = null;

            if (time != PasswordRememberOptions.Dont)
            {
                LocalPasswordStruct lps = new LocalPasswordStruct
                {
                    ExpireDate = GetExpireDate(time),
                    Option = time,
                    Pwd = GetEncryptedPassword()
                };

                Config.Property.Password = JsonConvert.SerializeObject(lps);
            }
            // Runs on every path, so the cleared value is written out as well.
            Config.Save();
        }

        static public void Save(SecureString password, PasswordRememberOptions time)
        {
            Log.File($"{nameof(LocalPassword)}.{nameof(Save)}");
            new LocalPassword(password).Save(time);
            Log.File($"{nameof(LocalPassword)}.{nameof(Save)} done");
        }

        static public void Forget()
        {
            Log.File($"{nameof(LocalPassword)}.{nameof(Forget)}");
            // Saving with Dont from an empty instance clears and persists the entry without
            // touching any password.
            new LocalPassword().Save(PasswordRememberOptions.Dont);
            Log.File($"{nameof(LocalPassword)}.{nameof(Forget)} done");
        }

        static private LocalPasswordStruct LoadLocalPasswordStruct()
        {
            string json = Config.Property.Password;
            // Null here means nothing is remembered; Has, Load and LoadPasswordRememberOption all
            // rely on that.
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            return JsonConvert.DeserializeObject<LocalPasswordStruct>(json);
        }

        static public bool Has()
        {
            LocalPasswordStruct data = LoadLocalPasswordStruct();
            if (data == null)
                return false;

            // Expiry is inclusive: an entry expiring at 12:00 already counts as gone at 12:00, and
            // finding it expired also erases it from the config.
            if (DateTime.Now >= data.ExpireDate)
            {
                Forget();
                return false;
            }

            return true;
        }

        static public string Load()
        {
            // Has also removes an expired entry, so the second read below finds a current one.
            if (Has() == false)
                return null;

            LocalPasswordStruct data = LoadLocalPasswordStruct();
            byte[] decryptedData;
            try
            {
                // Pwd is parsed as ProtectedDataStruct, the shape GetEncryptedPassword serialized,
                // then unprotected back to the UTF-8 bytes.
                decryptedData = DataProtectionService.UnprotectDataUser(JsonConvert.DeserializeObject<ProtectedDataStruct>(data.Pwd));
            }
            catch (CryptographicException)
            {
                // Remembered before it was protected for the Windows user: it is forgotten.
                Forget();
                return null;
            }
            return Encoding.UTF8.GetString(decryptedData);
        }

        static public PasswordRememberOptions LoadPasswordRememberOption()
        {
            // No expiry check here, so an expired entry still reports its option until Has or Load
            // erases it.
            LocalPasswordStruct data = LoadLocalPasswordStruct();
            if (data == null)
                return PasswordRememberOptions.Dont;

            return data.Option;
        }
    }
}
