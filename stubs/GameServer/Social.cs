// Stands in for the game's server: gifts, reward letters and keys, like-us, support messages, social binding, leaderboards and referrals, kept in memory.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        private partial class Player
        {
            public bool Liked;
            public int ReferrerId;
            public int UnreadReplies;
            public readonly List<JsonObject> Letters = new List<JsonObject>();
            public readonly List<JsonObject> Complaints = new List<JsonObject>();
            public readonly HashSet<string> ClaimedKeys = new HashSet<string>();
            public readonly HashSet<int> FinishedStages = new HashSet<int>();
            /// <summary>As a referrer: {referred player id, stage id} not yet claimed, in arrival order.</summary>
            public readonly List<int[]> ReferralRewards = new List<int[]>();
        }

        private class Gift
        {
            public string Id;
            public Player Sender;
            public string From;
            public string To;
            public bool Ask;
            public bool Claimed;
            public DateTime Created;
            public DateTime Updated;
        }

        private class RewardKey
        {
            public Dictionary<int, int> Items;
            public DateTime ExpiresUtc;
        }

        private class Score
        {
            public Player Player;
            public int Value;
            public long Seq;
            public string Name;
        }

        private readonly List<Gift> m_Gifts = new List<Gift>();
        private readonly Dictionary<string, RewardKey> m_RewardKeys = new Dictionary<string, RewardKey>();
        private readonly Dictionary<string, string> m_SocialTokens = new Dictionary<string, string>();
        private readonly Dictionary<string, List<Score>> m_Boards = new Dictionary<string, List<Score>>();
        private readonly string m_IdSalt = NewHex().Substring(0, 10);
        private int m_NextObject;
        private long m_NextScore;

        /// <summary>The items of the letter the first POST /likeus of a player puts in its mail (item id → count); empty = none.</summary>
        public IDictionary<int, int> LikeUsReward { get; set; } = new Dictionary<int, int> { { 1, 10 } };
        /// <summary>How long a gift can be claimed (its "expire").</summary>
        public TimeSpan GiftLifetime { get; set; } = TimeSpan.FromDays(7);

        private void AddSocialRoutes()
        {
            m_Routes["POST /gift/send"] = SendGifts;
            m_Routes["GET /gift/to"] = GiftsTo;
            m_Routes["GET /gift/from"] = GiftsFrom;
            m_Routes["POST /gift/claim"] = ClaimGifts;
            m_Routes["GET /reward"] = GetLetters;
            m_Routes["POST /reward/claim/v2"] = ClaimLetters;
            m_Routes["POST /rewardkey/claim"] = ClaimRewardKey;
            m_Routes["POST /likeus"] = LikeUs;
            m_Routes["GET /user_complain"] = GetComplaints;
            m_Routes["POST /user_complain"] = SendComplaint;
            m_Routes["POST /user_complain/read"] = ReadComplaints;
            m_Routes["POST /profile/bind"] = Bind;
            m_Routes["POST /leaderboard/update"] = UpdateLeaderboard;
            m_Routes["POST /leaderboard/fetch"] = FetchLeaderboard;
            m_Routes["POST /referral/recordreferrer"] = RecordReferrer;
            m_Routes["POST /referral/finishstage"] = FinishStage;
            m_Routes["POST /referral/getrewards"] = GetReferralRewards;
            m_Routes["POST /referral/claimrewards"] = ClaimReferralRewards;
        }

        // ---- public writes of the store (for tests and an operator) ----

        /// <summary>Puts a reward letter (item id → count) in a device's player's mail (making the player if new); returns its _id.</summary>
        public string AddLetter(string deviceId, IDictionary<int, int> items, string title = "", string message = "", string code = "")
        {
            lock (m_Lock)
            {
                return AddLetter(FindOrAddPlayer(deviceId), items, title, message, code);
            }
        }

        /// <summary>A reward key that each player can claim once before expiresUtc (server clock, ClockOffset included).</summary>
        public void AddRewardKey(string key, IDictionary<int, int> items, DateTime expiresUtc)
        {
            lock (m_Lock)
            {
                m_RewardKeys[key] = new RewardKey { Items = new Dictionary<int, int>(items), ExpiresUtc = expiresUtc.ToUniversalTime() };
            }
        }

        /// <summary>A support reply in a device's player's messages (making the player if new), unread until POST /user_complain/read; returns its _id.</summary>
        public string AddComplainReply(string deviceId, string message)
        {
            lock (m_Lock)
            {
                Player p = FindOrAddPlayer(deviceId);
                JsonObject rec = NewComplaint(p, 1);
                rec["reply_message"] = message ?? "";
                p.Complaints.Add(rec);
                p.UnreadReplies++;
                return (string)rec["_id"];
            }
        }

        /// <summary>Makes a social login token known, standing for the social id it proves (for /profile/bind and login).</summary>
        public void AddSocialAccount(string facebookToken, string facebookId)
        {
            lock (m_Lock)
            {
                m_SocialTokens[facebookToken] = facebookId;
            }
        }

        // ---- gifts ----

        /// <summary>
        /// Body: targets[] (social ids, or player ids), ask, content. Each target answers "ok" (a
        /// gift stored), "self", or "repeated" (the same kind already sent to it this UTC day).
        /// </summary>
        private JsonObject SendGifts(Player p, string body, NameValueCollection query)
        {
            JsonObject req = ParseObject(body);
            List<string> targets = Strings(req, "targets");
            if (targets == null)
            {
                return Reply("PARAMS_ERROR", null);
            }
            bool ask = Bool(req, "ask");
            DateTime now = NowUtc();
            var data = new JsonObject();
            foreach (string to in targets)
            {
                if (to == "" || data.ContainsKey(to))
                {
                    continue;
                }
                string result = "ok";
                if (IsPlayer(p, to))
                {
                    result = "self";
                }
                else if (m_Gifts.Exists(g => g.Sender == p && g.To == to && g.Ask == ask && g.Created.Date == now.Date))
                {
                    result = "repeated";
                }
                else
                {
                    m_Gifts.Add(new Gift { Id = NewObjectId(), Sender = p, From = SocialId(p), To = to, Ask = ask, Created = now, Updated = now });
                }
                data[to] = result;
            }
            return Reply("SUCCESS", data);
        }

        /// <summary>The unclaimed, unexpired gifts sent to this player.</summary>
        private JsonObject GiftsTo(Player p, string body, NameValueCollection query)
        {
            DateTime now = NowUtc();
            return Reply("SUCCESS", GiftList(g => IsPlayer(p, g.To) && !g.Claimed && g.Created + GiftLifetime > now));
        }

        /// <summary>The unexpired gifts this player sent, claimed or not.</summary>
        private JsonObject GiftsFrom(Player p, string body, NameValueCollection query)
        {
            DateTime now = NowUtc();
            return Reply("SUCCESS", GiftList(g => g.Sender == p && g.Created + GiftLifetime > now));
        }

        /// <summary>Body giftIds[] → {id: true} for each unexpired gift to this player claimed now, false otherwise.</summary>
        private JsonObject ClaimGifts(Player p, string body, NameValueCollection query)
        {
            List<string> ids = Strings(ParseObject(body), "giftIds");
            if (ids == null)
            {
                return Reply("PARAMS_ERROR", null);
            }
            DateTime now = NowUtc();
            var data = new JsonObject();
            foreach (string id in ids)
            {
                Gift g = m_Gifts.Find(x => x.Id == id);
                bool ok = g != null && IsPlayer(p, g.To) && !g.Claimed && g.Created + GiftLifetime > now;
                if (ok)
                {
                    g.Claimed = true;
                    g.Updated = now;
                }
                if (!data.ContainsKey(id))
                {
                    data[id] = ok;
                }
            }
            return Reply("SUCCESS", data);
        }

        /// <summary>GiftData: status 0 sent / 1 claimed, 2 asked / 3 answered; type 0 (energy).</summary>
        private JsonArray GiftList(Predicate<Gift> match)
        {
            var list = new JsonArray();
            foreach (Gift g in m_Gifts)
            {
                if (match(g))
                {
                    list.Add(new JsonObject
                    {
                        ["_id"] = g.Id,
                        ["updatedAt"] = IsoTime(g.Updated),
                        ["createdAt"] = IsoTime(g.Created),
                        ["from"] = g.From,
                        ["to"] = g.To,
                        ["status"] = (g.Ask ? 2 : 0) + (g.Claimed ? 1 : 0),
                        ["expire"] = IsoTime(g.Created + GiftLifetime),
                        ["type"] = 0,
                        ["__v"] = 0,
                        ["ask"] = g.Ask,
                        ["name"] = PlayerName(g.Sender),
                        ["content"] = new JsonObject { ["amount"] = 1 },
                    });
                }
            }
            return list;
        }

        // ---- letters, reward keys, like-us ----

        private string AddLetter(Player p, IDictionary<int, int> items, string title, string message, string code)
        {
            string now = IsoTime(NowUtc());
            var content = new JsonObject();
            foreach (KeyValuePair<int, int> kv in items)
            {
                content[kv.Key.ToString(CultureInfo.InvariantCulture)] = kv.Value;
            }
            var letter = new JsonObject
            {
                ["_id"] = NewObjectId(),
                ["updatedAt"] = now,
                ["createdAt"] = now,
                ["playerId"] = p.Id,
                ["content"] = content,
                ["info"] = new JsonObject { ["title"] = title ?? "", ["message"] = message ?? "", ["code"] = code ?? "" },
                ["type"] = 0,
                ["status"] = 0,
                ["__v"] = 0,
            };
            p.Letters.Add(letter);
            return (string)letter["_id"];
        }

        /// <summary>[LetterRewards]: this player's letters not yet claimed (status 0).</summary>
        private JsonObject GetLetters(Player p, string body, NameValueCollection query)
        {
            var list = new JsonArray();
            foreach (JsonObject letter in p.Letters)
            {
                if (Int(letter, "status") == 0)
                {
                    list.Add(letter.DeepClone());
                }
            }
            return Reply("SUCCESS", list);
        }

        /// <summary>Body rewardIds[] → [{id, status}]: status true for each of this player's letters claimed now.</summary>
        private JsonObject ClaimLetters(Player p, string body, NameValueCollection query)
        {
            List<string> ids = Strings(ParseObject(body), "rewardIds");
            if (ids == null)
            {
                return Reply("PARAMS_ERROR", null);
            }
            var list = new JsonArray();
            foreach (string id in ids)
            {
                JsonObject letter = p.Letters.Find(l => Str(l, "_id") == id && Int(l, "status") == 0);
                if (letter != null)
                {
                    letter["status"] = 1;
                    letter["updatedAt"] = IsoTime(NowUtc());
                }
                list.Add(new JsonObject { ["id"] = id, ["status"] = letter != null });
            }
            return Reply("SUCCESS", list);
        }

        /// <summary>Body {rewardkey} → {itemId: count}, once per player; else a RewardKey* error.</summary>
        private JsonObject ClaimRewardKey(Player p, string body, NameValueCollection query)
        {
            string key = (Str(ParseObject(body), "rewardkey") ?? "").Trim();
            RewardKey rk;
            if (key == "")
            {
                return Reply("RewardKeyError", null);
            }
            if (!m_RewardKeys.TryGetValue(key, out rk))
            {
                return Reply("RewardKeyNotExistError", null);
            }
            if (p.ClaimedKeys.Contains(key))
            {
                return Reply("RewardKeyAlreadyClaimedError", null);
            }
            if (NowUtc() >= rk.ExpiresUtc)
            {
                return Reply("RewardKeyExpireError", null);
            }
            p.ClaimedKeys.Add(key);
            var data = new JsonObject();
            foreach (KeyValuePair<int, int> kv in rk.Items)
            {
                data[kv.Key.ToString(CultureInfo.InvariantCulture)] = kv.Value;
            }
            return Reply("SUCCESS", data);
        }

        /// <summary>Records the like; the first one puts a thanks letter of LikeUsReward in the player's mail.</summary>
        private JsonObject LikeUs(Player p, string body, NameValueCollection query)
        {
            if (!p.Liked)
            {
                p.Liked = true;
                if (LikeUsReward != null && LikeUsReward.Count > 0)
                {
                    AddLetter(p, LikeUsReward, "Thank you", "Thanks for liking our page!", "likeus");
                }
            }
            return Reply("SUCCESS", null);
        }

        // ---- support messages ----

        private static readonly string[] s_ComplainTexts =
        {
            "type", "PT", "email", "LevelId", "FBID", "FBName", "DeviceModule", "OSVersion", "CPU", "MemorySize", "locale",
        };

        /// <summary>Body: C2SSendComplain's fields; stored as the player's message (sourceType 0).</summary>
        private JsonObject SendComplaint(Player p, string body, NameValueCollection query)
        {
            JsonObject req = ParseObject(body);
            string text = Str(req, "user_message");
            if (string.IsNullOrEmpty(text))
            {
                return Reply("PARAMS_ERROR", null);
            }
            JsonObject rec = NewComplaint(p, 0);
            rec["user_message"] = text;
            foreach (string key in s_ComplainTexts)
            {
                rec[key] = Str(req, key) ?? "";
            }
            double iap;
            rec["IAP"] = double.TryParse(Str(req, "IAP"), NumberStyles.Float, CultureInfo.InvariantCulture, out iap) ? iap : 0;
            p.Complaints.Add(rec);
            return Reply("SUCCESS", null);
        }

        /// <summary>[ComplainMsg]: the player's messages and the replies, newest first.</summary>
        private JsonObject GetComplaints(Player p, string body, NameValueCollection query)
        {
            var list = new JsonArray();
            for (int i = p.Complaints.Count - 1; i >= 0; i--)
            {
                list.Add(p.Complaints[i].DeepClone());
            }
            return Reply("SUCCESS", list);
        }

        /// <summary>Marks the replies read: the next login answers has_unread_messages false.</summary>
        private JsonObject ReadComplaints(Player p, string body, NameValueCollection query)
        {
            p.UnreadReplies = 0;
            return Reply("SUCCESS", null);
        }

        private JsonObject NewComplaint(Player p, int sourceType)
        {
            DateTime now = NowUtc();
            return new JsonObject
            {
                ["_id"] = NewObjectId(),
                ["updateAt"] = IsoTime(now),
                ["createdAt"] = IsoTime(now),
                ["user_message"] = "",
                ["reply_message"] = "",
                ["sourceType"] = sourceType,
                ["_serverDate"] = now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture),
                ["_svrTs"] = new DateTimeOffset(now).ToUnixTimeMilliseconds(),
                ["PID"] = p.Id,
                ["__v"] = 0,
            };
        }

        // ---- social binding ----

        /// <summary>
        /// Query facebookToken (a token made known by AddSocialAccount, else FB_AUTH_ERROR) binds
        /// its social id to this player; PROFILE_EXISTS when another player with a profile holds it.
        /// </summary>
        private JsonObject Bind(Player p, string body, NameValueCollection query)
        {
            string social = SocialIdOfToken(query["facebookToken"]);
            if (social == null)
            {
                return Reply("FB_AUTH_ERROR", null);
            }
            Player owner = FindBySocial(social);
            if (owner != null && owner != p)
            {
                if (owner.Storage != null)
                {
                    return Reply("PROFILE_EXISTS", null);
                }
                owner.FacebookId = null;
            }
            p.FacebookId = social;
            return Reply("SUCCESS", null);
        }

        // ---- leaderboards ----

        /// <summary>Body activityId, stage, score, facebookName: keeps the player's best score on that board.</summary>
        private JsonObject UpdateLeaderboard(Player p, string body, NameValueCollection query)
        {
            JsonObject req = ParseObject(body);
            if (req == null || req["activityId"] == null || req["stage"] == null || req["score"] == null)
            {
                return Reply("PARAMS_ERROR", null);
            }
            string board = Int(req, "activityId") + "/" + Int(req, "stage");
            List<Score> scores;
            if (!m_Boards.TryGetValue(board, out scores))
            {
                scores = new List<Score>();
                m_Boards[board] = scores;
            }
            int value = Int(req, "score");
            Score s = scores.Find(x => x.Player == p);
            if (s == null)
            {
                s = new Score { Player = p, Value = value, Seq = m_NextScore++ };
                scores.Add(s);
            }
            else if (value > s.Value)
            {
                s.Value = value;
                s.Seq = m_NextScore++;
            }
            s.Name = Str(req, "facebookName") ?? s.Name;
            return Reply("SUCCESS", null);
        }

        /// <summary>Body activityId, stage → [LeaderBoardItem], highest score first, ties by earlier submission; rank from 0.</summary>
        private JsonObject FetchLeaderboard(Player p, string body, NameValueCollection query)
        {
            JsonObject req = ParseObject(body);
            if (req == null)
            {
                return Reply("PARAMS_ERROR", null);
            }
            List<Score> scores;
            var sorted = m_Boards.TryGetValue(Int(req, "activityId") + "/" + Int(req, "stage"), out scores) ? new List<Score>(scores) : new List<Score>();
            sorted.Sort((a, b) => a.Value != b.Value ? b.Value.CompareTo(a.Value) : a.Seq.CompareTo(b.Seq));
            var list = new JsonArray();
            for (int i = 0; i < sorted.Count; i++)
            {
                Score s = sorted[i];
                list.Add(new JsonObject
                {
                    ["facebookId"] = s.Player.FacebookId ?? "",
                    ["playerId"] = s.Player.Id,
                    ["facebookName"] = s.Name ?? "",
                    ["score"] = s.Value,
                    ["rank"] = i,
                });
            }
            return Reply("SUCCESS", list);
        }

        // ---- referrals ----

        /// <summary>Body code: another player's referralCode becomes this player's referrer, once.</summary>
        private JsonObject RecordReferrer(Player p, string body, NameValueCollection query)
        {
            string code = (Str(ParseObject(body), "code") ?? "").Trim();
            Player referrer = null;
            foreach (Player q in m_ByDevice.Values)
            {
                if (code != "" && string.Equals(q.ReferralCode, code, StringComparison.OrdinalIgnoreCase))
                {
                    referrer = q;
                }
            }
            if (referrer == null)
            {
                return Reply("PARAMS_ERROR", null);
            }
            if (referrer == p || referrer.ReferrerId == p.Id || (p.ReferrerId != 0 && p.ReferrerId != referrer.Id))
            {
                return Reply("FAILURE", null);
            }
            p.ReferrerId = referrer.Id;
            return Reply("SUCCESS", null);
        }

        /// <summary>Body stageId: a referred player's first finish of a stage gives its referrer a pending reward.</summary>
        private JsonObject FinishStage(Player p, string body, NameValueCollection query)
        {
            int stage = Int(ParseObject(body), "stageId");
            if (stage <= 0)
            {
                return Reply("PARAMS_ERROR", null);
            }
            Player referrer = FindPlayer(p.ReferrerId);
            if (referrer == null)
            {
                return Reply("FAILURE", null);
            }
            if (p.FinishedStages.Add(stage))
            {
                referrer.ReferralRewards.Add(new[] { p.Id, stage });
            }
            return Reply("SUCCESS", null);
        }

        /// <summary>{rewards: [{playerId, stageId}]}: this player's pending referral rewards.</summary>
        private JsonObject GetReferralRewards(Player p, string body, NameValueCollection query)
        {
            var list = new JsonArray();
            foreach (int[] r in p.ReferralRewards)
            {
                list.Add(new JsonObject { ["playerId"] = r[0], ["stageId"] = r[1] });
            }
            return Reply("SUCCESS", new JsonObject { ["rewards"] = list });
        }

        /// <summary>Body rewards[{playerId, stageId}], rewardGems: all are claimed if each is pending, else none (FAILURE).</summary>
        private JsonObject ClaimReferralRewards(Player p, string body, NameValueCollection query)
        {
            JsonObject req = ParseObject(body);
            var rewards = req != null ? req["rewards"] as JsonArray : null;
            if (rewards == null || rewards.Count == 0 || Int(req, "rewardGems") < 0)
            {
                return Reply("PARAMS_ERROR", null);
            }
            var left = new List<int[]>(p.ReferralRewards);
            foreach (JsonNode n in rewards)
            {
                var r = n as JsonObject;
                int at = r == null ? -1 : left.FindIndex(x => x[0] == Int(r, "playerId") && x[1] == Int(r, "stageId"));
                if (at < 0)
                {
                    return Reply("FAILURE", null);
                }
                left.RemoveAt(at);
            }
            p.ReferralRewards.Clear();
            p.ReferralRewards.AddRange(left);
            return Reply("SUCCESS", null);
        }

        // ---- helpers ----

        private Player FindPlayer(int id)
        {
            foreach (Player q in m_ByDevice.Values)
            {
                if (q.Id == id)
                {
                    return q;
                }
            }
            return null;
        }

        private Player FindBySocial(string socialId)
        {
            foreach (Player q in m_ByDevice.Values)
            {
                if (socialId != null && q.FacebookId == socialId)
                {
                    return q;
                }
            }
            return null;
        }

        private string SocialIdOfToken(string token)
        {
            string id;
            return !string.IsNullOrEmpty(token) && m_SocialTokens.TryGetValue(token, out id) ? id : null;
        }

        /// <summary>A player is named by its social id, or by its player id when it has none.</summary>
        private static string SocialId(Player p)
        {
            return p.FacebookId ?? p.Id.ToString(CultureInfo.InvariantCulture);
        }

        private static bool IsPlayer(Player p, string id)
        {
            return id == p.Id.ToString(CultureInfo.InvariantCulture) || (p.FacebookId != null && id == p.FacebookId);
        }

        /// <summary>The social name the player's stored profile holds (storage.basic.fbName), or "".</summary>
        private static string PlayerName(Player p)
        {
            var basic = p.Storage != null ? p.Storage["basic"] as JsonObject : null;
            return Str(basic, "fbName") ?? "";
        }

        /// <summary>24 hex digits as a document store makes them: seconds, a per-server part, a counter.</summary>
        private string NewObjectId()
        {
            return NowSeconds().ToString("x8") + m_IdSalt + (m_NextObject++ & 0xFFFFFF).ToString("x6");
        }

        private static string IsoTime(DateTime utc)
        {
            return utc.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture);
        }

        private static List<string> Strings(JsonObject o, string key)
        {
            var arr = o != null ? o[key] as JsonArray : null;
            if (arr == null)
            {
                return null;
            }
            var list = new List<string>();
            foreach (JsonNode n in arr)
            {
                if (n is JsonValue)
                {
                    string s;
                    list.Add(((JsonValue)n).TryGetValue(out s) ? s : n.ToJsonString());
                }
            }
            return list;
        }
    }
}
