/*
 * Checks the analytics events the game prints as "[FB.LogAppEvent] NAME value {key=value, ...}"
 * lines, and the messages it posts to a webhook. Some tests run the host as a separate process
 * through Boot.Play and read its output. Others share one game inside the test process, booted
 * once by InProcess.Boot, and call AppEventManager or Host.Session directly within
 * InProcess.Capture, which collects what is printed. The singletons, environment variables and
 * Console.Out of that game are process-wide. Those tests therefore rely on the assembly running
 * tests one at a time, and they read expected values from the live data rather than from
 * constants.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using DorteRia;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The analytics events (issue 9): each printed by the Facebook stand-in and posted to the Jandi webhook.
	public class EventsTests
	{
		// The lines "[FB.LogAppEvent] NAME ..." of an output.
		static List<string> Events(string output, string name)
		{
			// The space after the name keeps one event from matching a longer one that starts with
			// it; for example, LEVEL_CLEARED does not pick up LEVEL_CLEAR_RATE_PERCENTAGE lines.
			return output.Split('\n').Where(l => l.StartsWith("[FB.LogAppEvent] " + name + " ")).ToList();
		}

		/// <summary>
		/// The furniture purchase after the lobby: three Next taps, the first icon selected twice,
		/// then Confirm. InProcess.Boot uses only the first 10 entries, stopping before Confirm.
		/// </summary>
		static readonly string[] BuyFirstFurniture = {
			"click btnNext", "run 2", "click btnNext", "run 2", "click btnNext", "run 4",
			"click icon_1/prefabIcon(Clone)/selectBtn", "run 2", "click icon_1/prefabIcon(Clone)/selectBtn", "run 2",
			"click btnConfirm", "run 2",
		};

		[Fact]
		public void NameEntryAndFurnitureBuy_AreLoggedAndPostedToTheWebhook()
		{
			using var hook = new Webhook();
			string output;
			// The child process started by Boot.Play takes this process's environment, so the URL
			// reaches the host this way. The finally clears it so later runs don't get it.
			Environment.SetEnvironmentVariable("JANDI_WEBHOOK_URL", hook.Url);
			try { output = Boot.Play(Boot.NewSave(), Boot.FirstRun.Concat(BuyFirstFurniture).ToArray()); }
			finally { Environment.SetEnvironmentVariable("JANDI_WEBHOOK_URL", null); }

			Assert.Single(Events(output, "USER_NAME_ASKED"));
			Assert.Contains("USER_NAME_INPUT 1 {PLAYER_UID=", output);
			Assert.Contains("USER_NAME=Alice, DEVICE_PLATFORM=Android}", output);
			// Assert.Single also returns the one matching line, so the furniture fields can be
			// checked on it.
			var buy = Assert.Single(Events(output, "META_BUY_FURNITURE"));
			Assert.Contains("TRAILER_STAGE_NUMBER=1, TRAILER_FURNITURE_ID=1, TRAILER_FRUNITURE_ORDER=1, PLAYER_COIN_BALANCE_BEFORE_EVENT=500, PRICE_IN_COIN=500,", buy);
			Assert.Contains("TRAILER_STAGE_PROGRESS=1, INTERNAL_CODE_OF_FRUNITURE=1_1_1,", buy);
			Assert.Contains("PLAYER_DAYS_SINCE_INSTALL=0, PLAYER_HOURS_SINCE_LAST_SESSION_END=0, PLAYER_LEVEL_HIGHEST_PLAYABLE=1, PLAYER_RANGE_50_HIGHEST_PLAYABLE=1-50", buy);

			// WaitFor polls because posts may land after the host has exited. A message's body
			// names the event and its value; the fields sit in connectInfo.
			var input = hook.WaitFor("[USER_NAME_INPUT] 1");
			Assert.Equal("Alice", Info(input, "USER_NAME"));
			Assert.Equal("Android", Info(input, "DEVICE_PLATFORM"));
			var posted = hook.WaitFor("[META_BUY_FURNITURE] 1");
			Assert.Equal("500", Info(posted, "PRICE_IN_COIN"));
			Assert.Equal("1_1_1", Info(posted, "INTERNAL_CODE_OF_FRUNITURE"));
			// Accept holds the header of the last request received.
			Assert.Equal("application/vnd.tosslab.jandi-v2+json", hook.Accept);
		}

		[Fact]
		public void DailyPlayerStatus_NotOnInstallDay_ThenOnceADayWithTheDaysCounted()
		{
			var save = Boot.NewSave();
			// The first run falls on the install day, so no status event is logged.
			Assert.Empty(Events(Boot.Play(save, Boot.FirstRun), "DAILY_PLAYER_STATUS"));

			// installed three days ago, last session ended two days ago
			var file = Path.Combine(save, "playerprefs.json");
			var prefs = JsonNode.Parse(File.ReadAllText(file));
			var bud = JsonNode.Parse((string)prefs["bud"]);
			// Unix seconds: reg_date is set three days back (3 × 86400) and session_end_time two
			// days back. Both are written into the bud string, which the next start reads.
			long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			bud["reg_date"] = now - 3 * 86400;
			bud["session_end_time"] = now - 2 * 86400;
			prefs["bud"] = bud.ToJsonString();
			File.WriteAllText(file, prefs.ToJsonString());

			// A launch alone gives one status event with 3 days since install, 2 since the last
			// session end, and -1 days since a purchase for a player who never paid.
			var status = Assert.Single(Events(Boot.Play(save, "run 8"), "DAILY_PLAYER_STATUS"));
			Assert.Contains("PLAYER_ACCOUNT_CONNECTED_TO=GUEST, DEVICE_PLATFORM=Android, PLAYER_TOTAL_SPENT_IN_DOLLAR=0, PLAYER_TOTAL_PURCHASE_COUNT=0, PLAYER_AVERAGE_PRICE_PER_PURCHASE=0, DID_PLAYER_EVER_WATCH_REWARD_AD=NO, DID_PLAYER_EVER_PAY=NO", status);
			Assert.Contains("PLAYER_DAYS_SINCE_INSTALL=3, PLAYER_DATE_OF_INSTALL=" + DateTime.UtcNow.AddDays(-3).ToString("yyyy-MM-dd") + ", PLAYER_DAYS_SINCE_LAST_PURCHASE=-1, PLAYER_DAYS_SINCE_LAST_SESSION_END=2,", status);
			Assert.Contains("PLAYER_LEVEL_HIGHEST_PLAYABLE=1, PLAYER_RANGE_50_HIGHEST_PLAYABLE=1-50, TRAILER_STAGE_NUMBER=1, TRAILER_STAGE_PROGRESS=0", status);
			Assert.Contains("PLAYER_JEWEL_BALANCE_BEFORE_EVENT=200, PLAYER_COIN_BALANCE_BEFORE_EVENT=500, PLAYER_ITEM_REMAINS_ERASER=3, PLAYER_ITEM_REMAINS_SCISSORS=3}", status);

			// A third launch on the same day logs none, so the status is logged at most once a
			// day.
			Assert.Empty(Events(Boot.Play(save, "run 8"), "DAILY_PLAYER_STATUS"));
		}

		[Fact]
		public void ALaunchFromANotification_IsFedBackWithItsType()
		{
			// The Offline settings plus the launch id. Only what was printed before the quit
			// command is searched.
			var output = Boot.Play(Boot.NewSave(), Boot.Offline.Append("NOTIFICATION_LAUNCH_ID=4").ToArray(), new[] { "run 8" });
			Assert.Contains("NOTIFICATION_FEEDBACK 1 {NOTIFICATION_TYPE=Daily 24}", output.Split("> quit")[0]);
		}

		[Fact]
		public void NewMemberLaunch_SessionTimeTicks_InitialItems_LoadingTime_FirstInputOnce()
		{
			var output = InProcess.Boot();
			// The third space-separated field, the value after the name, is 5 and then 10 for the
			// first two session ticks; the second line also carries the total so far.
			Assert.Equal(new[] { "5", "10" }, Events(output, "FIRST_SESSION_TIME").Take(2).Select(l => l.Split(' ')[2]));
			Assert.Contains("SESSION_TIME_SO_FAR=10}", Events(output, "FIRST_SESSION_TIME")[1]);
			var earned = Events(output, "INGAME_ITEM_EARNED");
			Assert.Equal(2, earned.Count);
			Assert.Contains("HOW_MANY_ITEMS=3, EARNED_BY=Initial Items When Unlocked, ITEM_TYPE=SINGLE_HAMMER,", earned[0]);
			Assert.Contains("ITEM_TYPE=CROSS_HAMMER,", earned[1]);
			Assert.Contains("NUMBER_OF_THIS_ITEM_IN_STOCK=0,", earned[1]);
			Assert.Empty(Events(output, "DAILY_PLAYER_STATUS"));
			Assert.Contains("LOADING_TIME_IN_SECONDS=", Assert.Single(Events(output, "INITIAL_LOADING_TIME")));
			// A single INIT_USER_INPUT for SelectIcon, although the boot clicked the icon twice.
			Assert.Contains("INIT_USER_INPUT 1 {OBJECT_NAME=SelectIcon, SECONDS_SINCE_APP_START=", Assert.Single(Events(output, "INIT_USER_INPUT")));
		}

		[Fact]
		public void LevelEvents_ReadThePlayCountersAndTheBoard_FirstTimeEventsOnce()
		{
			// State left by earlier in-process tests stays in the singletons. The expected values
			// below come from what this sequence itself sets.
			InProcess.Boot();
			var app = SingletonForGameObject<AppEventManager>.Instance;
			var state = SingletonForGameObject<GameState>.Instance;
			var output = InProcess.Capture(() => {
				// a level starts with a booster, is failed on the retry board twice, then cleared
				state.CurrentLevel = 1;
				state.booster_2 = true;
				app.LevelStarted();
				GameConfig.InitGameStateOnLevelStart();
				state.CurrentMove = 3;
				// Two targets with 4 and -2 left. The item event reports LEVEL_OBJECTIVE_LEFT=4,
				// so the negative one adds nothing.
				state.collectTargets = new List<CollectData> { new CollectData { currentRealCount = 4 }, new CollectData { currentRealCount = -2 } };
				// The use counter is raised before the event, yet the event reports
				// NUMBER_OF_ITEMS_ALREADY_USED=0.
				GameConfig.NUMBER_OF_INGAMEITEM_USE++;
				app.IngameItemUsed(ItemDefinition.ITEM_IDX_SINGLE_HAMMER);
				RetryBoard().OnShow();
				app.LevelStarted();
				GameConfig.InitGameStateOnLevelStart();
				RetryBoard().OnShow();
				app.LevelStarted();
				GameConfig.InitGameStateOnLevelStart();
				// 70 coins and 2 rewarded moves: the cleared event should give
				// COIN_EARNED_TOTAL=70 and COIN_BONUS = 2 × coin_reward_per_extra_move from the
				// spec data.
				state.CurrentRewardCoin = 70;
				state.RewardedMoveCnt = 2;
				app.LevelCompleted();
				app.LevelClearRatePercentage(true);
				GameConfig.InitGameStateOnLevelClear();
			});
			// Fail counts come out 0, 1 and 2, because each OnShow of a fresh retry board between
			// the starts adds one.
			var started = Events(output, "LEVEL_STARTED");
			Assert.Contains("LEVEL_RANGE_50=1-50, LEVEL_NUMBER=1, TRAILER_STAGE_NUMBER=1, TRAILER_STAGE_PROGRESS=0, NUMBER_OF_BOOSTERS_USED=1, DEVICE_PLATFORM=Android, PREVIOUSLY_FAIL_COUNT=0,", started[0]);
			Assert.Contains("PREVIOUSLY_FAIL_COUNT=1,", started[1]);
			Assert.Contains("PREVIOUSLY_FAIL_COUNT=2,", started[2]);
			var used = Assert.Single(Events(output, "INGAME_ITEM_USED"));
			Assert.Contains("ITEM_TYPE=SINGLE_HAMMER,", used);
			Assert.Contains("NUMBER_OF_ITEMS_ALREADY_USED=0, LEVEL_OBJECTIVE_LEFT=4, NUMBER_OF_MOVES_LEFT=3,", used);
			var failed = Events(output, "LEVEL_FAILED");
			// failed[0] carries the first try's counters (3 moves, 1 item, 1 booster). The cleared
			// event, logged after two resets, shows 0 items used.
			Assert.Contains("COIN_EARNED_TOTAL=0, COIN_BONUS=0, DEVICE_PLATFORM=Android, PREVIOUSLY_FAIL_COUNT=0, PLAYTIME_IN_SECONDS=", failed[0]);
			Assert.Contains("NUMBER_OF_MOVES_LEFT=3, NUMBER_OF_ITEMS_USED=1, NUMBER_OF_BOOSTERS_USED=1, NUMBER_OF_MOVE_PURCHASED=0,", failed[0]);
			Assert.Contains("PREVIOUSLY_FAIL_COUNT=1,", failed[1]);
			// Logged only on the level's first failure, so two fails give one line.
			Assert.Contains("FIRST_TIME_LEVEL_FAILED 1 {LEVEL_NUMBER=1, LEVEL_RANGE_50=1-50, PLAYER_DAYS_SINCE_INSTALL=0,", Assert.Single(Events(output, "FIRST_TIME_LEVEL_FAILED")));
			var cleared = Assert.Single(Events(output, "LEVEL_CLEARED"));
			int bonus = 2 * SingletonForGameObject<DataManager>.Instance.GetSpecData().optionSpecData.coin_reward_per_extra_move;
			Assert.Contains("LEVEL_RANGE_50=1-50, LEVEL_NUMBER=1, COIN_EARNED_TOTAL=70, COIN_BONUS=" + bonus + ", DEVICE_PLATFORM=Android, PREVIOUSLY_FAIL_COUNT=2,", cleared);
			Assert.Contains("NUMBER_OF_MOVES_LEFT=3, NUMBER_OF_ITEMS_USED=0,", cleared);
			// The value field is 0 for each of the two fails and 1 for the clear.
			Assert.Equal(new[] { "0", "0", "1" }, Events(output, "LEVEL_CLEAR_RATE_PERCENTAGE").Select(l => l.Split(' ')[2]));
		}

		// The fail popup's board, made as PopupIngameOutOfMoves makes it.
		static GameRetryBoard RetryBoard()
		{
			// ResourceManager gives the prefab. Each call makes a new board at the prefab's own
			// position with Utils.defaultRotation.
			var prefab = SingletonForGameObject<ResourceManager>.Instance.Get(E_Resource.GameRetryBoard);
			return UnityEngine.Object.Instantiate(prefab, prefab.transform.position, Utils.defaultRotation).GetComponent<GameRetryBoard>();
		}

		[Fact]
		public void ShopEvents_PriceAndCategoryByItem_BalancesBeforeAndAfter()
		{
			InProcess.Boot();
			var app = SingletonForGameObject<AppEventManager>.Instance;
			var option = SingletonForGameObject<DataManager>.Instance.GetSpecData().optionSpecData;
			var user = SingletonForGameObject<DataManager>.Instance.GetUserData().basicUserData;
			// Each JewelSpent call gets this same value, so every event reports it as the
			// before-balance.
			int before = user.credit;
			var output = InProcess.Capture(() => {
				// five moves bought twice in a level (PopupIngameOutOfMoves.OnClickAddMoves), full lives bought, a booster bought
				for (int i = 0; i < 2; i++) {
					AppEventUtil.OUTOFMOVE_CNT++;
					++GameConfig.NUMBER_OF_MOVE_PURCHASED;
					app.JewelSpent(ItemDefinition.ITEM_IDX_FIVE_MOVE, option.price_five_move, before);
				}
				app.JewelSpent(ItemDefinition.ITEM_IDX_LIFE, option.price_full_lives, before);
				app.LifePurchased(before);
				// 10 is passed as the price here. The earned event below takes its price from
				// AppEventUtil.GetItemPriceByIDX instead.
				app.JewelSpent(ItemDefinition.ITEM_IDX_BOOSTER_PACK_TV, 10, before);
				app.IngameItemEarned(ItemDefinition.ITEM_IDX_BOOSTER_PACK_TV, 3, "Purchased with Jewels");
				app.JewelEarned(100, before, "Purchased with Real Money");
			});
			var spent = Events(output, "JEWEL_SPENT");
			Assert.Contains("HOW_MANY_JEWELS=" + option.price_five_move + ", PLAYER_JEWEL_BALANCE_BEFORE_EVENT=" + before + ",", spent[0]);
			// The after-balance expected is whatever credit the user data holds once the calls are
			// done.
			Assert.Contains("PLAYER_JEWEL_BALANCE_AFTER_EVENT=" + user.credit + ",", spent[0]);
			Assert.Contains("CATEGORY=MOVE, SPECIFIC_TYPE=FIVE_MOVES_" + (AppEventUtil.OUTOFMOVE_CNT - 1) + ", WHERE=", spent[0]);
			Assert.Contains("SPECIFIC_TYPE=FIVE_MOVES_" + AppEventUtil.OUTOFMOVE_CNT + ",", spent[1]);
			Assert.Contains("CATEGORY=LIFE, SPECIFIC_TYPE=LIFE, WHERE=Lobby,", spent[2]);
			Assert.Contains("CATEGORY=BOOSTER, SPECIFIC_TYPE=TV,", spent[3]);
			Assert.Contains("HOW_MANY_LIVES=" + SingletonForGameObject<LifeManager>.Instance.maxLife + ", PRICE_IN_JEWEL=" + option.price_full_lives + ",", Assert.Single(Events(output, "LIFE_PURCHASED")));
			var earned = Assert.Single(Events(output, "INGAME_ITEM_EARNED"));
			int stock = SingletonForGameObject<DataManager>.Instance.GetUserData().itemUserData.GetItemUserDatatSpecByIDX(ItemDefinition.ITEM_IDX_BOOSTER_PACK_TV).item_cnt;
			// The stock in the event is 3 below the count read afterwards, so the event reports
			// the stock without the 3 earned.
			Assert.Contains("ITEM_TYPE=TV, ITEM_PRICE_IN_JEWEL=" + AppEventUtil.GetItemPriceByIDX(ItemDefinition.ITEM_IDX_BOOSTER_PACK_TV, 1) + ", NUMBER_OF_THIS_ITEM_IN_STOCK=" + (stock - 3) + ",", earned);
			Assert.Contains("PLAYER_JEWEL_BALANCE_BEFORE_EVENT=" + before + ", HOW_MANY_JEWELS=100, EARNED_BY=Purchased with Real Money,", Assert.Single(Events(output, "JEWEL_EARNED")));
		}

		[Fact]
		public void APaidJewelPack_IsCreditedFromTheServersAnswer_OnScreenAndInTheSave()
		{
			InProcess.Boot();
			// Read from the booted game's user data, whatever earlier in-process tests left there.
			int before = SingletonForGameObject<DataManager>.Instance.GetUserData().basicUserData.credit;
			// the server stops answering: the store button says the network is down, and the store opens once it is back
			InProcess.Server.Stop();
			var down = InProcess.Capture(() => {
				foreach (var line in new[] { "click btnStoreOpen", "run 4", "look" }) Host.Session.Execute(line, Console.Out);
			});
			InProcess.Server.Start();
			Assert.Contains("PopupNetworkDisconnected", Game.Tests.Boot.Screen(down));
			// Lets the store settle a purchase of this product id, which the buy below relies on.
			AppStore.Store.SetPaid("st_price_tier_015");
			var output = InProcess.Capture(() => {
				// Closes the popup, reopens the store now that the server answers, and buys
				// product2, the third pack in the list.
				foreach (var line in new[] { "click PopupNetworkDisconnected(Clone)/btnClose", "run 2", "click btnStoreOpen", "run 4", "click product2/btnBuy", "run 4", "look" }) Host.Session.Execute(line, Console.Out);
			});
			// the third pack: 550 jewels in the server's product list
			Assert.Contains(InProcess.Server.Log, l => l.Contains("/shop/buy/jewel") && l.Contains("\"pay_cnt\":1"));
			// The screen shows thousands separators; for example, 1,000 + 550 is shown as 1,550.
			Assert.Contains("tfJewelCount \"" + (before + 550).ToString("#,##0") + "\"", Game.Tests.Boot.Screen(output));
			var save = File.ReadAllText(Path.Combine(Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH"), "playerprefs.json"));
			// In the raw file the credit sits inside the escaped bud string, so its quotes appear
			// as backslash-quote.
			Assert.Contains("\\\"credit\\\":" + (before + 550), save);
			Assert.Contains("JEWEL_EARNED 1 {PLAYER_JEWEL_BALANCE_BEFORE_EVENT=" + before + ", HOW_MANY_JEWELS=550, EARNED_BY=Purchased with Real Money,", output);
		}

		static string Info(JsonElement message, string title)
		{
			// Finds the connectInfo entry whose title matches and returns its description. First
			// throws if none matches, which fails the test.
			return message.GetProperty("connectInfo").EnumerateArray().First(i => i.GetProperty("title").GetString() == title).GetProperty("description").GetString();
		}

		// A Jandi incoming webhook on a free loopback port: keeps each posted message.
		sealed class Webhook : IDisposable
		{
			readonly HttpListener _listener = new HttpListener();
			readonly ConcurrentQueue<JsonElement> _messages = new ConcurrentQueue<JsonElement>();
			public readonly string Url;
			/// <summary>
			/// Written by Serve on its own thread for every request; it keeps the latest request's
			/// header.
			/// </summary>
			public string Accept;

			public Webhook()
			{
				// Port 0 lets the system pick a free loopback port. The probe is stopped so
				// HttpListener can bind that port.
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				int port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
				Url = "http://127.0.0.1:" + port + "/webhook/";
				_listener.Prefixes.Add(Url);
				_listener.Start();
				// A background thread, so it does not keep the test process alive.
				new Thread(Serve) { IsBackground = true }.Start();
			}

			void Serve()
			{
				try {
					while (true) {
						// GetContext blocks until a request comes. Once Dispose stops the listener
						// it throws, and the catch ends the thread.
						var context = _listener.GetContext();
						using (var reader = new StreamReader(context.Request.InputStream)) {
							Accept = context.Request.Headers["Accept"];
							// Clone keeps the element usable after the JsonDocument it came from
							// is dropped.
							_messages.Enqueue(JsonDocument.Parse(reader.ReadToEnd()).RootElement.Clone());
						}
						// Answers 200 with an empty body once the message is stored.
						context.Response.StatusCode = 200;
						context.Response.Close();
					}
				}
				catch (Exception) {
					// stopped
				}
			}

			public JsonElement WaitFor(string body)
			{
				// Polls up to 100 times at 50 ms, about 5 seconds. Enumerating the ConcurrentQueue
				// takes a snapshot, so messages added meanwhile are seen on the next pass.
				for (int i = 0; i < 100; i++) {
					foreach (var m in _messages) {
						if (m.GetProperty("body").GetString() == body) return m;
					}
					Thread.Sleep(50);
				}
				throw new Xunit.Sdk.XunitException("no message " + body + " posted");
			}

			public void Dispose()
			{
				_listener.Stop();
			}
		}

		// The game run inside the test process against the stand-in server, for the events whose callers need other jobs
		// (a level, the shops) or a new member (VERIFY answering newmember=1), and for a purchase that only a test may pay.
		static class InProcess
		{
			/// <summary>
			/// Guards the single boot. Every in-process test calls Boot first and gets the same
			/// output.
			/// </summary>
			static readonly object _lock = new object();
			static string _bootOutput;
			/// <summary>
			/// The server the in-process game talks to; a test may stop it and start it again.
			/// </summary>
			public static GameServer.Server Server;

			// Boots once: a new member's first run to the lobby, its script, then a furniture icon clicked twice.
			public static string Boot()
			{
				lock (_lock) {
					// Only the first call boots. Later calls return the stored output, so one game
					// and its state serve all in-process tests.
					if (_bootOutput == null) {
						Server = ServerTests.StartServer();
						// Inside InProcess the name Boot means this method, so the helper class is
						// named in full. These variables are set on the test process, where the
						// in-process game reads them. Boot.Play sets all three for its own child,
						// so they do not change those runs.
						Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Game.Tests.Boot.NewSave());
						Environment.SetEnvironmentVariable("GAME_SERVER_URL", Server.Url);
						Environment.SetEnvironmentVariable("HOST_SPEED", "20");
						_bootOutput = Capture(() => {
							var writer = Console.Out;
							Host.Session.Start();
							// run 11, then the first run's name entry, then BuyFirstFurniture
							// without its last two entries, so the icon is clicked twice but
							// nothing is confirmed.
							foreach (var line in new[] { "run 11", "click goPlay", "run 4", "type inputName Alice", "click btnOk", "run 6" }.Concat(BuyFirstFurniture.Take(10))) {
								Host.Session.Execute(line, writer);
							}
						});
					}
					return _bootOutput;
				}
			}

			// What the game prints while the action runs.
			public static string Capture(Action action)
			{
				// Console.Out is process-wide. It is swapped for a synchronized writer so prints
				// from any thread land in one buffer, and it is restored in finally even if the
				// action throws.
				var previous = Console.Out;
				var writer = new StringWriter();
				Console.SetOut(TextWriter.Synchronized(writer));
				try {
					action();
				}
				finally {
					Console.SetOut(previous);
				}
				var output = writer.ToString();
				// As in Boot.Play, any [Error] line fails the test. This check runs only when the
				// action returned normally.
				Assert.DoesNotContain("[Error]", output);
				return output;
			}
		}
	}
}
