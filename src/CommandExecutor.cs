/*
 * Posts transactions as JSON to a remote merchant service that requires an OAuth bearer token.
 * SendTransaction first calls Authenticate, which reuses a held token until its expiry time and
 * otherwise posts the form from Token.Request to oauth/token; it then serializes the request and
 * posts it to the store's payments path. Both requests go through Post, which adds the token as a
 * Bearer header when one is held and blocks until the answer arrives. Post turns error statuses
 * and failed connections into a logged and shown error and returns null. The constructor reads the
 * host URL and timeout from the merchant settings, so those settings must be loaded before an
 * instance is made.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;
using Resto.Front.Api.LorraNix.JSON.Requests;
using Resto.Front.Api.LorraNix.JSON.Responses;

namespace Resto.Front.Api.LorraNix
{
    internal sealed class CommandExecutor
    {
        private readonly string baseAddress;
        private readonly HttpClient httpClient;
        /// <summary>
        /// Null until a token is granted; Post adds it as a Bearer header whenever it is set.
        /// </summary>
        private string accessToken;
        /// <summary>
        /// UTC time after which Authenticate asks for a new token instead of reusing the held one.
        /// </summary>
        private DateTime tokenExpiresAt = DateTime.MinValue;

        public CommandExecutor()
        {
            // Trailing slashes are trimmed so Post can join the address to a path with exactly one
            // slash. A null URL becomes an empty string, which leaves only the path.
            baseAddress = ((PluginHelpers.MerchantSettings.TestHost
                ? PluginHelpers.MerchantSettings.TestHostUrl
                : PluginHelpers.MerchantSettings.LiveHostUrl) ?? string.Empty).TrimEnd('/');
            // One timeout for every request, in seconds from the settings: with TimeOut 30, a call
            // that has no answer after 30 seconds fails, and Post reports the host as unreachable.
            httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(PluginHelpers.MerchantSettings.TimeOut) };
        }

        internal bool Authenticate(bool force)
        {
            // Unless forced, a held token serves until its expiry; for example, one granted with
            // ExpiresIn 3600 is reused for an hour.
            if (!force && accessToken != null && DateTime.UtcNow < tokenExpiresAt)
                return true;

            // Cleared first so the token request carries no old Bearer header, and so a failed
            // request keeps no token and the next call asks again.
            accessToken = null;
            var content = new StringContent(Token.Request(), Encoding.UTF8, "application/x-www-form-urlencoded");
            string answer = Post("oauth/token", content);
            // Post gives null after an error it has already shown. A successful answer without an
            // access token also ends in false, with nothing shown.
            var tokenResponse = answer == null ? null : JsonConvert.DeserializeObject<TokenResponse>(answer);
            if (string.IsNullOrEmpty(tokenResponse?.AccessToken))
                return false;

            accessToken = tokenResponse.AccessToken;
            // ExpiresIn counts seconds from now.
            tokenExpiresAt = DateTime.UtcNow.AddSeconds(tokenResponse.ExpiresIn);
            PluginHelpers.LogDebug($"NormeRo token granted for {tokenResponse.ExpiresIn} sec");
            return true;
        }

        internal void SendTransaction(MerchantRequest merchantRequest)
        {
            // Without a token the transaction is dropped here; any HTTP or connection failure
            // behind that was already shown by Post.
            if (!Authenticate(false))
                return;

            string body;
            try
            {
                body = JsonConvert.SerializeObject(merchantRequest);
            }
            catch (JsonException e)
            {
                // A request that can't be serialized is shown by its Id and is never sent.
                ShowError($"Transaction {merchantRequest.Id} can't be built: {e.Message}");
                return;
            }
            // The full body is logged only in debug mode, at debug level.
            PluginHelpers.LogDebug(body, true);
            // The store id becomes part of the path; for example, StoreId 42 posts to the base
            // address followed by /v1.5/terminals/stores/42/payments.
            string answer = Post($"v1.5/terminals/stores/{merchantRequest.StoreId}/payments", new StringContent(body, Encoding.UTF8, "application/json"));
            // A null answer was already logged and shown by Post, so only sends with a success
            // status are logged here.
            if (answer != null)
                PluginContext.Log.Info($"Transaction {merchantRequest.Id} sent to NormeRo: {answer}");
        }

        /// <returns>the answer's body, or null after an error answer or a failed connection, which are logged and shown</returns>
        private string Post(string path, HttpContent content)
        {
            try
            {
                using (var request = new HttpRequestMessage(HttpMethod.Post, $"{baseAddress}/{path}") { Content = content })
                {
                    if (accessToken != null)
                        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
                    // Result blocks this thread until the answer arrives or the timeout passes.
                    // Failures come wrapped in an AggregateException, which the catch below
                    // unwraps with GetBaseException.
                    using (var response = httpClient.SendAsync(request).Result)
                    {
                        // The body is read before the status is checked so that the text of an
                        // error answer can be shown.
                        string answer = response.Content.ReadAsStringAsync().Result;
                        if (response.IsSuccessStatusCode)
                            return answer;

                        ErrorResponse error = null;
                        try
                        {
                            // An error body that isn't JSON leaves error null, and an empty body
                            // gives null too, so the raw text is shown instead.
                            error = JsonConvert.DeserializeObject<ErrorResponse>(answer);
                        }
                        catch (JsonException)
                        {
                        }
                        // For example, a 401 whose body has code 401, message Unauthorized and
                        // details Bad secret is shown as "answered 401 to oauth/token: 401
                        // Unauthorized Bad secret".
                        ShowError($"NormeRo answered {(int)response.StatusCode} to {path}: {(error == null ? answer : $"{error.Code} {error.Message} {error.Details}")}");
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure, including a timeout, a malformed address or a broken connection, is
                // reported with the innermost exception's message.
                ShowError($"NormeRo can't be reached at {baseAddress}/{path}: {e.GetBaseException().Message}");
            }
            return null;
        }

        /// <summary>
        /// Each error goes both to the plugin log and to the host's error messages, under the
        /// plugin's name.
        /// </summary>
        private static void ShowError(string message)
        {
            PluginContext.Log.Error(message);
            PluginContext.Operations.AddErrorMessage(message, Name.PluginName);
        }
    }
}
