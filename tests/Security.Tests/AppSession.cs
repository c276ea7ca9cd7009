using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using API.Endpoints;
using Daltaria;
using Daltaria.User.Account;
using Daltaria.UserInterface.EncryptWindow;
using Daltaria.Utilities;
using Services.Password;

namespace Security.Tests
{
    /// <summary>
    /// The app's sign-in and first install, step for step as LoginModel.LoginButtonAsync and
    /// InstallationWindowModel.InstallAsync take them (their windows need WPF, which Mono lacks).
    /// </summary>
    public static class AppSession
    {
        public const string AnnaPassword = "Anna-haslo-1";
        private static readonly object Lock = new object();
        private static bool installed;

        /// <summary>
        /// User ids and private keys of people whose public keys the tests upload directly, by email.
        /// </summary>
        public static Dictionary<string, Tuple<string, string>> OthersPrivateKeys { get; } = new Dictionary<string, Tuple<string, string>>();

        public static API.Responses.APIAuthResponse SignIn(string email, string password)
        {
            var response = AuthenticationEndpoint.PostAsync(email, PasswordService.HashForLogin(email, password), Environment.MachineName).Result;
            if (!response.Success)
                return response;
            CurrentUser.Email = email;
            CurrentUser.AuthToken = response.UserAuthToken;
            CurrentUser.Assign(response.User, response.Company);
            CurrentUser.Save();
            var userKeys = new UserKeys();
            userKeys.Assign(response.Keys);
            PasswordService.SetHashForLocalPassword(password);
            userKeys.Save();
            Config.Save();
            return response;
        }

        public static void Install(string installToken, string password)
        {
            var keys = new UserKeys { Password = CryptoUtilities.SecureStringFromString(password) };
            if (!keys.HasAll)
            {
                if (!keys.Personal.Exists) keys.Personal.Generate();
                if (CurrentUser.IsAdmin && !keys.Company.Exists) keys.Company.Generate();
                if (!keys.UploadAsync(installToken).Result.Success) throw new Exception("upload refused");
                keys.Save();
            }
            if (CurrentUser.HasCompany)
                LocalStorage.UpdateCompanyKeys().Wait();
        }

        /// <summary>
        /// Uploads a small key pair for someone who installs outside the test.
        /// </summary>
        public static void UploadKeys(string email, string password)
        {
            var response = AuthenticationEndpoint.PostAsync(email, PasswordService.HashForLogin(email, password), Environment.MachineName).Result;
            using var rsa = new RSACryptoServiceProvider(2048);
            OthersPrivateKeys[email] = Tuple.Create(response.User.Id, rsa.ToXmlString(true));
            UploadEndpoint.PostAsync(response.InstallAuthToken, rsa.ToXmlString(false), "encrypted", null, null).Wait();
        }

        /// <summary>
        /// Anna, admin of a recording company on the Pro plan, installed once; Piotr of her
        /// company (not an admin, so he does not hold the company key) and Jan have keys of their
        /// own. Leaves Anna signed in.
        /// </summary>
        public static void AsAnna()
        {
            lock (Lock)
            {
                if (!installed)
                {
                    // A first install: no keys are left from an earlier run (Mono's settings
                    // provider keeps the values through Config.Reset).
                    Config.Property.UserPublicKey = Config.Property.UserPrivateKey = Config.Property.CompanyPublicKey = Config.Property.CompanyPrivateKey = Config.Property.LocalKey = "";
                    UploadKeys("jan@poczta.pl", "Jan-haslo-1");
                    UploadKeys("piotr@firma.pl", "Piotr-haslo-1");
                    Install(SignIn("anna@firma.pl", AnnaPassword).InstallAuthToken, AnnaPassword);
                    LocalStorage.Load();
                    StartupModel.RegisterStorages();
                    installed = true;
                }
                SignIn("anna@firma.pl", AnnaPassword);
            }
        }
    }
}
