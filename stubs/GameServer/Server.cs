// Stand-in for the game's server: an HttpListener on 127.0.0.1 answering every packet of NetworkManager.E_Packet
// (POST, JSON, `error` codes of ErrorDefinition) from the state it keeps in memory; any GET answers 200 (the network check);
// POST .../webhook prints the chat message posted to it (the Jandi webhook of the app events).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
	public class Server
	{
		// ErrorDefinition
		public const int WRONG_ACCESS_TOKEN = 401, WRONG_PARAMS = 1001, WRONG_USER = 1002, NO_USERDATA = 1003, JEWEL_HACK_SUSPECT = 1004, UPDATE_DENY = 1005;

		// the jewel shop: id (the game's OnClickPurchase maps 1..6 to its store codes), store code, jewels, price (shop table)
		static readonly (int id, string code, int jewel, float price)[] Products = {
			(1, "st_price_tier_003", 100, 0.99f), (2, "st_price_tier_007", 330, 2.99f), (3, "st_price_tier_015", 550, 4.99f),
			(4, "st_price_tier_030", 1150, 9.99f), (5, "st_price_tier_060", 2400, 19.99f), (6, "st_price_tier_080", 6250, 49.99f)
		};
		static readonly int[] ItemIds = { 11, 12 }, BoosterIds = { 21, 22, 23 };

		public readonly Dictionary<int, User> Users = new Dictionary<int, User>();
		readonly List<string> _log = new List<string>();
		public List<string> Log { get { lock (this) return new List<string>(_log); } }   // each packet and answer, as printed
		public TextWriter Output;
		public int TokenSeconds;
		public int Version = 31, ForceUpdate;   // the app version /config answers, and whether the update is forced (1)
		public int Port { get; }
		public string Url { get { return "http://127.0.0.1:" + Port + "/v1"; } }

		readonly Dictionary<string, int> _devices = new Dictionary<string, int>();   // device id -> uid last signed in there
		readonly byte[] _key = RandomNumberGenerator.GetBytes(32);
		HttpListener _listener;
		int _nextUid = 1001;

		public Server(int port, int tokenSeconds)
		{
			Port = port;
			TokenSeconds = tokenSeconds;
		}

		public void Start()
		{
			_listener = new HttpListener();
			_listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
			_listener.Start();
			new Thread(Loop) { IsBackground = true }.Start();
		}

		public void Stop()
		{
			_listener.Close();
		}

		public User AddUser(string facebookId = "0")
		{
			lock (this) {
				User user = new User { uid = _nextUid++, facebook_id = facebookId, reg_date = Now(), login_date = Now() };
				Users[user.uid] = user;
				return user;
			}
		}

		void Loop()
		{
			while (_listener.IsListening) {
				HttpListenerContext context;
				try { context = _listener.GetContext(); }
				catch (Exception) { return; }
				string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
				string path = context.Request.Url.AbsolutePath;
				JsonObject answer;
				lock (this) {
					try { answer = Answer(context.Request.HttpMethod, path, body, context.Request.Headers["Authorization"]); }
					catch (Exception e) { answer = Error(WRONG_PARAMS); Write("[server] " + e.Message); }
					Write("[server] " + context.Request.HttpMethod + " " + path + " " + body + " -> " + answer.ToJsonString());
				}
				byte[] data = Encoding.UTF8.GetBytes(answer.ToJsonString());
				context.Response.ContentType = "application/json";
				context.Response.OutputStream.Write(data, 0, data.Length);
				context.Response.Close();
			}
		}

		void Write(string line)
		{
			_log.Add(line);
			if (Output != null) Output.WriteLine(line);
		}

		JsonObject Answer(string method, string path, string body, string authorization)
		{
			if (method != "POST") return Ok();
			if (path.EndsWith("/webhook")) {
				Write("[webhook] " + body);
				return Ok();
			}
			if (!path.StartsWith("/v1/")) return Error(WRONG_PARAMS);
			path = path.Substring(3);
			JsonObject req = string.IsNullOrEmpty(body) ? new JsonObject() : JsonNode.Parse(body).AsObject();
			if (path == "/config") return Ok(new JsonObject { ["config"] = new JsonObject { ["version"] = Version, ["force_update"] = ForceUpdate } });
			if (path == "/auth/verify") return Verify(req);

			int uid = TokenUid(authorization);
			if (uid < 0) return Error(WRONG_ACCESS_TOKEN);
			User user;
			if (!Users.TryGetValue(uid, out user)) return Error(NO_USERDATA);
			if (path.StartsWith("/user/")) {
				string[] parts = path.Substring(6).Split('/', 2);
				if (parts[0] != uid.ToString()) return Error(WRONG_USER);
				return UserPacket(user, parts.Length > 1 ? parts[1] : "", req);
			}
			if (req.ContainsKey("uid") && Int(req, "uid") != uid) return Error(WRONG_USER);
			switch (path) {
				case "/game/end": return GameEnd(user, req);
				case "/shop": return Ok(new JsonObject { ["message"] = "", ["product"] = ProductList() });
				case "/shop/buy/jewel": return BuyJewel(user, req);
				case "/shop/buy/life": return Spend(user, req, "life " + Int(req, "idx"));
				case "/shop/buy/move": return Spend(user, req, "move");
				case "/shop/buy/item": return BuyCount(user, req, "item", user.items, ItemIds);
				case "/shop/buy/booster": return BuyCount(user, req, "booster", user.boosters, BoosterIds);
			}
			return Error(WRONG_PARAMS);
		}

		JsonObject Verify(JsonObject req)
		{
			string fb = Str(req, "facebook_id"), device = Str(req, "device_id");
			if (string.IsNullOrEmpty(fb) || string.IsNullOrEmpty(device)) return Error(WRONG_PARAMS);
			User user = null;
			int uid;
			if (fb != "0") {
				foreach (User u in Users.Values) if (u.facebook_id == fb) user = u;
				// a Facebook id met first links the device's own player, unless that one is tied to another Facebook id
				if (user == null && _devices.TryGetValue(device, out uid) && Users[uid].facebook_id == "0") {
					user = Users[uid];
					user.facebook_id = fb;
				}
			}
			else if (_devices.TryGetValue(device, out uid)) {
				user = Users[uid];
			}
			bool created = user == null;
			if (created) user = AddUser(fb);
			user.login_date = Now();
			_devices[device] = user.uid;
			return Ok(new JsonObject { ["access_token"] = Token(user.uid), ["uid"] = user.uid, ["newmember"] = created ? 1 : 0 });
		}

		JsonObject UserPacket(User user, string rest, JsonObject req)
		{
			switch (rest) {
				case "":
					return Ok(new JsonObject {
						["message"] = "", ["user"] = user.Record(), ["item"] = user.Counts(user.items, "item_id"),
						["booster"] = user.Counts(user.boosters, "booster_id"), ["furniture"] = user.Furniture()
					});
				case "nickname":
					if (string.IsNullOrEmpty(Str(req, "nickname"))) return Error(WRONG_PARAMS);
					user.nickname = Str(req, "nickname");
					return Ok();
				case "update":
					if (Int(req, "level") == user.level) return Error(UPDATE_DENY);
					user.level = Int(req, "level");
					user.coin = Int(req, "coin");
					user.jewel = Int(req, "jewel");
					user.life_time = Int(req, "life_time");
					return Ok();
				case "furniture":
					return Ok(new JsonObject { ["furniture"] = user.Furniture() });
				case "furniture/batch":
					user.coin = Int(req, "coin");
					JsonArray saved = new JsonArray();
					foreach (JsonNode entry in Array(req, "furniture")) {
						int stage = Int(entry.AsObject(), "stage");
						user.furniture[stage] = entry.DeepClone().AsObject();
						if (stage > user.stage) user.stage = stage;
						saved.Add(entry.DeepClone());
					}
					return Ok(new JsonObject { ["furniture"] = saved });
				case "booster":
					return Ok(new JsonObject { ["booster"] = user.Counts(user.boosters, "booster_id") });
				case "booster/update":
					SetCounts(user.boosters, Array(req, "booster"), "booster_id");
					return Ok();
				case "item":
					return Ok(new JsonObject { ["item"] = user.Counts(user.items, "item_id") });
				case "item/update":
					SetCounts(user.items, Array(req, "item"), "item_id");
					return Ok(new JsonObject { ["item"] = user.Counts(user.items, "item_id") });
			}
			return Error(WRONG_PARAMS);
		}

		JsonObject GameEnd(User user, JsonObject req)
		{
			if (Int(req, "level") < 1) return Error(WRONG_PARAMS);
			user.level = Int(req, "level");
			user.coin = Int(req, "coin");
			user.jewel = Int(req, "jewel");
			user.life_time = Int(req, "life_time");
			SetCounts(user.items, Array(req, "item"), "item_id");
			SetCounts(user.boosters, Array(req, "booster"), "booster_id");
			Write("[server] uid " + user.uid + " cleared a level with " + Int(req, "move") + " moves left, now at level " + user.level);
			return Ok(new JsonObject { ["item"] = user.Counts(user.items, "item_id"), ["booster"] = user.Counts(user.boosters, "booster_id") });
		}

		// a purchase with jewels: the game sends its jewels after the spend; it cannot keep more than the server holds
		JsonObject Spend(User user, JsonObject req, string what)
		{
			int jewel = Int(req, "jewel");
			if (jewel < 0) return Error(WRONG_PARAMS);
			if (jewel > user.jewel) return Error(JEWEL_HACK_SUSPECT);
			user.purchases.Add(what + " for " + (user.jewel - jewel) + " jewels");
			Write("[server] uid " + user.uid + " bought " + user.purchases[user.purchases.Count - 1]);
			user.jewel = jewel;
			return Ok();
		}

		JsonObject BuyCount(User user, JsonObject req, string kind, SortedDictionary<int, int> counts, int[] ids)
		{
			int id = Int(req, kind + "_id"), cnt = Int(req, "cnt");
			if (System.Array.IndexOf(ids, id) < 0 || cnt < 0) return Error(WRONG_PARAMS);
			JsonObject answer = Spend(user, req, kind + " " + id);
			if (Int(answer, "error") > 0) return answer;
			counts[id] = cnt;
			answer[kind] = new JsonObject { [kind + "_id"] = id, ["cnt"] = cnt };
			return answer;
		}

		// a purchase with money: the store's receipt for one of the products credits its jewels
		JsonObject BuyJewel(User user, JsonObject req)
		{
			int id = Int(req, "id");
			int index = System.Array.FindIndex(Products, p => p.id == id);
			if (index < 0 || string.IsNullOrEmpty(Str(req, "signature")) || !Str(req, "purchase").Contains("\"" + Products[index].code + "\"")) return Error(WRONG_PARAMS);
			if (Int(req, "jewel") > user.jewel) return Error(JEWEL_HACK_SUSPECT);
			user.jewel = Int(req, "jewel") + Products[index].jewel;
			user.pay_cnt++;
			user.pay_total += Products[index].price;
			user.pay_date = Now();
			user.purchases.Add(Products[index].code + " for $" + Products[index].price);
			return Ok(new JsonObject {
				["id"] = id, ["user"] = new JsonObject { ["pay_total"] = user.pay_total, ["pay_cnt"] = user.pay_cnt, ["pay_date"] = user.pay_date },
				["item"] = user.Counts(user.items, "item_id"), ["booster"] = user.Counts(user.boosters, "booster_id")
			});
		}

		static JsonArray ProductList()
		{
			JsonArray list = new JsonArray();
			foreach (var p in Products) list.Add(new JsonObject { ["id"] = p.id, ["product_id"] = p.code, ["jewel_amount"] = p.jewel, ["price"] = p.price });
			return list;
		}

		static void SetCounts(SortedDictionary<int, int> counts, JsonArray list, string key)
		{
			foreach (JsonNode entry in list) counts[Int(entry.AsObject(), key)] = Int(entry.AsObject(), "cnt");
		}

		// header.payload.signature; the payload (base64url JSON) holds uid, iat and exp
		string Token(int uid)
		{
			int now = Now();
			string head = Base64Url(Encoding.UTF8.GetBytes("{\"alg\":\"HS256\",\"typ\":\"JWT\"}"));
			string payload = Base64Url(Encoding.UTF8.GetBytes(new JsonObject { ["uid"] = uid, ["iat"] = now, ["exp"] = now + TokenSeconds }.ToJsonString()));
			return head + "." + payload + "." + Base64Url(HMACSHA256.HashData(_key, Encoding.UTF8.GetBytes(head + "." + payload)));
		}

		// the uid of a valid, unexpired bearer token, else -1
		int TokenUid(string authorization)
		{
			if (authorization == null || !authorization.StartsWith("Bearer ")) return -1;
			string[] parts = authorization.Substring(7).Split('.');
			if (parts.Length != 3 || parts[2] != Base64Url(HMACSHA256.HashData(_key, Encoding.UTF8.GetBytes(parts[0] + "." + parts[1])))) return -1;
			string json = parts[1].Replace('-', '+').Replace('_', '/');
			JsonObject payload = JsonNode.Parse(Convert.FromBase64String(json.PadRight(json.Length + (4 - json.Length % 4) % 4, '='))).AsObject();
			return Int(payload, "exp") < Now() ? -1 : Int(payload, "uid");
		}

		static string Base64Url(byte[] data)
		{
			return Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');
		}

		static int Now()
		{
			return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}

		static JsonObject Ok(JsonObject answer = null)
		{
			answer = answer ?? new JsonObject();
			answer["error"] = 0;
			return answer;
		}

		static JsonObject Error(int code)
		{
			return new JsonObject { ["error"] = code };
		}

		static int Int(JsonObject o, string key)
		{
			JsonNode n = o[key];
			return n == null ? 0 : (int)double.Parse(n.ToJsonString(), System.Globalization.CultureInfo.InvariantCulture);
		}

		static string Str(JsonObject o, string key)
		{
			return o[key] == null ? null : o[key].GetValue<string>();
		}

		static JsonArray Array(JsonObject o, string key)
		{
			return o[key] as JsonArray ?? new JsonArray();
		}
	}
}
