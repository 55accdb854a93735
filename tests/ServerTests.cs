using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using GameServer;
using Xunit;

namespace Game.Tests
{
	// The online jobs: the stand-in game server runs in the test on a free loopback port, the host is pointed at it.
	public class ServerTests
	{
		/// <summary>
		/// `tokenSeconds` is the access-token lifetime handed to the server; the default of 86400
		/// is one day, so only the token test ever sees a token expire.
		/// </summary>
		internal static Server StartServer(int tokenSeconds = 86400)
		{
			// Port 0 makes the OS pick a free loopback port. The probe reads that port and is
			// stopped before `Server` binds to it, so the port is released for the server.
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			var server = new Server(port, tokenSeconds);
			server.Start();
			return server;
		}

		// Boot.Play with the server's URL and extra settings ("NAME=value").
		internal static string Play(Server server, string save, string[] settings, params string[] commands)
		{
			// Every run points `GAME_SERVER_URL` at this server and sets `HOST_SPEED=10`. Callers'
			// settings come after these two, which is where the token test adds its own
			// `HOST_SPEED`.
			return Boot.Play(save, new[] { "GAME_SERVER_URL=" + server.Url, "HOST_SPEED=10" }.Concat(settings).ToArray(), commands);
		}

		static JsonObject Post(Server server, string path, string body, string token = null)
		{
			// Blocks on the request and on reading the reply. `AsObject` throws if the reply is
			// not a JSON object.
			using var client = new HttpClient();
			var request = new HttpRequestMessage(HttpMethod.Post, server.Url + path) { Content = new StringContent(body, Encoding.UTF8, "application/json") };
			if (token != null) request.Headers.TryAddWithoutValidation("Authorization", "Bearer " + token);
			return JsonNode.Parse(client.Send(request).Content.ReadAsStringAsync().Result).AsObject();
		}

		// A player the server knows on this device (as a device login creates it).
		static (User user, string token) Login(Server server, string device, string facebookId = "0")
		{
			// The `uid` in the reply keys `server.Users`, so tests get the live `User` and can
			// edit its level, jewels or boosters before the game pulls them.
			var answer = Post(server, "/auth/verify", "{\"facebook_id\":\"" + facebookId + "\",\"device_id\":\"" + device + "\"}");
			return (server.Users[(int)answer["uid"]], (string)answer["access_token"]);
		}

		// The boot waits for the server's answers: online starts get more time than FirstRun's.
		static readonly string[] FirstRun = { "run 20", "click goPlay", "run 4", "type inputName Alice", "click btnOk", "run 6" };
		/// <summary>
		/// Unlike `FirstRun`, it has no name entry. It is used where the save or the device's
		/// player has already passed the first run.
		/// </summary>
		internal static readonly string[] ToLobby = { "run 20", "click goPlay", "run 6" };

		[Fact]
		public void OnlineStart_LogsInPushesLocalDataAhead_ThenPullsServerDataAhead()
		{
			var server = StartServer();
			var save = Boot.NewSave();
			// The webhook URL is this server's own `/webhook`, so the game's webhook post shows up
			// in `server.Log` as a `[webhook]` line.
			var first = Play(server, save, new[] { "JANDI_WEBHOOK_URL=http://127.0.0.1:" + server.Port + "/webhook" }, FirstRun.Append("look").ToArray());
			Assert.Contains("[scene Lobby]", Boot.Screen(first));
			var user = Assert.Single(server.Users.Values);
			Assert.Contains(server.Log, l => l.Contains("POST /v1/config"));
			// The first update pushes the fresh local defaults (500 coins, level 1, 200 jewels) to
			// the server.
			Assert.Contains(server.Log, l => l.Contains("POST /v1/user/" + user.uid + "/update {\"coin\":500,\"level\":1,\"jewel\":200"));
			Assert.Equal(1, user.level);
			Assert.Equal("Alice", user.nickname);
			Assert.Equal(3, user.boosters[21]);
			Assert.Contains(server.Log, l => l.StartsWith("[webhook] {\"body\":\"["));

			// Changing the server's copy between runs: the second run on the same save must show
			// level 4 and 900 jewels, so the server data replaces the local data.
			user.level = 4;
			user.jewel = 900;
			var later = Boot.Screen(Play(server, save, new string[0], ToLobby.Append("look").ToArray()));
			Assert.Contains("tfJewelCount \"900\"", later);
			Assert.Contains("levelTxt \"#4\"", later);
			// Still one user: the second start logged into the same player rather than creating
			// another.
			Assert.Single(server.Users);
			server.Stop();
		}

		[Fact]
		public void ANewerAppVersion_ShowsTheUpdateNotice_ForcedWithoutAClose()
		{
			var server = StartServer();
			// A server version above the app's gives the optional notice, which has a close
			// button. `ForceUpdate` then turns it into the required notice with no `btnClose`.
			server.Version = 32;
			var notice = Boot.Screen(Play(server, Boot.NewSave(), new string[0], "run 10", "look"));
			Assert.Matches("PopupNoticePositive\\(Clone\\)[\\s\\S]*btnClose \\[button\\][\\s\\S]*tfTitle \"Update Notice!\"", notice);
			server.ForceUpdate = 1;
			var forced = Boot.Screen(Play(server, Boot.NewSave(), new string[0], "run 10", "look"));
			Assert.Contains("tfTitle \"Update required!\"", forced);
			Assert.DoesNotContain("btnClose", forced);
			server.Stop();
		}

		[Fact]
		public void FacebookLoginOnTheTitle_VerifiesWithTheFacebookIdAndPullsThatPlayersProgress()
		{
			var server = StartServer();
			// The player belongs to another device but carries Facebook id 4242. The new save's
			// `FB_USER_ID` matches it, so verify must answer with this uid.
			var (player, _) = Login(server, "another-phone", "4242");
			player.level = 3;
			player.jewel = 900;
			player.nickname = "Bob";
			var output = Play(server, Boot.NewSave(), new[] { "FB_USER_ID=4242" },
				"run 20", "click goFacebook", "run 10", "look", "click btnClose", "run 1", "click goPlay", "run 6", "look");
			// The text between the first and last `> look` is the first look's output, which is
			// the notice shown right after the Facebook login.
			var notice = output.Substring(output.IndexOf("> look", StringComparison.Ordinal), output.LastIndexOf("> look", StringComparison.Ordinal) - output.IndexOf("> look", StringComparison.Ordinal));
			Assert.Contains("tfTitle \"Facebook Connected!\"", notice);
			Assert.Contains(server.Log, l => l.Contains("/auth/verify") && l.Contains("\"facebook_id\":\"4242\"") && l.Contains("\"uid\":" + player.uid));
			var lobby = Boot.Screen(output);
			Assert.Contains("tfJewelCount \"900\"", lobby);
			Assert.Contains("levelTxt \"#3\"", lobby);
			Assert.Contains("tfName \"Bob\"", lobby);
			server.Stop();
		}

		[Fact]
		public void FacebookConnectFromTheSettings_LinksTheDevicesPlayer_ThenLogout()
		{
			var server = StartServer();
			var output = Play(server, Boot.NewSave(), new[] { "FB_USER_ID=5151" }, FirstRun.Concat(new[] {
				"click btnSetting", "run 2", "click btnLogin", "run 10", "click btnSetting", "run 2", "look", "click btnLogout", "run 1", "look" }).ToArray());
			var user = Assert.Single(server.Users.Values);
			Assert.Equal("5151", user.facebook_id);
			// `"newmember":0` together with the device's uid shows the login linked the existing
			// player instead of creating one.
			Assert.Contains(server.Log, l => l.Contains("\"facebook_id\":\"5151\"") && l.Contains("\"uid\":" + user.uid + ",\"newmember\":0"));
			var connected = output.Substring(output.IndexOf("> look", StringComparison.Ordinal), output.LastIndexOf("> look", StringComparison.Ordinal) - output.IndexOf("> look", StringComparison.Ordinal));
			Assert.Contains("btnLogout [button]", connected);
			Assert.Contains("tfUserID \"" + user.uid + "\"", connected);
			var loggedOut = Boot.Screen(output);
			Assert.Contains("btnLogin [button]", loggedOut);
			Assert.DoesNotContain("btnLogout [button]", loggedOut);
			server.Stop();
		}

		[Fact]
		public void AnExpiredTokenIsRenewedBeforeTheNextPacket()
		{
			// the game adds the seconds since receipt to a float iat of about 1.8e9 (steps of 128 s), so the lifetime is
			// set well above that and the game runs fast through it
			var server = StartServer(tokenSeconds: 300);
			Login(server, "token-phone").user.level = 2;
			Play(server, Boot.NewSave(), new[] { "UNITY_DEVICE_ID=token-phone", "HOST_SPEED=2000" },
				"run 120", "click goPlay", "run 60", "run 500", "click btnStoreOpen", "run 30");
			// Only POST lines are kept, so `shop - 1` is the request just before the shop call.
			// `shop > 0` also rules out the -1 that `FindIndex` returns on no match.
			var posts = server.Log.Where(l => l.StartsWith("[server] POST")).ToList();
			int shop = posts.FindIndex(l => l.Contains("POST /v1/shop {}"));
			Assert.True(shop > 0);
			Assert.Contains("/auth/verify", posts[shop - 1]);
			// Three verifies in all; the one directly before the shop is the renewal. `"error":0`
			// shows the shop call then succeeded with the new token.
			Assert.Equal(3, posts.Count(l => l.Contains("/auth/verify")));
			Assert.EndsWith("\"error\":0}", posts[shop]);
			server.Stop();
		}

		[Fact]
		public void BuyingABoosterWithJewelsReportsThePurchase()
		{
			var server = StartServer();
			var (user, _) = Login(server, "booster-phone");
			user.level = 2;
			// Worked numbers: 500 jewels minus 60 for booster 21 leaves the 440 shown. Its count
			// goes from 0 to 3, so one purchase gives three.
			user.jewel = 500;
			user.boosters[21] = 0;
			var lobby = Boot.Screen(Play(server, Boot.NewSave(), new[] { "UNITY_DEVICE_ID=booster-phone" },
				ToLobby.Concat(new[] { "click playBtn", "run 3", "click booster0/btnItem", "run 3", "click btnBuy", "run 8", "look" }).ToArray()));
			Assert.Contains("tfJewelCount \"440\"", lobby);
			Assert.Equal(440, user.jewel);
			Assert.Equal(3, user.boosters[21]);
			Assert.Equal(new[] { "booster 21 for 60 jewels" }, user.purchases);
			server.Stop();
		}

		[Fact]
		public void ClearingALevel_SendsTheLevelEndThenTheFurnitureBought()
		{
			var server = StartServer();
			var output = Play(server, Boot.NewSave(), new string[0], FirstRun.Concat(new[] {
				"click btnNext", "run 1", "click btnNext", "run 1", "click btnNext", "run 5",
				"click icon_1/prefabIcon(Clone)/selectBtn", "click infoBtn", "run 1", "click btnTypeB", "click btnConfirm", "run 2", "click btnNext", "run 2",
				"type inputField gid 14", "click btnEnter", "click playBtn", "run 2", "click buttonPlay", "run 6",
				"press 56 35", "move 126 35", "release 126 35", "run 15" }).ToArray());
			// The `inputField` jump to gid 14 and one drag clear the level. The server then
			// records level 15 and 540 coins.
			Assert.Contains("LEVEL_CLEARED 1 {LEVEL_RANGE_50=1-50, LEVEL_NUMBER=14", output);
			var user = Assert.Single(server.Users.Values);
			var posts = server.Log.Where(l => l.StartsWith("[server] POST")).ToList();
			// both sent at once (DataSyncManager.OnLevelCleared): they may arrive in either order
			Assert.Contains(posts, l => l.Contains("POST /v1/game/end {\"uid\":" + user.uid + ",\"level\":15,\"coin\":540,\"jewel\":200,\"move\":2,\"success\":true"));
			Assert.Contains(posts, l => l.Contains("/furniture/batch {\"coin\":540,"));
			Assert.Equal((15, 540), (user.level, user.coin));
			Assert.Equal("2,0,0,0,0", (string)user.furniture[1]["ptype"]);
			server.Stop();
		}

		[Fact]
		public void BuyingAHammerFiveMovesAndLivesWithJewels_ReportsEachPurchase()
		{
			var server = StartServer();
			var (user, _) = Login(server, "shop-phone");
			(user.level, user.jewel, user.nickname) = (15, 500, "Alice");
			(user.items[11], user.items[12]) = (0, 3);
			var save = Boot.NewSave();
			var settings = new[] { "UNITY_DEVICE_ID=shop-phone" };
			var output = Play(server, save, settings, ToLobby.Concat(new[] { "click playBtn", "run 2", "click buttonPlay", "run 6",
				"click slot0/btnItem", "run 1", "click btnBuy", "run 3", "press 56 -105", "move 126 -105", "release 126 -105", "run 4", "click btnAddMoves", "run 5", "look" }).ToArray());
			Assert.Contains("textMove \"5\"", Boot.Screen(output));
			Assert.Contains("INGAME_ITEM_EARNED 1 {HOW_MANY_ITEMS=3, EARNED_BY=Purchased with Jewels, ITEM_TYPE=SINGLE_HAMMER, ITEM_PRICE_IN_JEWEL=60, NUMBER_OF_THIS_ITEM_IN_STOCK=0,", output);

			// no lives left (the next due in 28 min): the life shop sells a full set
			var prefs = Path.Combine(save, "playerprefs.json");
			var edited = JsonNode.Parse(File.ReadAllText(prefs)).AsObject();
			// Zero lives, the saved clock at now and a timer with 1700 s left (about 28 min) make
			// the lobby's life button open the life shop. Buying there fills lives to 5.
			edited["life_count"] = 0;
			File.WriteAllText(prefs, edited.ToJsonString());
			File.WriteAllText(Path.Combine(save, "LocalData", "DateTime.xml"), "<dateTime>" + DateTime.UtcNow.ToString("o") + "</dateTime>");
			File.WriteAllText(Path.Combine(save, "LocalData", "SerializableList.TimerItem.xml"),
				"<ArrayOfTimerItem><TimerItem><id>1999999997</id><remainSeconds>1700</remainSeconds></TimerItem></ArrayOfTimerItem>");
			var lobby = Boot.Screen(Play(server, save, settings, ToLobby.Concat(new[] { "click playBtn", "run 2", "click btnLife", "run 3", "look" }).ToArray()));
			Assert.Contains("tfLifeCount \"5\"", lobby);
			Assert.Contains("tfJewelCount \"260\"", lobby);
			Assert.Equal(new[] { "item 11 for 60 jewels", "move for 90 jewels", "life 51 for 90 jewels" }, user.purchases);
			Assert.Equal((260, 3), (user.jewel, user.items[11]));
			server.Stop();
		}

		[Fact]
		public void JewelShopShowsTheServersProducts_TheStoreAnswersUnpaid_NoJewelsAdded()
		{
			var server = StartServer();
			// `product2` shows the server's 2,400 jewels at $4.99. The store answers unpaid, so
			// jewels stay at 200, no `/shop/buy/jewel` is sent and `pay_cnt` stays 0.
			var output = Play(server, Boot.NewSave(), new string[0],
				FirstRun.Concat(new[] { "click btnStoreOpen", "run 8", "look", "click product2/btnBuy", "run 2", "look" }).ToArray());
			Assert.Contains("tfJewel \"2,400\"", output);
			Assert.Contains("tfPrice \"$4.99\"", output);
			var screen = Boot.Screen(output);
			Assert.Contains("descText \"The purchase failed. Please try again.\"", screen);
			Assert.Contains("tfJewelCount \"200\"", screen);
			Assert.DoesNotContain(server.Log, l => l.Contains("/shop/buy/jewel"));
			Assert.Equal(0, server.Users.Values.Single().pay_cnt);
			server.Stop();
		}
	}
}
