/*
 * Drives the game through Boot with scripted command lists, then checks lives, their timers,
 * scheduled notifications and music and sound against the screen text, the log output and the
 * saved preferences. Every test starts from Save(). Where a test changes playerprefs.json or the
 * LocalData timer files, it does so before Boot.Play, so the game reads the edits when it starts.
 * Prefs is read again after a run to check what the game saved. SetTimers writes the leave time
 * and the timer list together, so a test that calls it sets both.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
	// Lives, timers, notifications, settings and sound (issue 7), through the host.
	public class LivesTests
	{
		/// <summary>
		/// Ids of the timers as written in SerializableList.TimerItem.xml: one counts down to the
		/// next missing life, the other runs while unlimited lives last.
		/// </summary>
		const int LifeTimer = 1999999997, UnlimitedTimer = 1999999998;

		/// <summary>
		/// Boots to the title, taps goPlay and enters the lobby. The timer traces below count the
		/// runs as seconds of game time, so ToLobby takes 14 s.
		/// </summary>
		static readonly string[] ToLobby = { "run 8", "click goPlay", "run 6" };
		/// <summary>
		/// Opens the level popup and starts the level, which is where a life is spent.
		/// </summary>
		static readonly string[] StartLevel = { "click playBtn", "run 2", "click buttonPlay", "run 10" };
		/// <summary>
		/// Taps past the two tutorial pages so the board takes input.
		/// </summary>
		static readonly string[] SkipTutorial = { "click btnNext", "run 1", "click btnNext", "run 3" };
		/// <summary>
		/// A drag from x 21 to x 91, one 70-unit cell to the right, followed by a look, used as one
		/// move.
		/// </summary>
		static readonly string[] Swap = { "press 21 0", "move 91 0", "release 91 0", "run 3", "look" };

		// A save past the first run (Alice, 5 lives, 200 jewels).
		static string Save() => Boot.Copy(Boot.Lobby.Value);

		/// <summary>
		/// Reads the whole file on each call, so it sees what the last Boot.Play saved. ItemUser
		/// and bud hold JSON as string values and need a second parse.
		/// </summary>
		static JsonObject Prefs(string save) => JsonNode.Parse(File.ReadAllText(Path.Combine(save, "playerprefs.json"))).AsObject();

		/// <summary>
		/// A read, edit and write of playerprefs.json: only the keys the callback touches change.
		/// </summary>
		static void SetPrefs(string save, Action<JsonObject> edit)
		{
			var prefs = Prefs(save);
			edit(prefs);
			File.WriteAllText(Path.Combine(save, "playerprefs.json"), prefs.ToJsonString());
		}

		// The running timers as the game saves them when it is left, left the given seconds ago (a clock change).
		static void SetTimers(string save, double secondsAgo, params (int id, float remain)[] timers)
		{
			var dir = Path.Combine(save, "LocalData");
			// The leave time is a UTC round-trip timestamp secondsAgo in the past. The game counts
			// the timers on by the gap to now, so 0 means no time passed while it was closed.
			File.WriteAllText(Path.Combine(dir, "DateTime.xml"), "<dateTime>" + DateTime.UtcNow.AddSeconds(-secondsAgo).ToString("o") + "</dateTime>");
			// Overwrites the whole list, so a timer not passed in is gone from the save.
			File.WriteAllText(Path.Combine(dir, "SerializableList.TimerItem.xml"), "<ArrayOfTimerItem>"
				+ string.Concat(timers.Select(t => $"<TimerItem><id>{t.id}</id><remainSeconds>{t.remain}</remainSeconds></TimerItem>")) + "</ArrayOfTimerItem>");
		}

		[Fact]
		public void LivesComeBackForTheTimeClosedAndWhileRunning_TheBarCountsDownToFull()
		{
			var save = Save();
			// 2 lives, the next due in 30 min, left 1 h 29 min 30 s ago: two lives came back, the next is due in 30 s
			SetPrefs(save, p => p["life_count"] = 2);
			// Trace: the life due in 1800 s came back 1800 s into the 5370 s gap, and the next
			// came at 3600 s. That leaves 1770 s of the third's 1800, so 30 s remain and the count
			// reads 4.
			SetTimers(save, 5370, (LifeTimer, 1800));
			var output = Boot.Play(save, Boot.Cmds(ToLobby, new[] { "look", "run 20", "look" }));
			var looks = Boot.Looks(output);
			Assert.Contains("tfLifeCount \"4\"", looks[0]);
			// The 30 s less the 14 s of ToLobby leaves about 16 s, hence 00:1x.
			Assert.Matches("tfTimer @\\(-2,0\\) \"00:1[0-9]\"", looks[0]);
			Assert.Matches("send id=3 delay=4[0-9]s title=Your lives are full! message=Jennifer is ready for the next scene. Come and play!", output);
			Assert.Contains("tfLifeCount \"5\"", looks[1]);
			Assert.Contains("tfTimer @(-2,0) \"Full\"", looks[1]);
			// The fifth life is saved as well as shown.
			Assert.Equal(5, (int)Prefs(save)["life_count"]);

			// a missing life's timer is kept when the game is left and counted on at the next start
			SetPrefs(save, p => p["life_count"] = 4);
			SetTimers(save, 0, (LifeTimer, 1000));
			// The game is only run, with no move played. The saved remainder is 1000 less the time
			// the run took, about 992, and the range allows for startup.
			Boot.Play(save, "run 8");
			var saved = File.ReadAllText(Path.Combine(save, "LocalData", "SerializableList.TimerItem.xml"));
			var remain = float.Parse(Regex.Match(saved, "<remainSeconds>(.*)</remainSeconds>").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
			Assert.InRange(remain, 980, 995);
		}

		[Fact]
		public void ALifeIsSpentPerLevel_NoneWhileUnlimitedLivesRun()
		{
			var save = Save();
			var output = Boot.Play(save, Boot.Cmds(ToLobby, StartLevel));
			// One of the five saved lives goes as the level starts, and it is both logged and
			// saved as 4.
			Assert.Contains("PLAYER_LIFE_REMAINS=4,", output);
			Assert.Equal(4, (int)Prefs(save)["life_count"]);

			// unlimited lives for an hour (item 31 holds the expiry, its timer runs)
			SetPrefs(save, p => {
				p["life_count"] = 5;
				var items = JsonNode.Parse((string)p["ItemUser"]).AsArray();
				// The item_cnt of item 31 becomes a Unix time one hour ahead, used as the expiry.
				// The rest of ItemUser is written back unchanged.
				items.First(i => (int)i["item_idx"] == 31)["item_cnt"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 3600;
				p["ItemUser"] = items.ToJsonString();
			});
			SetTimers(save, 0, (UnlimitedTimer, 3600));
			output = Boot.Play(save, Boot.Cmds(ToLobby, new[] { "look" }, StartLevel));
			var bar = Boot.Looks(output)[0];
			Assert.Contains("goUnlimited", bar);
			Assert.DoesNotContain("tfLifeCount", bar);
			// The 3600 s less the 14 s of ToLobby shows as 59:46, which is matched loosely.
			Assert.Matches("tfTimer @\\(-2,0\\) \"59:[0-9][0-9]\"", bar);
			Assert.Contains("PLAYER_LIFE_REMAINS=UNLIMITED,", output);
			// While unlimited lives last, starting the level leaves the count at 5.
			Assert.Equal(5, (int)Prefs(save)["life_count"]);
		}

		[Fact]
		public void WithNoLivesPlayOpensTheLifeShop_AFullSetCostsJewels_NotEnoughJewelsBuysNothing()
		{
			var save = Save();
			SetPrefs(save, p => p["life_count"] = 0);
			// No lives, with the next due in 1700 s. The shop timer shows 1700 less the 16 s of
			// ToLobby and run 2, about 28:04.
			SetTimers(save, 0, (LifeTimer, 1700));
			var output = Boot.Play(save, Boot.Cmds(ToLobby, new[] { "click playBtn", "run 2", "look", "click btnLife", "run 2", "look" }));
			var looks = Boot.Looks(output);
			Assert.Contains("tfTitle \"Need more lives?\"", looks[0]);
			Assert.Contains("tfPrice \"90\"", looks[0]);
			Assert.Contains("tfCount \"0\"", looks[0]);
			Assert.Matches("tfTimer \"28:[0-9][0-9]\"", looks[0]);
			// A full set of five costs 90 jewels: 200 less 90 leaves the 110 on the second look.
			Assert.Contains("LIFE_PURCHASED 1 {PLAYER_JEWEL_BALANCE_BEFORE_EVENT=200, PLAYER_LIFE_REMAINS=0, HOW_MANY_LIVES=5, PRICE_IN_JEWEL=90", output);
			Assert.Contains("tfTitle \"Full lives!\"", looks[1]);
			Assert.Contains("tfLifeCount \"5\"", looks[1]);
			Assert.Contains("tfJewelCount \"110\"", looks[1]);

			// 50 jewels: the shop refuses, the lives and the jewels stay
			SetPrefs(save, p => {
				p["life_count"] = 0;
				var bud = JsonNode.Parse((string)p["bud"]);
				// bud's credit is the jewel balance, as the 50 on screen shows. It is below the
				// price of 90, so the purchase must fail.
				bud["credit"] = 50;
				p["bud"] = bud.ToJsonString();
			});
			SetTimers(save, 0, (LifeTimer, 1700));
			output = Boot.Play(save, Boot.Cmds(ToLobby, new[] { "click playBtn", "run 2", "click btnLife", "run 2", "look" }));
			Assert.DoesNotContain("LIFE_PURCHASED", output);
			Assert.Contains("tfLifeCount \"0\"", Boot.Screen(output));
			Assert.Contains("tfJewelCount \"50\"", Boot.Screen(output));
			Assert.Equal(0, (int)Prefs(save)["life_count"]);
		}

		[Fact]
		public void RemindersCarryThePlayersName_TheSettingTurnsThemOffAndOn_RenameRenamesThem()
		{
			var save = Save();
			// Notifications start on, so entering the lobby schedules the reminders. The
			// btnNotification tap in settings then turns them off.
			var output = Boot.Play(save, Boot.Cmds(ToLobby, new[] { "click btnSetting", "run 2", "look", "click btnNotification", "run 1" }));
			// Delays are in seconds: 86400 is one day and 604800 a week. The player's name from
			// the save is put into the text.
			Assert.Contains("send id=4 delay=86400s title=Alice misses you! message=Your trailer is waiting.\nCome back and decorate!", output);
			Assert.Contains("send id=10 delay=604800s title=It's been a week! message=Alice and the crew miss you. Come back to the set!", output);
			Assert.Contains("tfVersion \"1.3.15\"", Boot.Screen(output));
			Assert.Contains("tfUserID \"0\"", Boot.Screen(output));
			Assert.Contains("tfOnOff \"On\"", Boot.Screen(output));
			// The output echoes each command after "> ", so the text past this marker is what the
			// toggle caused: cancels and no new sends.
			var off = output.Split("> click btnNotification")[1];
			Assert.Contains("[Notification] cancel id=10", off);
			Assert.DoesNotContain("send id=", off);

			// off is kept: nothing is scheduled at the next start; on again schedules them; a rename while on reschedules
			output = Boot.Play(save, Boot.Cmds(ToLobby, new[] { "click btnSetting", "run 2", "look", "click btnNotification", "run 1",
				"click btnChangeName", "run 1", "type inputName Bob", "click btnOk", "run 1", "look" }));
			// Second run on the same save: off was saved, so nothing is sent before the toggle
			// turns notifications back on.
			var beforeOn = output.Split("> click btnNotification")[0];
			Assert.DoesNotContain("send id=", beforeOn);
			Assert.Contains("tfOnOff \"Off\"", Boot.Looks(output)[0]);
			Assert.Contains("send id=5 delay=172800s title=The studio is calling! message=Alice needs your help on set.", output);
			// After a rename with notifications on, id 5 is sent again with the new name, and the
			// name is saved into bud.
			var afterRename = output.Split("> click btnOk")[1];
			Assert.Contains("send id=5 delay=172800s title=The studio is calling! message=Bob needs your help on set.", afterRename);
			Assert.Contains("tfName \"Bob\"", Boot.Screen(output));
			Assert.Contains("\"name\":\"Bob\"", (string)Prefs(save)["bud"]);
		}

		[Fact]
		public void MusicAndSoundFromTheTitleAndTheLobby_KeptAcrossRestarts()
		{
			var save = Save();
			// On the title, the menu behind ClosedMenu turns music off. The first look shows the
			// title track still playing before that.
			var output = Boot.Play(save, "run 8", "look", "click ClosedMenu", "run 1", "click BGM", "run 1", "look");
			Assert.Contains("Container music=st_bgm_ingame_playing_1", Boot.Looks(output)[0]);
			Assert.DoesNotContain("music=", Boot.Looks(output)[1]);
			Assert.Matches("BGM \\[button\\]\\s+Off", Boot.Looks(output)[1]);
			// sop is 2 after only music is turned off.
			Assert.Equal(2, (int)Prefs(save)["sop"]);

			// After a restart, music is still off on the title. In the lobby settings, music goes
			// back on and sound off, which saves sop as 1.
			output = Boot.Play(save, "run 8", "click ClosedMenu", "run 1", "look", "click goPlay", "run 6",
				"click btnSetting", "run 2", "click btnBgm", "click btnSfx", "run 1", "look");
			Assert.DoesNotContain("music=", Boot.Looks(output)[0]);
			Assert.Matches("BGM \\[button\\]\\s+Off", Boot.Looks(output)[0]);
			Assert.Contains("Container music=st_bgm_lobby_default", Boot.Looks(output)[1]);
			Assert.Matches("btnBgm \\[button\\]\\s+On", Boot.Looks(output)[1]);
			Assert.Matches("btnSfx \\[button\\]\\s+Off", Boot.Looks(output)[1]);
			Assert.Equal(1, (int)Prefs(save)["sop"]);
		}

		[Fact]
		public void IngameSettingsPanelPausesTheBoard_AndTogglesMusicAndSound()
		{
			var save = Save();
			// In the level, btnMain opens the settings panel. Both toggles go off and a swap is
			// tried while the panel is open. Then btnMain closes it and the same swap is made.
			var output = Boot.Play(save, Boot.Cmds(ToLobby, StartLevel, SkipTutorial,
				new[] { "click btnMain", "run 1", "click btnBgm", "click btnSFX" }, Swap,
				new[] { "click btnMain", "run 1" }, Swap));
			var looks = Boot.Looks(output);
			// Moves still read 20 after the first swap, because the open panel kept the board from
			// taking it.
			Assert.Contains("textMove \"20\"", looks[0]);
			Assert.Matches("btnBgm \\[button\\]\\s+imageBGMOff", looks[0]);
			Assert.Matches("btnSFX \\[button\\]\\s+imageSFXOff", looks[0]);
			Assert.DoesNotContain("music=", looks[0]);
			// With the panel closed, the swap uses one move.
			Assert.Contains("textMove \"19\"", looks[1]);
			// With music and sound both off, sop is saved as 0.
			Assert.Equal(0, (int)Prefs(save)["sop"]);
		}
	}
}
