/*
 * Holds an in-memory list of public key records, each pairing a user GUID and an email address
 * with a personal and a company RSA key string.
 */
using System;
using System.Collections.Generic;

namespace Services.Sharing
{
    public class LocalPublicKeysStorageContext : IDisposable
    {
        public List<LocalPublicKeysStorageItem> LocalPublicRSAKeys { get; set; }

        public LocalPublicKeysStorageContext()
        {
            LocalPublicRSAKeys = new List<LocalPublicKeysStorageItem>();
        }

        /// <summary>
        /// There are no resources to release.
        /// </summary>
        public void Dispose() { }

        public class LocalPublicKeysStorageItem
        {
            public string UserGUID { get; set; }
            public string EmailAddress { get; set; }
            public string PersonalRSAKey { get; set; }
            public string CompanyRSAKey { get; set; }
        }
    }
}
