/*
 * Each server call goes through Send, which builds a JSON request against the configured base URL.
 * It adds the bearer token once GetAccessToken has stored one, and reports either the response
 * body or an Error. Initialize must run first, since the URL comes from its settings. The public
 * methods return nothing, so results arrive only through the callbacks.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Omega.Rest.RestUtil;
using Omega.Settings;

namespace Omega.Rest
{
    /// <summary>
    /// Talks to the game's server. Every answer comes back through its callback on the thread
    /// that made the call, since the awaits resume on the caller's synchronization context.
    /// </summary>
    public static class RestManager
    {
        /// <summary>
        /// All calls share one HttpClient, so connections are reused instead of opened per request.
        /// </summary>
        private static readonly HttpClient client = new HttpClient();
        private static AppSettings settings;
        /// <summary>
        /// Null until GetAccessToken succeeds; until then, requests carry no Authorization header.
        /// </summary>
        private static string accessToken;

        public static void Initialize(AppSettings appSettings)
        {
            settings = appSettings;
        }

        public static void GetAccessToken(string username, string password, Action onSuccess, Action<Error> onError)
        {
            Send(HttpMethod.Post, "token", new { username, password }, (body) =>
            {
                // The token is kept for every later request, and a new login replaces it.
                accessToken = (string)JObject.Parse(body)["access_token"];
                onSuccess?.Invoke();
            }, onError);
        }

        public static void GetAccountList(Action<List<PlayerAccountInfo>> onSuccess, Action<Error> onError)
        {
            Send(HttpMethod.Get, "accounts", null, (body) => onSuccess?.Invoke(JsonConvert.DeserializeObject<List<PlayerAccountInfo>>(body)), onError);
        }

        public static void GetAccount(string identifier, Action<PlayerAccount> onSuccess, Action<Error> onError)
        {
            // Escaping keeps an identifier containing '/' or spaces in one path segment, so "a b"
            // becomes "a%20b".
            Send(HttpMethod.Get, "accounts/" + Uri.EscapeDataString(identifier), null, (body) => onSuccess?.Invoke(JsonConvert.DeserializeObject<PlayerAccount>(body)), onError);
        }

        public static void SendSave(string identifier, Save save, Action onSuccess, Action<Error> onError)
        {
            Send(HttpMethod.Put, "accounts/" + Uri.EscapeDataString(identifier) + "/save", save, (body) => onSuccess?.Invoke(), onError);
        }

        public static void SendAnalytics(string identifier, PaymentEvents.Type type, int score, float value, Action onSuccess, Action<Error> onError)
        {
            // The type is sent as its enum name, not its number.
            var analytics = new { identifier, type = type.ToString(), score, value };
            Send(HttpMethod.Post, "analytics", analytics, (body) => onSuccess?.Invoke(), onError);
        }

        private static async void Send(HttpMethod method, string route, object content, Action<string> onSuccess, Action<Error> onError)
        {
            Error error;
            string body;
            try
            {
                HttpRequestMessage request = new HttpRequestMessage(method, settings.ServerUrl.TrimEnd('/') + "/" + route);
                if (accessToken != null)
                {
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
                }
                if (content != null)
                {
                    request.Content = new StringContent(JsonConvert.SerializeObject(content), Encoding.UTF8, "application/json");
                }
                using (HttpResponseMessage response = await client.SendAsync(request))
                {
                    body = await response.Content.ReadAsStringAsync();
                    // A non-2xx answer becomes an Error whose Code is the status and whose Message
                    // is the body text.
                    error = response.IsSuccessStatusCode ? null : new Error { Code = (int)response.StatusCode, Message = body };
                }
            }
            catch (Exception exception) when (exception is HttpRequestException || exception is TaskCanceledException)
            {
                // Only network failures and timeouts are caught here, and they report Code 0.
                body = null;
                error = new Error { Code = 0, Message = exception.Message };
            }

            // The callbacks run after the try, so an exception thrown inside one is not reported
            // as a request error.
            if (error == null)
            {
                onSuccess(body);
            }
            else
            {
                onError?.Invoke(error);
            }
        }
    }
}
