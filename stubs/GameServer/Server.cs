// Stands in for the game's server: the HTTP paths of the game's C2S requests, answered from players and profiles kept in memory (the social paths are in Social.cs), and an NTP answer on UDP.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
    /// <summary>
    /// One running server on 127.0.0.1. Requests are answered one at a time, in arrival order.
    /// Replies are {"errno":int,"errmsg":string,"data":...}; errno comes from the httperrorcode
    /// table (the game's own file when found, else DefaultCodes).
    /// </summary>
    public partial class Server : IDisposable
    {
        /// <summary>The app secret of the build the game runs (Config.GetAppSecret, RELEASE branch).</summary>
        public const string DefaultAppSecret = "YOUR_APP_SECRET";

        /// <summary>The httperrorcode table as the game ships it, relative to the repository root.</summary>
        public const string GameCodesPath = "JALDATIX/Assets/StreamingAssets/data_common.ab/httperrorcode.json";

        private partial class Player
        {
            public int Id;
            public string DeviceId;
            public string ReferralCode;
            public string Token;
            public string Secret;
            public long LastSeenMs;
            public JsonObject Storage;
            public long UpdatedAt;
            public int Platform;
            public int ClientVersion;
            public string AppleId;
            public string FacebookId;
        }

        private delegate JsonObject Handler(Player player, string body, NameValueCollection query);

        private static readonly DateTime s_NtpEpoch = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private readonly object m_Lock = new object();
        private readonly Dictionary<string, Player> m_ByDevice = new Dictionary<string, Player>();
        private readonly Dictionary<string, Player> m_ByToken = new Dictionary<string, Player>();
        /// <summary>Keyed by method and path, e.g. "POST /profile/create".</summary>
        private readonly Dictionary<string, Handler> m_Routes = new Dictionary<string, Handler>();
        private Dictionary<string, int> m_Codes;
        private int m_NextPlayerId = 1;
        private HttpListener m_Http;
        private Socket m_Ntp;
        private Thread m_HttpThread;
        private Thread m_NtpThread;
        private volatile bool m_Running;

        public int Port { get; private set; }
        /// <summary>The UDP port of the NTP answer, or -1 when none was started.</summary>
        public int NtpPort { get; private set; }
        public string Url { get { return "http://127.0.0.1:" + Port; } }
        public string AppSecret { get; private set; }
        /// <summary>Where the error codes came from: a file path, or "built-in".</summary>
        public string CodesSource { get; private set; }
        /// <summary>A session token unused for this long answers TOKEN_EXPIRE; 0 = never.</summary>
        public long TokenLifetimeSeconds { get; set; }
        /// <summary>Added to the machine's clock for every time the server gives out (HTTP and NTP).</summary>
        public TimeSpan ClockOffset { get; set; }
        /// <summary>The login reply's data.config; defaults to every section the client reads, empty.</summary>
        public JsonObject ClientConfig { get; set; }
        // Views of sections of ClientConfig (a section missing from it is made when set).
        /// <summary>config.versionLimit.targetVersion: the version the client is offered.</summary>
        public int TargetVersion { get { return ConfigInt("versionLimit", "targetVersion"); } set { SetConfig("versionLimit", "targetVersion", value); } }
        /// <summary>config.switchFlag.vipCustomer.</summary>
        public int VipCustomer { get { return ConfigInt("switchFlag", "vipCustomer"); } set { SetConfig("switchFlag", "vipCustomer", value); } }
        /// <summary>config.crossPromo.promotions (the live array; a set value is copied).</summary>
        public JsonArray CrossPromotions { get { return ConfigValue("crossPromo", "promotions") as JsonArray; } set { SetConfig("crossPromo", "promotions", value); } }
        /// <summary>config.activities: ActivityRemoteCfg objects (the live array; a set value is copied).</summary>
        public JsonArray Activities { get { return ConfigValue(null, "activities") as JsonArray; } set { SetConfig(null, "activities", value); } }
        /// <summary>config.festivalOffers: OfferRemoteCfg objects (the live array; a set value is copied).</summary>
        public JsonArray FestivalOffers { get { return ConfigValue(null, "festivalOffers") as JsonArray; } set { SetConfig(null, "festivalOffers", value); } }
        /// <summary>config.piggybank: PiggyBankCfg objects (the live array; a set value is copied).</summary>
        public JsonArray PiggyBank { get { return ConfigValue(null, "piggybank") as JsonArray; } set { SetConfig(null, "piggybank", value); } }
        /// <summary>The login reply's switchPaymentLevelId; defaults to the client's own default level.</summary>
        public int PaymentLevelId { get; set; }
        /// <summary>Called with one line per request answered (method, path, errno).</summary>
        public Action<string> RequestLogged { get; set; }

        /// <summary>
        /// Starts listening. A port of 0 takes a free one (read Port / NtpPort); a negative ntpPort
        /// starts no NTP answer. appSecret null = DefaultAppSecret; codesPath null = the game's table
        /// if found (see FindGameCodes), else DefaultCodes.
        /// </summary>
        public static Server Start(int httpPort, int ntpPort, string appSecret = null, string codesPath = null)
        {
            var server = new Server();
            server.AppSecret = string.IsNullOrEmpty(appSecret) ? DefaultAppSecret : appSecret;
            server.Open(httpPort, ntpPort, codesPath);
            return server;
        }

        private Server()
        {
            TokenLifetimeSeconds = 86400;
            PaymentLevelId = 1101;
            ClientConfig = new JsonObject
            {
                ["switchFlag"] = new JsonObject { ["starterPack"] = 1, ["vipCustomer"] = 0, ["ecpm"] = false },
                ["crossPromo"] = new JsonObject { ["promotions"] = new JsonArray() },
                ["versionLimit"] = new JsonObject { ["minVersion"] = 0, ["targetVersion"] = 0 },
                ["activities"] = new JsonArray(),
                ["festivalOffers"] = new JsonArray(),
                ["piggybank"] = new JsonArray(),
            };
            m_Routes["POST /profile/create"] = CreateProfile;
            m_Routes["POST /profile/update"] = UpdateProfile;
            m_Routes["POST /profile/update_delta"] = UpdateProfileDelta;
            m_Routes["GET /profile/get"] = GetProfile;
            m_Routes["GET /session/heartBeat"] = HeartBeat;
            AddSocialRoutes();
        }

        private void Open(int httpPort, int ntpPort, string codesPath)
        {
            string source;
            m_Codes = LoadCodes(codesPath ?? FindGameCodes(), out source);
            CodesSource = source;
            m_Running = true;
            NtpPort = -1;
            if (ntpPort >= 0)
            {
                m_Ntp = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                m_Ntp.Bind(new IPEndPoint(IPAddress.Loopback, ntpPort));
                m_Ntp.ReceiveTimeout = 250;
                NtpPort = ((IPEndPoint)m_Ntp.LocalEndPoint).Port;
                m_NtpThread = new Thread(ServeNtp) { IsBackground = true, Name = "GameServer NTP" };
                m_NtpThread.Start();
            }
            if (httpPort == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                httpPort = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = httpPort;
            m_Http = new HttpListener();
            m_Http.Prefixes.Add("http://127.0.0.1:" + httpPort + "/");
            m_Http.Start();
            m_HttpThread = new Thread(ServeHttp) { IsBackground = true, Name = "GameServer HTTP" };
            m_HttpThread.Start();
        }

        public void Dispose()
        {
            if (!m_Running)
            {
                return;
            }
            m_Running = false;
            try { m_Http.Close(); } catch (Exception) { }
            if (m_Ntp != null)
            {
                m_Ntp.Close();
            }
            m_HttpThread.Join(2000);
            if (m_NtpThread != null)
            {
                m_NtpThread.Join(2000);
            }
        }

        // ---- public reads and writes of the store (for tests) ----

        /// <summary>The errno number of a httperrorcode name (e.g. "SUCCESS"); 0 when unknown.</summary>
        public int Code(string name)
        {
            int v;
            return m_Codes.TryGetValue(name, out v) ? v : 0;
        }

        public IReadOnlyDictionary<string, int> Codes { get { return m_Codes; } }

        /// <summary>The player id given to a device id, or 0 when that device never logged in.</summary>
        public int GetPlayerId(string deviceId)
        {
            lock (m_Lock)
            {
                Player p;
                return m_ByDevice.TryGetValue(deviceId ?? "", out p) ? p.Id : 0;
            }
        }

        /// <summary>The stored storage JSON (the object under "storage") of a device's player, or null.</summary>
        public string GetProfile(string deviceId)
        {
            lock (m_Lock)
            {
                Player p;
                return m_ByDevice.TryGetValue(deviceId ?? "", out p) && p.Storage != null ? p.Storage.ToJsonString() : null;
            }
        }

        /// <summary>The updatedAt (unix milliseconds) of a device's stored profile, or 0.</summary>
        public long GetProfileUpdatedAt(string deviceId)
        {
            lock (m_Lock)
            {
                Player p;
                return m_ByDevice.TryGetValue(deviceId ?? "", out p) && p.Storage != null ? p.UpdatedAt : 0;
            }
        }

        /// <summary>
        /// Stores a storage JSON object for a device's player (making the player if new), as an
        /// upload from another device would; returns the player id.
        /// </summary>
        public int PutProfile(string deviceId, string storageJson)
        {
            var storage = JsonNode.Parse(storageJson) as JsonObject;
            if (storage == null)
            {
                throw new ArgumentException("storage must be a JSON object", "storageJson");
            }
            lock (m_Lock)
            {
                Player p = FindOrAddPlayer(deviceId);
                p.Storage = storage;
                p.UpdatedAt = NowMs();
                return p.Id;
            }
        }

        // ---- HTTP ----

        private void ServeHttp()
        {
            while (m_Running)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = m_Http.GetContext();
                }
                catch (Exception)
                {
                    break;
                }
                try
                {
                    Answer(ctx);
                }
                catch (Exception e)
                {
                    Log(ctx.Request.HttpMethod + " " + ctx.Request.Url.AbsolutePath + " failed: " + e.Message);
                    try { ctx.Response.StatusCode = 500; ctx.Response.Close(); } catch (Exception) { }
                }
            }
        }

        private void Answer(HttpListenerContext ctx)
        {
            HttpListenerRequest req = ctx.Request;
            string path = req.Url.AbsolutePath;
            string body = "";
            if (req.HasEntityBody)
            {
                using (var reader = new StreamReader(req.InputStream, new UTF8Encoding(false)))
                {
                    body = reader.ReadToEnd();
                }
            }
            int status = 200;
            JsonObject reply;
            lock (m_Lock)
            {
                reply = Dispatch(req.HttpMethod, path, req.QueryString, body, req.RemoteEndPoint, ref status);
            }
            byte[] bytes = Encoding.UTF8.GetBytes(reply.ToJsonString());
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "application/json; charset=utf-8";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
            Log(req.HttpMethod + " " + path + " errno=" + reply["errno"] + (status != 200 ? " http=" + status : ""));
        }

        private JsonObject Dispatch(string method, string path, NameValueCollection query, string body, IPEndPoint from, ref int status)
        {
            if (path == "/session/login")
            {
                if (method != "POST")
                {
                    status = 405;
                    return Reply("FAILURE", null);
                }
                return Login(body, from);
            }
            Handler route;
            if (!m_Routes.TryGetValue(method + " " + path, out route))
            {
                status = m_Routes.ContainsKey("GET " + path) || m_Routes.ContainsKey("POST " + path) ? 405 : 404;
                return Reply("FAILURE", null);
            }
            Player player;
            string failure = Authenticate(method, query, body, out player);
            if (failure != null)
            {
                return Reply(failure, null);
            }
            return route(player, body, query);
        }

        /// <summary>
        /// The token in the query names the session: unknown = TOKEN_ERROR, replaced by a later
        /// login of the same player = SESSION_ERROR, unused for TokenLifetimeSeconds = TOKEN_EXPIRE.
        /// A POST also carries checksum = SHA1hex(body + the session's secret).
        /// </summary>
        private string Authenticate(string method, NameValueCollection query, string body, out Player player)
        {
            string token = query["token"];
            if (string.IsNullOrEmpty(token) || !m_ByToken.TryGetValue(token, out player))
            {
                player = null;
                return "TOKEN_ERROR";
            }
            if (player.Token != token)
            {
                return "SESSION_ERROR";
            }
            long now = NowMs();
            if (TokenLifetimeSeconds > 0 && now - player.LastSeenMs > TokenLifetimeSeconds * 1000)
            {
                return "TOKEN_EXPIRE";
            }
            if (method == "POST" && !SameHash(query["checksum"], Sha1Hex(body + player.Secret)))
            {
                return "CHECKSUM_ERROR";
            }
            player.LastSeenMs = now;
            return null;
        }

        /// <summary>
        /// Body: C2SLogin's fields. checksum = SHA1hex(deviceId + app secret). The device's player
        /// (new or known; or the player a known facebookToken's social id is bound to, which the
        /// device then stands for) gets a new session token and secret.
        /// </summary>
        private JsonObject Login(string body, IPEndPoint from)
        {
            JsonObject req = ParseObject(body);
            string deviceId = Str(req, "deviceId");
            if (req == null || string.IsNullOrEmpty(deviceId))
            {
                return Reply("PARAMS_ERROR", null);
            }
            if (!SameHash(Str(req, "checksum"), Sha1Hex(deviceId + AppSecret)))
            {
                return Reply("CHECKSUM_ERROR", null);
            }
            Player p = FindBySocial(SocialIdOfToken(Str(req, "facebookToken")));
            if (p != null)
            {
                m_ByDevice[deviceId] = p;
            }
            else
            {
                p = FindOrAddPlayer(deviceId);
            }
            p.Token = NewHex();
            p.Secret = NewHex();
            p.LastSeenMs = NowMs();
            m_ByToken[p.Token] = p;
            p.Platform = Int(req, "platform");
            p.ClientVersion = Int(req, "clientVersion");
            if (!string.IsNullOrEmpty(Str(req, "appleId")))
            {
                p.AppleId = Str(req, "appleId");
            }
            if (!string.IsNullOrEmpty(Str(req, "facebookId")))
            {
                p.FacebookId = Str(req, "facebookId");
            }

            var data = new JsonObject
            {
                ["token"] = p.Token,
                ["secret"] = p.Secret,
                ["playerId"] = p.Id,
                ["timestamp"] = p.LastSeenMs,
                ["has_unread_messages"] = p.UnreadReplies > 0,
                ["config"] = ClientConfig != null ? ClientConfig.DeepClone() : new JsonObject(),
                ["region"] = new JsonObject
                {
                    ["ip"] = from != null ? from.Address.ToString() : "",
                    ["country_code"] = "",           // no address lookup on a local server
                    ["country_name"] = "",
                    ["time_zone"] = TimeZoneInfo.Local.Id,
                    ["latitude"] = 0,
                },
                ["referralCode"] = p.ReferralCode,
                ["switchPaymentLevelId"] = PaymentLevelId,
            };
            if (Bool(req, "getProfile") && p.Storage != null)
            {
                data["profileData"] = new JsonObject { ["storage"] = p.Storage.DeepClone(), ["updatedAt"] = p.UpdatedAt };
            }
            return Reply("SUCCESS", data);
        }

        /// <summary>Body {"storage":{...}}; a player holds one profile, so a second create is PROFILE_EXISTS.</summary>
        private JsonObject CreateProfile(Player p, string body, NameValueCollection query)
        {
            JsonObject storage = BodyStorage(body);
            if (storage == null)
            {
                return Reply("PARAMS_ERROR", null);
            }
            if (p.Storage != null)
            {
                return Reply("PROFILE_EXISTS", null);
            }
            p.Storage = storage;
            p.UpdatedAt = NowMs();
            return Reply("SUCCESS", new JsonObject { ["updatedAt"] = p.UpdatedAt });
        }

        /// <summary>Body {"storage":{...}} replaces the whole stored profile.</summary>
        private JsonObject UpdateProfile(Player p, string body, NameValueCollection query)
        {
            JsonObject storage = BodyStorage(body);
            if (storage == null)
            {
                return Reply("PARAMS_ERROR", null);
            }
            p.Storage = storage;
            p.UpdatedAt = NowMs();
            return Reply("SUCCESS", new JsonObject { ["updatedAt"] = p.UpdatedAt });
        }

        /// <summary>
        /// Body: flat dotted keys ("storage.currency.tp": 5, "storage.mapProxy.maps.0": {...}),
        /// each set at its path: a number segment indexes an array (growing it with nulls), missing
        /// objects are made on the way. All keys apply, or none (PARAMS_ERROR).
        /// </summary>
        private JsonObject UpdateProfileDelta(Player p, string body, NameValueCollection query)
        {
            JsonObject delta = ParseObject(body);
            if (delta == null)
            {
                return Reply("PARAMS_ERROR", null);
            }
            if (p.Storage == null)
            {
                return Reply("PROFILE_NOT_EXISTS", null);
            }
            var root = new JsonObject { ["storage"] = p.Storage.DeepClone() };
            foreach (KeyValuePair<string, JsonNode> kv in delta)
            {
                if (!kv.Key.StartsWith("storage.", StringComparison.Ordinal) || !SetPath(root, kv.Key.Split('.'), kv.Value == null ? null : kv.Value.DeepClone()))
                {
                    return Reply("PARAMS_ERROR", null);
                }
            }
            var storage = root["storage"] as JsonObject;
            if (storage == null)
            {
                return Reply("PARAMS_ERROR", null);
            }
            root.Remove("storage");
            p.Storage = storage;
            p.UpdatedAt = NowMs();
            return Reply("SUCCESS", new JsonObject { ["updatedAt"] = p.UpdatedAt });
        }

        private JsonObject GetProfile(Player p, string body, NameValueCollection query)
        {
            if (p.Storage == null)
            {
                return Reply("PROFILE_NOT_EXISTS", null);
            }
            return Reply("SUCCESS", new JsonObject { ["storage"] = p.Storage.DeepClone(), ["updatedAt"] = p.UpdatedAt });
        }

        private JsonObject HeartBeat(Player p, string body, NameValueCollection query)
        {
            return Reply("SUCCESS", new JsonObject { ["timestamp"] = NowMs() });
        }

        private static bool SetPath(JsonNode node, string[] segs, JsonNode value)
        {
            for (int i = 0; i < segs.Length; i++)
            {
                bool last = i == segs.Length - 1;
                JsonNode child = null;
                var obj = node as JsonObject;
                var arr = node as JsonArray;
                int index;
                bool isIndex = int.TryParse(segs[i], out index) && index >= 0;
                if (obj != null)
                {
                    child = last ? null : obj[segs[i]];
                    if (last || !(child is JsonObject || child is JsonArray))
                    {
                        child = last ? value : new JsonObject();
                        obj[segs[i]] = child;
                    }
                }
                else if (arr != null && isIndex)
                {
                    while (arr.Count <= index)
                    {
                        arr.Add(null);
                    }
                    child = last ? null : arr[index];
                    if (last || !(child is JsonObject || child is JsonArray))
                    {
                        child = last ? value : new JsonObject();
                        arr[index] = child;
                    }
                }
                else
                {
                    return false;
                }
                node = child;
            }
            return true;
        }

        // ---- NTP ----

        /// <summary>Answers each 48-byte client request (mode 3) with a server reply (mode 4) holding the server's time.</summary>
        private void ServeNtp()
        {
            var buf = new byte[512];
            while (m_Running)
            {
                EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                int n;
                try
                {
                    n = m_Ntp.ReceiveFrom(buf, ref from);
                }
                catch (SocketException)
                {
                    continue;
                }
                catch (ObjectDisposedException)
                {
                    break;
                }
                DateTime received = NowUtc();
                if (n < 48 || (buf[0] & 7) != 3)
                {
                    continue;
                }
                var r = new byte[48];
                int version = (buf[0] >> 3) & 7;
                r[0] = (byte)((version == 0 ? 3 : version) << 3 | 4);  // leap 0, client's version, mode 4 (server)
                r[1] = 1;                                               // stratum 1: its own clock
                r[2] = buf[2];                                          // poll, as asked
                r[3] = unchecked((byte)(sbyte)-20);                     // precision about a microsecond
                Encoding.ASCII.GetBytes("LOCL", 0, 4, r, 12);           // reference id
                WriteTimestamp(r, 16, received);                        // reference
                Array.Copy(buf, 40, r, 24, 8);                          // originate = the client's transmit
                WriteTimestamp(r, 32, received);                        // receive
                DateTime sent = NowUtc();
                WriteTimestamp(r, 40, sent);                            // transmit
                try
                {
                    m_Ntp.SendTo(r, from);
                }
                catch (Exception)
                {
                    continue;
                }
                Log("NTP " + from + " time=" + new DateTimeOffset(sent).ToUnixTimeSeconds());
            }
        }

        private static void WriteTimestamp(byte[] b, int at, DateTime utc)
        {
            long ticks = (utc - s_NtpEpoch).Ticks;
            uint secs = unchecked((uint)(ticks / TimeSpan.TicksPerSecond));
            uint frac = (uint)((ulong)(ticks % TimeSpan.TicksPerSecond) * 0x100000000UL / (ulong)TimeSpan.TicksPerSecond);
            for (int i = 0; i < 4; i++)
            {
                b[at + i] = (byte)(secs >> (24 - 8 * i));
                b[at + 4 + i] = (byte)(frac >> (24 - 8 * i));
            }
        }

        // ---- helpers ----

        private Player FindOrAddPlayer(string deviceId)
        {
            Player p;
            if (!m_ByDevice.TryGetValue(deviceId, out p))
            {
                p = new Player { Id = m_NextPlayerId++, DeviceId = deviceId };
                p.ReferralCode = "C" + ToBase36(p.Id).PadLeft(6, '0');
                m_ByDevice[deviceId] = p;
            }
            return p;
        }

        private JsonNode ConfigValue(string section, string key)
        {
            lock (m_Lock)
            {
                var parent = (section == null ? ClientConfig : ClientConfig != null ? ClientConfig[section] : null) as JsonObject;
                return parent != null ? parent[key] : null;
            }
        }

        private int ConfigInt(string section, string key)
        {
            int v;
            JsonNode n = ConfigValue(section, key);
            return n is JsonValue && int.TryParse(n.ToJsonString().Trim('"'), out v) ? v : 0;
        }

        private void SetConfig(string section, string key, JsonNode value)
        {
            lock (m_Lock)
            {
                ClientConfig = ClientConfig ?? new JsonObject();
                JsonObject parent = ClientConfig;
                if (section != null)
                {
                    parent = ClientConfig[section] as JsonObject;
                    if (parent == null)
                    {
                        parent = new JsonObject();
                        ClientConfig[section] = parent;
                    }
                }
                parent[key] = value == null ? null : value.DeepClone();
            }
        }

        private JsonObject Reply(string code, JsonNode data)
        {
            return new JsonObject
            {
                ["errno"] = Code(code),
                ["errmsg"] = code == "SUCCESS" ? "" : code,
                ["data"] = data ?? new JsonObject(),
            };
        }

        private void Log(string line)
        {
            Action<string> log = RequestLogged;
            if (log != null)
            {
                log(line);
            }
        }

        private DateTime NowUtc()
        {
            return DateTime.UtcNow + ClockOffset;
        }

        private long NowMs()
        {
            return new DateTimeOffset(NowUtc()).ToUnixTimeMilliseconds();
        }

        private long NowSeconds()
        {
            return new DateTimeOffset(NowUtc()).ToUnixTimeSeconds();
        }

        public static string Sha1Hex(string text)
        {
            byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(text));
            return Convert.ToHexString(hash).ToLowerInvariant();
        }

        private static bool SameHash(string given, string expected)
        {
            return !string.IsNullOrEmpty(given) && string.Equals(given.Trim(), expected, StringComparison.OrdinalIgnoreCase);
        }

        private static string NewHex()
        {
            return Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
        }

        private static string ToBase36(int v)
        {
            const string digits = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            string s = "";
            do
            {
                s = digits[v % 36] + s;
                v /= 36;
            }
            while (v > 0);
            return s;
        }

        private static JsonObject ParseObject(string text)
        {
            try
            {
                return JsonNode.Parse(text) as JsonObject;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static JsonObject BodyStorage(string body)
        {
            JsonObject req = ParseObject(body);
            var storage = req != null ? req["storage"] as JsonObject : null;
            if (storage != null)
            {
                req.Remove("storage");
            }
            return storage;
        }

        private static string Str(JsonObject o, string key)
        {
            var v = o != null ? o[key] as JsonValue : null;
            if (v == null)
            {
                return null;
            }
            string s;
            return v.TryGetValue(out s) ? s : v.ToJsonString();
        }

        private static int Int(JsonObject o, string key)
        {
            int i;
            return int.TryParse(Str(o, key), out i) ? i : 0;
        }

        private static bool Bool(JsonObject o, string key)
        {
            string s = Str(o, key);
            return s == "true" || s == "True" || (s != null && s != "0" && int.TryParse(s, out _));
        }

        // ---- error codes ----

        /// <summary>The codes used when the game's httperrorcode table is not found.</summary>
        public static Dictionary<string, int> DefaultCodes()
        {
            // In the order of the table's fields, numbered from 0 (the game's shipped table holds the same).
            string[] names =
            {
                "SUCCESS", "FAILURE", "PARAMS_ERROR", "PROFILE_ERROR", "PROFILE_EXISTS", "PROFILE_NOT_EXISTS",
                "PAYMENT_ERROR", "PAYMENT_NOT_EXIST", "PAYMENT_FULFILLED", "PAYMENT_VERIFY_ERROR", "FB_AUTH_ERROR",
                "FB_AUTH_EXPIRE", "TOKEN_ERROR", "TOKEN_EXPIRE", "CHECKSUM_ERROR", "HTTP_ERR", "NET_TIMEOUT", "NET_ERR",
                "FB_LOGIN_ERR", "SESSION_ERROR", "SESSION_EXPIRE", "SESSION_HB_ERROR", "SESSION_SERVER_MAINTAINING_ERROR",
                "DATABASE_UNKNOWN", "RewardKeyError", "RewardKeyNotExistError", "RewardKeyAlreadyClaimedError",
                "RewardKeyExpireError",
            };
            var codes = new Dictionary<string, int>();
            for (int i = 0; i < names.Length; i++)
            {
                codes[names[i]] = i;
            }
            return codes;
        }

        /// <summary>
        /// The game's httperrorcode.json: GameCodesPath under the working folder or one of its (or
        /// this program's folder's) parents, or StreamingAssets/data_common.ab/httperrorcode.json in
        /// a game output folder; null when none is found.
        /// </summary>
        public static string FindGameCodes()
        {
            var starts = new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory };
            foreach (string start in starts)
            {
                for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                {
                    foreach (string rel in new[] { GameCodesPath, "StreamingAssets/data_common.ab/httperrorcode.json" })
                    {
                        string path = Path.Combine(d.FullName, rel);
                        if (File.Exists(path))
                        {
                            return path;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Row 0 of the table (a JSON array of rows, as the game reads it), each numeric field a
        /// code; names the file lacks keep their default.
        /// </summary>
        private static Dictionary<string, int> LoadCodes(string path, out string source)
        {
            Dictionary<string, int> codes = DefaultCodes();
            source = "built-in";
            if (path == null)
            {
                return codes;
            }
            JsonNode root = JsonNode.Parse(File.ReadAllText(path), null,
                new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
            var row = (root is JsonArray && root.AsArray().Count > 0 ? root[0] : root) as JsonObject;
            if (row == null)
            {
                throw new InvalidDataException(path + ": no httperrorcode row");
            }
            foreach (KeyValuePair<string, JsonNode> kv in row)
            {
                int v;
                if (kv.Key != "id" && kv.Value is JsonValue && int.TryParse(kv.Value.ToJsonString().Trim('"'), out v))
                {
                    codes[kv.Key] = v;
                }
            }
            source = path;
            return codes;
        }
    }
}
