// Stand-in for the NormeRo merchant API: grants bearer tokens to one client and accepts transactions, printing each on one line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace NormeRo
{
    public sealed class NormeRoServer : IDisposable
    {
        public const int ExpiresIn = 3600;
        private static readonly Regex paymentsRoute = new Regex("^/v1\\.5/terminals/stores/[^/]+/payments$");
        private static readonly string[] requestFields = { "id", "merchantId", "storeId", "transactionDate", "currency", "items", "payments" };
        private static readonly string[] itemFields = { "sku", "description", "category" };
        private static readonly string[] paymentFields = { "type" };

        private readonly string clientId;
        private readonly string clientSecret;
        private readonly TextWriter output;
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, DateTime> tokens = new Dictionary<string, DateTime>();

        public NormeRoServer(int port, string clientId, string clientSecret, TextWriter output)
        {
            this.clientId = clientId;
            this.clientSecret = clientSecret;
            this.output = output;
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose() => listener.Close();

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception) when (!listener.IsListening)
                {
                    return;
                }
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                string path = context.Request.Url.AbsolutePath;
                if (context.Request.HttpMethod == "POST" && path == "/oauth/token")
                    GrantToken(context.Response, body);
                else if (context.Request.HttpMethod == "POST" && paymentsRoute.IsMatch(path))
                    AcceptTransaction(context.Response, context.Request.Headers["Authorization"], body);
                else
                    Answer(context.Response, 404, Error("404", "Not found", path));
            }
        }

        private void GrantToken(HttpListenerResponse response, string body)
        {
            var form = body.Split('&').Select(p => p.Split(new[] { '=' }, 2))
                .ToDictionary(p => Uri.UnescapeDataString(p[0].Replace('+', ' ')), p => p.Length > 1 ? Uri.UnescapeDataString(p[1].Replace('+', ' ')) : string.Empty);
            form.TryGetValue("client_id", out string id);
            form.TryGetValue("client_secret", out string secret);
            if (!form.TryGetValue("grant_type", out string grantType) || grantType != "client_credentials" || id != clientId || secret != clientSecret)
            {
                output.WriteLine($"token refused to client \"{id}\"");
                Answer(response, 401, Error("401", "Unauthorized", "Wrong client id or client secret"));
                return;
            }
            var bytes = new byte[32];
            using (var random = RandomNumberGenerator.Create())
                random.GetBytes(bytes);
            string token = BitConverter.ToString(bytes).Replace("-", string.Empty).ToLowerInvariant();
            lock (tokens)
                tokens[token] = DateTime.UtcNow.AddSeconds(ExpiresIn);
            output.WriteLine($"token granted to client \"{id}\"");
            Answer(response, 200, new JObject { ["access_token"] = token, ["token_type"] = "bearer", ["expires_in"] = ExpiresIn });
        }

        private void AcceptTransaction(HttpListenerResponse response, string authorization, string body)
        {
            string token = authorization?.StartsWith("Bearer ") == true ? authorization.Substring(7) : null;
            bool granted;
            lock (tokens)
                granted = token != null && tokens.TryGetValue(token, out DateTime expiresAt) && DateTime.UtcNow < expiresAt;
            if (!granted)
            {
                output.WriteLine("transaction refused: no valid bearer token");
                Answer(response, 401, Error("401", "Unauthorized", "A valid bearer token is required"));
                return;
            }
            JObject transaction;
            try
            {
                transaction = JObject.Parse(body);
            }
            catch (JsonReaderException e)
            {
                Answer(response, 400, Error("400", "Bad request", e.Message));
                return;
            }
            string missing = Missing(transaction, requestFields)
                ?? MissingInItems(transaction["items"])
                ?? (transaction["payments"] as JArray)?.OfType<JObject>().Select(p => Missing(p, paymentFields)).FirstOrDefault(m => m != null);
            if (missing != null)
            {
                output.WriteLine($"transaction refused: {missing} is missing");
                Answer(response, 400, Error("400", "Bad request", $"Required field {missing} is missing"));
                return;
            }
            output.WriteLine(transaction.ToString(Formatting.None));
            Answer(response, 200, new JObject { ["id"] = transaction["id"], ["status"] = "ACCEPTED" });
        }

        private static string Missing(JObject json, IEnumerable<string> fields) =>
            fields.FirstOrDefault(f => json[f] == null || json[f].Type == JTokenType.Null);

        private static string MissingInItems(JToken items) =>
            (items as JArray)?.OfType<JObject>().Select(i => Missing(i, itemFields) ?? MissingInItems(i["modifications"])).FirstOrDefault(m => m != null);

        private static JObject Error(string code, string message, string details) =>
            new JObject { ["code"] = code, ["message"] = message, ["details"] = details };

        private static void Answer(HttpListenerResponse response, int status, JObject json)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(json.ToString(Formatting.None));
            response.StatusCode = status;
            response.ContentType = "application/json";
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }
    }
}
