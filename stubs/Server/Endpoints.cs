// Stand-in for the game's web servers, what each answers: api.game.example (nickname, version), messages.example
// (mail list, mail reward), rewards.example (special coupon), rank.example (VS opponent), 203.0.113.10:8080 (coupon
// check), 203.0.113.23:8080 (receipt check); on any host, /files/<name> serves that file from FilesDir (404 if
// missing) and /cookie answers a fresh session in Set-Cookie when sent no Cookie, echoing method, Cookie and body;
// any other request (www.google.com) is answered for its Date header.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace StandInServer
{
    public class Endpoints
    {
        public class State
        {
            public Dictionary<string, string> Nicknames { get; set; } = new Dictionary<string, string>();
            public HashSet<string> ClaimedMails { get; set; } = new HashSet<string>();
            public HashSet<string> UsedCoupons { get; set; } = new HashSet<string>();
            public HashSet<string> CouponNicknames { get; set; } = new HashSet<string>();
            public Dictionary<string, Dictionary<string, string>> VsEntries { get; set; } = new Dictionary<string, Dictionary<string, string>>();
        }

        readonly object gate = new object();
        readonly string statePath, version;
        readonly JsonObject mails, coupons;
        readonly Dictionary<long, string> lastLister = new Dictionary<long, string>();
        readonly Random random = new Random();
        readonly State state;
        double shiftHours;
        public string FilesDir;

        public DateTime Now { get { return DateTime.UtcNow.AddHours(shiftHours); } }

        public Endpoints(string dataDir, string version, double shiftHours)
        {
            Directory.CreateDirectory(dataDir);
            this.version = version;
            this.shiftHours = shiftHours;
            statePath = Path.Combine(dataDir, "state.json");
            FilesDir = Path.Combine(dataDir, "files");
            state = File.Exists(statePath) ? JsonSerializer.Deserialize<State>(File.ReadAllText(statePath)) : new State();
            mails = LoadData(dataDir, "mails.json");
            coupons = LoadData(dataDir, "coupons.json");
        }

        static JsonObject LoadData(string dataDir, string name)
        {
            string path = Path.Combine(dataDir, name);
            if (!File.Exists(path)) path = Path.Combine(AppContext.BaseDirectory, name);
            return JsonNode.Parse(File.ReadAllText(path), null, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip }).AsObject();
        }

        public (int, string) Handle(Request r)
        {
            lock (gate)
            {
                if (r.Path.StartsWith("/files/", StringComparison.OrdinalIgnoreCase)) return ServeFile(r);
                switch (r.Path.ToLowerInvariant())
                {
                    case "/youranimal_nickname.php": return Answer(Nickname(r.Form["deviceId"], r.Form["nickname"]));
                    case "/youranimal_version.php": return Answer(new JsonObject { ["result"] = 1, ["version"] = version });
                    case "/youranimal_message.php": return Answer(MailList(r.Form["deviceId"]));
                    case "/youranimal_messagereward.php": return Answer(MailReward(long.Parse(r.Form["MessageID"])));
                    case "/youranimal_coupon.php": return Answer(new JsonObject { ["result"] = Once(state.CouponNicknames, r.Form["nickname"]) ? 1 : 0 });
                    case "/coupon/coupon/checkcouponnumber": return Answer(Coupon((string)JsonNode.Parse(r.Body)["couponNumber"]));
                    case "/checkreceipt/checkreceipt": return Answer(new JsonObject { ["result"] = new JsonObject { ["success"] = 0 } });
                    case "/youranimal_rank.php": return Answer(Opponent(r.Form));
                    case "/cookie": return Cookie(r);
                    case "/__clock":
                        string add;
                        if (r.Query.TryGetValue("addHours", out add)) shiftHours += double.Parse(add, CultureInfo.InvariantCulture);
                        return Answer(new JsonObject { ["shiftHours"] = shiftHours, ["date"] = Now.ToString("r") });
                    default: return (200, "");
                }
            }
        }

        (int, string) ServeFile(Request r)
        {
            string path = Path.Combine(FilesDir, Path.GetFileName(r.Path));
            if (!File.Exists(path)) return (404, "");
            r.ReplyBytes = File.ReadAllBytes(path);
            return (200, "");
        }

        static (int, string) Cookie(Request r)
        {
            string cookie;
            if (!r.Headers.TryGetValue("Cookie", out cookie)) r.ReplyHeaders["Set-Cookie"] = "session=" + Guid.NewGuid().ToString("N");
            return Answer(new JsonObject { ["method"] = r.Method, ["cookie"] = cookie, ["body"] = r.Body });
        }

        static (int, string) Answer(JsonNode json)
        {
            return (200, json.ToJsonString());
        }

        bool Once(HashSet<string> used, string key)
        {
            if (string.IsNullOrEmpty(key) || !used.Add(key)) return false;
            Save();
            return true;
        }

        void Save()
        {
            File.WriteAllText(statePath + ".tmp", JsonSerializer.Serialize(state));
            File.Move(statePath + ".tmp", statePath, true);
        }

        JsonObject Nickname(string device, string nickname)
        {
            string owner;
            if (string.IsNullOrEmpty(nickname) || state.Nicknames.TryGetValue(nickname, out owner) && owner != device)
                return new JsonObject { ["result"] = 0 };
            foreach (string old in state.Nicknames.Where(p => p.Value == device).Select(p => p.Key).ToList())
                state.Nicknames.Remove(old);
            state.Nicknames[nickname] = device;
            Save();
            return new JsonObject { ["result"] = 1 };
        }

        List<JsonNode> MailsOf(string device)
        {
            return new[] { device, "*" }.Distinct().Where(k => mails[k] != null).SelectMany(k => mails[k].AsArray())
                .Where(m => !state.ClaimedMails.Contains(device + "/" + (long)m["ID"])).ToList();
        }

        JsonObject MailList(string device)
        {
            var list = new JsonArray();
            foreach (JsonNode m in MailsOf(device))
            {
                lastLister[(long)m["ID"]] = device;
                list.Add(m.DeepClone());
            }
            return new JsonObject { ["list"] = list };
        }

        JsonObject MailReward(long id)
        {
            string device;
            bool ok = lastLister.TryGetValue(id, out device) && MailsOf(device).Any(m => (long)m["ID"] == id)
                && Once(state.ClaimedMails, device + "/" + id);
            return new JsonObject { ["Result"] = ok ? 1 : 0 };
        }

        JsonObject Coupon(string code)
        {
            var result = new JsonObject { ["success"] = 0 };
            JsonNode item = code == null ? null : coupons[code];
            if (item != null && Once(state.UsedCoupons, code))
            {
                result["success"] = 1;
                result["itemId"] = item["itemId"].DeepClone();
                result["itemValue"] = item["itemValue"].DeepClone();
            }
            return new JsonObject { ["result"] = result };
        }

        JsonObject Opponent(Dictionary<string, string> form)
        {
            string device = form["deviceId"];
            List<Dictionary<string, string>> others = state.VsEntries.Where(p => p.Key != device).Select(p => p.Value).ToList();
            Dictionary<string, string> pick = others.Count > 0 ? others[random.Next(others.Count)] : form;
            state.VsEntries[device] = form;
            Save();
            string nickname = state.Nicknames.Where(p => p.Value == pick["deviceId"]).Select(p => p.Key).FirstOrDefault();
            var answer = new JsonObject { ["animalid"] = Number(pick, "animalid"), ["animalenchant"] = Number(pick, "animalenchant"),
                ["score"] = Number(pick, "score"), ["nickname"] = nickname ?? "Player " + pick["deviceId"] };
            for (int i = 1; i <= 3; ++i)
            {
                long id = Number(pick, "fruitItem" + i + "_id");
                answer["FruitItem" + i + "_id"] = id;
                if (id <= 0) continue;
                answer["FruitItem" + i + "_enchant"] = Number(pick, "fruitItem" + i + "_enchant");
                answer["FruitItem" + i + "_grade"] = Number(pick, "fruitItem" + i + "_grade");
                answer["FruitItem" + i + "_value"] = pick["fruitItem" + i + "_value"];
            }
            return answer;
        }

        static long Number(Dictionary<string, string> form, string key)
        {
            string text;
            long n;
            return form.TryGetValue(key, out text) && long.TryParse(text, out n) ? n : 0;
        }
    }
}
