using Newtonsoft.Json;
using Shared.Enums;
using Daltaria.UserInterface.EncryptWindow.DataTypes;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Daltaria.UserInterface.EncryptWindow {
    static class LocalStorage {

        //
        // Public properties
        //

        public static List<PublicKey> CompanyKeys { get; set; }


        //
        // Public methods
        //

        /// <summary>
        /// Downloads the company keys and saves them
        /// </summary>
        public static async Task UpdateCompanyKeys() {
            var response = await API.Endpoints.DownloadKeysEndpoint.PostAsync(new List<string>(), DownloadKeysMode.CompanyKeys);
            // A failed call or null key list leaves the current CompanyKeys and the stored config
            // untouched.
            if(response.Success && response.Keys != null) {
                // The list is replaced, not merged, so keys absent from the response are dropped
                // locally.
                CompanyKeys = new List<PublicKey>();
                foreach(var item in response.Keys) {
                    // Entries without a company key are skipped, so the list may be shorter than
                    // the response.
                    if(!string.IsNullOrEmpty(item.CompanyPubKey)) {
                        CompanyKeys.Add(new PublicKey {
                            Email = item.Email,
                            UUID = item.UserId,
                            Key = item.CompanyPubKey
                        });
                    }
                }
                Save();
            }
        }

        /// <summary>
        /// Loads the properties of this class from a json string
        /// </summary>
        public static void Load() {
            // A null or empty stored string deserializes to null, which is replaced by an empty
            // list.
            CompanyKeys = JsonConvert.DeserializeObject<List<PublicKey>>(Config.Property.CompanyKeys);
            if(CompanyKeys == null) {
                CompanyKeys = new List<PublicKey>();
            }
        }

        /// <summary>
        /// Saves the properties in this global class, into a json file
        /// </summary>
        public static void Save() {
            // Persists through the config property, so Load reads back what was written here.
            Config.Property.CompanyKeys = JsonConvert.SerializeObject(CompanyKeys);
            Config.Property.Save();
        }
    }
}
