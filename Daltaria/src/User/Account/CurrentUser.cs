/*
 * The signed-in user is read from JSON held in the settings. Each property read deserializes
 * again, and each setter reads a fresh copy, changes one field and writes the JSON back. None of
 * these changes reach disk until Save.
 */
using System.Threading.Tasks;
using API.Responses.SubResponses;
using Daltaria.UserInterface.InstallationWindow;
using Daltaria.UserInterface.LoginWindow;
using Newtonsoft.Json;
using Shared.DataTypes;
using Shared.Enums;

namespace Daltaria.User.Account
{
    /// <summary>
    /// The signed-in user, kept in the settings as the UserData and CompanyData the server sends;
    /// Save writes them to disk.
    /// </summary>
    public static class CurrentUser
    {
        /// <summary>
        /// JsonConvert returns null for an empty string, so before sign-in this falls back to an
        /// empty UserData and Id is null.
        /// </summary>
        private static UserData User => JsonConvert.DeserializeObject<UserData>(Config.Property.User ?? "") ?? new UserData();
        /// <summary>
        /// An empty setting gives null, which makes HasCompany false, IsRecording false and the
        /// subscription Free.
        /// </summary>
        private static CompanyData Company => JsonConvert.DeserializeObject<CompanyData>(Config.Property.Company ?? "");

        public static string Id => User.Id;

        public static string Email
        {
            get => User.Email;
            // The new value lands only in the in-memory settings; Save must be called to keep it.
            set { var user = User; user.Email = value; Config.Property.User = JsonConvert.SerializeObject(user); }
        }

        public static string AuthToken
        {
            get => User.AuthToken;
            set { var user = User; user.AuthToken = value; Config.Property.User = JsonConvert.SerializeObject(user); }
        }

        public static string Name => $"{User.First} {User.Last}";
        public static bool IsAdmin => User.IsAdmin;
        public static bool HasCompany => Company != null;
        public static string CompanyName => Company?.Name;
        public static Subscription CompanySubscriptionType => Company?.SubscriptionType ?? Subscription.Free;
        public static bool IsRecording => Company?.IsRecording ?? false;
        public static bool AccountTypePermited => CompanySubscriptionType != Subscription.Free;

        public static void Assign(APISubUserResponse apiUser, CompanyData company)
        {
            var user = User;
            user.Id = apiUser.Id;
            user.CompanyId = apiUser.CompanyId;
            user.IsAdmin = apiUser.IsAdmin;
            user.First = apiUser.First;
            user.Last = apiUser.Last;
            Config.Property.User = JsonConvert.SerializeObject(user);
            // A null company is stored as an empty string, so Company reads back as null.
            Config.Property.Company = company == null ? "" : JsonConvert.SerializeObject(company);
        }

        public static void Save() => Config.Save();

        /// <summary>
        /// An admin without the company keys signs in again to make them; true when nothing is
        /// needed or that succeeded.
        /// </summary>
        public static async Task<bool> CheckForAdminUpdate()
        {
            // Returns true for a non-admin, or for an admin whose company public key is already
            // stored.
            if (!IsAdmin || !string.IsNullOrEmpty(Config.Property.CompanyPublicKey))
                return true;
            return await InstallationWindow.OpenAsync(LoginModeEnum.AdminUpdate);
        }
    }
}
