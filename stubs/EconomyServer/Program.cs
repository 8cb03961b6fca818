// Stand-in for the economy's web API, not the real service: a small HTTP server on 127.0.0.1 that
// serves the routes the plug-in calls, on in-memory data loaded at start from seed.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace EconomyServer
{
    public static class Program
    {
        private class Reply
        {
            public int Status;
            public JsonNode Body;
        }

        private static readonly string[] vaultFields = { "premium_currency", "earned_currency", "daily_import_count", "daily_export_count" };
        private static readonly Dictionary<string, int> tokens = new Dictionary<string, int>();
        private static readonly List<JsonNode> queueRecords = new List<JsonNode>();
        private static JsonArray users, standardVaults, vaults;

        /// <summary>
        /// Serves until the process is stopped; the port comes from the command line, else 5080.
        /// </summary>
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
            JsonNode seed = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")));
            users = seed["users"].AsArray();
            standardVaults = seed["standard_vaults"].AsArray();
            vaults = seed["vaults"].AsArray();

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("Economy server stand-in listening on http://127.0.0.1:" + port + "/");
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                HttpListenerRequest request = context.Request;
                Reply reply;
                try
                {
                    string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
                    string authorization = request.Headers["Authorization"] ?? string.Empty;
                    string token = authorization.StartsWith("Bearer ") ? authorization.Substring(7) : null;
                    // Repeated slashes are squeezed into one, as web frameworks do.
                    string path = Regex.Replace(request.Url.AbsolutePath, "/+", "/").Trim('/');
                    reply = Handle(request.HttpMethod, path, token, body.Length > 0 ? JsonNode.Parse(body) : null);
                }
                catch (Exception e) when (e is FormatException || e is InvalidOperationException || e is System.Text.Json.JsonException || e is NullReferenceException)
                {
                    reply = Error(400, "Malformed request: " + e.Message);
                }
                Console.WriteLine(request.HttpMethod + " " + request.Url.AbsolutePath + " " + reply.Status);
                byte[] answer = Encoding.UTF8.GetBytes(reply.Body.ToJsonString());
                context.Response.StatusCode = reply.Status;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
            }
        }

        private static Reply Handle(string method, string path, string token, JsonNode body)
        {
            if (method == "POST" && path == "sdk/v1/sign_in")
            {
                JsonNode user = FindUser(body["session"]);
                if (user == null)
                {
                    return Error(401, "Invalid username or password");
                }
                return Ok(200, new JsonObject { ["username"] = (string)user["username"], ["user_token"] = NewToken(user), ["user_id"] = (int)user["id"] });
            }

            int userId;
            if (token == null || !tokens.TryGetValue(token, out userId))
            {
                return Error(401, "Invalid or missing token");
            }

            if (method == "DELETE" && path == "sdk/v1/sign_out")
            {
                if ((string)body["session"]["username"] != (string)users.First(u => (int)u["id"] == userId)["username"])
                {
                    return Error(403, "The token does not belong to this user");
                }
                tokens.Remove(token);
                return Ok(200, new JsonObject { ["detail"] = "Signed out successfully" });
            }

            if (method == "POST" && path == "api/v1/renew_token")
            {
                JsonNode user = FindUser(body["session"]);
                if (user == null || (int)user["id"] != userId)
                {
                    return Error(401, "Invalid username or password");
                }
                tokens.Remove(token);
                return Ok(200, new JsonObject { ["id"] = userId, ["username"] = (string)user["username"], ["new_token"] = NewToken(user) });
            }

            Match match = Regex.Match(path, @"^sdk/v1/standardcurrencyvaults/game/(\d+)$");
            if (method == "GET" && match.Success)
            {
                JsonNode standardVault = standardVaults.FirstOrDefault(v => (int)v["attributes"]["game_id"] == int.Parse(match.Groups[1].Value));
                return standardVault == null ? Error(404, "Game not found") : Ok(200, standardVault.DeepClone());
            }

            match = Regex.Match(path, @"^sdk/v1/(vaults|standardcurrencyexportqueues|standardcurrencyimportqueues)/users/(\d+)/games/(\d+)$");
            if (!match.Success)
            {
                return Error(404, "No route for " + method + " /" + path);
            }
            int pathUser = int.Parse(match.Groups[2].Value);
            int game = int.Parse(match.Groups[3].Value);
            if (pathUser != userId)
            {
                return Error(403, "The token does not belong to this user");
            }
            if (!standardVaults.Any(v => (int)v["attributes"]["game_id"] == game))
            {
                return Error(404, "Game not found");
            }

            if (match.Groups[1].Value != "vaults")
            {
                if (method != "POST")
                {
                    return Error(404, "No route for " + method + " /" + path);
                }
                JsonObject record = new JsonObject { ["user_id"] = userId, ["game_id"] = game, ["record"] = body.DeepClone() };
                queueRecords.Add(record);
                return Ok(201, record.DeepClone());
            }

            JsonNode vault = vaults.FirstOrDefault(v => (int)v["attributes"]["user_id"] == userId && (int)v["attributes"]["game_id"] == game);
            if (vault == null)
            {
                return Error(404, "Vault not found");
            }
            if (method == "PUT")
            {
                JsonNode sent = body["data"]["attributes"];
                if (vaultFields.Any(f => (int)sent[f] < 0))
                {
                    return Error(422, "Balances and counts must not be negative");
                }
                foreach (string field in vaultFields)
                {
                    vault["attributes"][field] = (int)sent[field];
                }
            }
            else if (method != "GET")
            {
                return Error(404, "No route for " + method + " /" + path);
            }
            return Ok(200, vault.DeepClone());
        }

        private static JsonNode FindUser(JsonNode session)
        {
            return users.FirstOrDefault(u => (string)u["username"] == (string)session["username"] && (string)u["password"] == (string)session["password"]);
        }

        private static string NewToken(JsonNode user)
        {
            string token = Guid.NewGuid().ToString("N");
            tokens[token] = (int)user["id"];
            return token;
        }

        private static Reply Ok(int status, JsonNode data)
        {
            return new Reply { Status = status, Body = new JsonObject { ["data"] = data } };
        }

        private static Reply Error(int status, string detail)
        {
            return new Reply { Status = status, Body = new JsonObject { ["errors"] = new JsonArray(new JsonObject { ["detail"] = detail }) } };
        }
    }
}
