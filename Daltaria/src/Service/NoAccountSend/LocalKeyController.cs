using System.Text;
using Daltaria.Service.NoAccountSend.DataTypes;
using Daltaria.User.Account;
using Newtonsoft.Json;
using Services.Crypto;

namespace Daltaria.Service.NoAccountSend
{
    /// <summary>
    /// The user's local key, which files for people without an account are encrypted to until
    /// they have keys; made once and kept in the settings protected for the Windows user.
    /// </summary>
    internal static class LocalKeyController
    {
        private static readonly object Lock = new object();
        private static LocalKey localKey;

        public static LocalKey LocalKeyInstance
        {
            get
            {
                lock (Lock)
                {
                    if (localKey == null || localKey.UserID != CurrentUser.Id)
                        localKey = Load() ?? Create();
                    return localKey;
                }
            }
        }

        private static LocalKey Load()
        {
            if (string.IsNullOrEmpty(Config.Property.LocalKey))
                return null;
            var stored = JsonConvert.DeserializeObject<ProtectedDataStruct>(Config.Property.LocalKey);
            var key = LocalKey.FromJson(Encoding.UTF8.GetString(DataProtectionService.UnprotectDataUser(stored)));
            return key.UserID == CurrentUser.Id ? key : null;
        }

        private static LocalKey Create()
        {
            var key = LocalKey.CreateNewLocalKey(CurrentUser.Id);
            Config.Property.LocalKey = JsonConvert.SerializeObject(DataProtectionService.ProtectDataUser(Encoding.UTF8.GetBytes(key.ToJson())));
            Config.Save();
            return key;
        }
    }
}
