/*
 * Sends multipart form posts and header-based gets to the remote API and turns every outcome into
 * a response object of the requested type instead of throwing. Initialize must run before
 * PostAsync, which reuses the one shared HttpClient; GetAsync builds its own short-lived client
 * per call. Both paths set Offline to false once any response arrives, parse the JSON body and
 * pass it to ProcessResponse, which copies the re-authentication flag. Exceptions go through
 * RequestException, which maps them to failure responses and may mark the connection offline.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using API.Connection;
using API.Responses;
using Newtonsoft.Json;

namespace API
{
    public static class DaltariaClient
    {
        /// <summary>
        /// Shared by every PostAsync call; null until Initialize runs.
        /// </summary>
        private static HttpClient HttpClient { get; set; }
        /// <summary>
        /// Kept so GetAsync can repeat the version header on its own client.
        /// </summary>
        private static string ApplicationVersion { get; set; }

        public static void Initialize(string applicationVersion)
        {
            ApplicationVersion = applicationVersion;

            var httpClientHandler = new HttpClientHandler();
            httpClientHandler.UseProxy = false;

            // A request running past 15 seconds is cancelled with TaskCanceledException, which
            // RequestException reports as offline.
            HttpClient = new HttpClient(httpClientHandler)
            {
                Timeout = TimeSpan.FromSeconds(15),
                BaseAddress = new Uri(Constants.AppRemoteHost)
            };

            HttpClient.DefaultRequestHeaders.Accept.Add(
                new MediaTypeWithQualityHeaderValue("application/json")
            );
            HttpClient.DefaultRequestHeaders.Add("Accept-Language", "pl-PL,pl");
            HttpClient.DefaultRequestHeaders.Add(Constants.ApiVersionHeader, applicationVersion);
        }

        /// <summary>
        /// Disposes the shared client if Initialize created one; before Initialize it does nothing.
        /// </summary>
        public static void Deinitialize() => HttpClient?.Dispose();

        public static async Task<T> PostAsync<T>(MultipartFormDataContent content, string resource)
            where T : APIBaseResponse, new()
        {
            try
            {
                using (var response = await HttpClient.PostAsync(resource, content))
                {
                    // Any response, even an error status, clears the flag here; a non-success
                    // status then throws, and RequestException sets it back to true.
                    ConnectionStatus.Offline = false;
                    // Throws HttpRequestException
                    response.EnsureSuccessStatusCode();

                    var data = await response.Content.ReadAsStringAsync();
                    // DeserializeObject yields null for an empty or null body, which
                    // ProcessResponse turns into a failure response.
                    return ProcessResponse(JsonConvert.DeserializeObject<T>(data));
                }
            }
            catch (Exception e)
            {
                return RequestException<T>(e);
            }
        }

        public static async Task<T> GetAsync<T>(
            Dictionary<string, string> headers,
            string resource
        )
            where T : APIBaseResponse, new()
        {
            try
            {
                using (
                    var client = new HttpClient(new HttpClientHandler { UseProxy = false })
                    {
                        Timeout = TimeSpan.FromSeconds(15),
                        BaseAddress = new Uri(Constants.AppRemoteHost)
                    }
                )
                {
                    client.DefaultRequestHeaders.Accept.Add(
                        new MediaTypeWithQualityHeaderValue("application/json")
                    );
                    client.DefaultRequestHeaders.Add("Accept-Language", "pl-PL,pl");
                    client.DefaultRequestHeaders.Add(
                        Constants.ApiVersionHeader,
                        ApplicationVersion
                    );

                    // Caller headers are added per request, e.g. the email header from
                    // BackupEndpoint; the dictionary must be non-null.
                    foreach (var kvp in headers)
                    {
                        client.DefaultRequestHeaders.Add(kvp.Key, kvp.Value);
                    }

                    using (var response = await client.GetAsync(resource))
                    {
                        ConnectionStatus.Offline = false;
                        // Throws HttpRequestException
                        response.EnsureSuccessStatusCode();

                        var data = await response.Content.ReadAsStringAsync();
                        return ProcessResponse(JsonConvert.DeserializeObject<T>(data));
                    }
                }
            }
            catch (Exception e)
            {
                return RequestException<T>(e);
            }
        }

        private static T ProcessResponse<T>(T response) where T : APIBaseResponse, new()
        {
            if (response == null)
                return new T { Success = false, Error = "Błąd serwera" };

            // Every parsed response, even one with Success false, overwrites the stored
            // re-authentication flag.
            ConnectionStatus.NeedAuthentication = response.ReAuth;
            return response;
        }

        private static T RequestException<T>(Exception e) where T : APIBaseResponse, new()
        {
            // Connection Error/Timeout
            if (e is TaskCanceledException || e is HttpRequestException)
            {
                ConnectionStatus.Offline = true;
                return new T { Success = false, Error = "Brak połączenia z serwerem" };
            }

            // Failed to parse server response
            if (e is JsonException)
            {
                // A body that fails to parse leaves Offline false, since a response did arrive.
                return new T { Success = false, Error = "Błąd serwera" };
            }

            // Unhandled
            ConnectionStatus.Offline = true;
            // Any other exception also marks offline and passes its message through after a fixed
            // prefix.
            return new T { Success = false, Error = "Problem z połączeniem: " + e.Message };
        }

        /// <summary>
        /// Adds the stored token as the "token" form part; with no token stored it is sent empty.
        /// </summary>
        public static void InjectAuthenticationToken(MultipartFormDataContent content) => content.Add(
                new StringContent(ConnectionStatus.AuthenticationToken ?? string.Empty),
                "token"
            );

        /// <summary>
        /// Adds one text part per entry, named by its key; null values go out as empty text, and an
        /// empty dictionary yields content with no parts.
        /// </summary>
        public static MultipartFormDataContent DictionaryToMultipartFormDataContent(
            Dictionary<string, string> fields
        )
        {
            var content = new MultipartFormDataContent();

            foreach (var kvp in fields)
            {
                content.Add(new StringContent(kvp.Value ?? string.Empty), kvp.Key);
            }

            return content;
        }
    }
}
