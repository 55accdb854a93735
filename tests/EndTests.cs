/*
 * Plays fixed levels through the scripted host and checks how a level ends, and what items and
 * boosters do, from three sources: the snapshots taken by each "look" command, the event lines in
 * the host output, and the prefs file left in the save. Each test first builds a save with SaveAt,
 * optionally changing item counts, lives or jewels. It then passes Boot.Play a command list joined
 * by Boot.Cmds, usually starting with Start to reach the board. Boot.Looks returns the snapshots
 * in the order of the "look" commands, so looks[i] is the snapshot from the i-th "look".
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
	// Level end, ingame items and boosters (issue 5), through the host. Levels 14-16 are small fixed boards:
	// 14 (3 moves, collect 3 red): the red swap (56,35)<->(126,35) clears it; 15 (1 move, cross hammer forbidden):
	// the yellow swap (56,-105)<->(126,-105) spends the only move; 16: no colour three times, so no move and no shuffle.
	public class EndTests
	{
		// A copy of a save past the first run (Alice, 5 lives, 200 jewels, 3 of each item), at level gid.
		static string SaveAt(int gid, Action<JsonObject> edit = null)
		{
			// Every later write goes into the save directory Boot.Copy returns, so each test edits
			// only its own save.
			var save = Boot.Copy(Boot.Lobby.Value);
			var path = Path.Combine(save, "playerprefs.json");
			var prefs = JsonNode.Parse(File.ReadAllText(path)).AsObject();
			// "bud" holds nested JSON as a string, so the level id is rewritten in that text by
			// regex. For example, "gid":3 becomes "gid":14.
			prefs["bud"] = Regex.Replace((string)prefs["bud"], "\"gid\":\\d+", "\"gid\":" + gid);
			// The edit runs after the gid rewrite, so an edit of "bud" (such as the credit change
			// in the jewel shop test) works on text that already has the new gid.
			edit?.Invoke(prefs);
			File.WriteAllText(path, prefs.ToJsonString());
			return save;
		}

		/// <summary>
		/// Sets the count of one item in the ItemUser string. For example, Items(21, 0) turns
		/// "item_idx":21,"item_type":2,"item_cnt":3 into "item_cnt":0. The braces in ${1} keep the
		/// group number apart from the digits of the count that follow it.
		/// </summary>
		static Action<JsonObject> Items(int idx, int count) =>
			p => p["ItemUser"] = Regex.Replace((string)p["ItemUser"], "(\"item_idx\":" + idx + ",\"item_type\":\\d,\"item_cnt\":)\\d+", "${1}" + count);

		/// <summary>
		/// Removes the backslashes before quotes, so fields inside the nested JSON strings can be
		/// matched as plain "key":value text.
		/// </summary>
		static string Prefs(string save) => File.ReadAllText(Path.Combine(save, "playerprefs.json")).Replace("\\\"", "\"");

		/// <summary>
		/// Goes from the title screen to the lobby, then the pre-level popup, then the board. The
		/// run steps between clicks let each screen open before the next click.
		/// </summary>
		static readonly string[] Start = { "run 8", "click goPlay", "run 6", "click playBtn", "run 2", "click buttonPlay", "run 6" };
		/// <summary>
		/// A drag one cell to the right, 70 units apart. It has no trailing run, so each test adds
		/// its own wait.
		/// </summary>
		static readonly string[] RedSwap = { "press 56 35", "move 126 35", "release 126 35" };
		static readonly string[] YellowSwap = { "press 56 -105", "move 126 -105", "release 126 -105", "run 4" };

		/// <summary>
		/// Counts the plain pieces in a snapshot. A full fixed board gives 16.
		/// </summary>
		static int Blocks(string look) => Regex.Matches(look, "NORMAL_SPINE\\(Clone\\) @").Count;

		[Fact]
		public void ClearingALevel_CompleteSlideFinaleReward_ThenTheLobbyAddsTheCoinsTheLevelTheLifeAndShowsTheUnlock()
		{
			var save = SaveAt(14);
			// Snapshot layout: looks[0] is the complete slide, and looks[1..5] are taken 0.4 apart
			// to catch the finale. After those come looks[6] for the reward popup, looks[7] for
			// the lobby after claiming, and looks[8] for the board of level 15.
			var output = Boot.Play(save, Boot.Cmds(Start, RedSwap, new[] { "run 3", "look", "run 2.4" },
				Enumerable.Repeat(new[] { "run 0.4", "look" }, 5).SelectMany(c => c).ToArray(), new[] { "run 2", "look", "run 5", "look",
				"click btnClaim", "run 3", "click playBtn", "run 2", "click buttonPlay", "run 8", "look" }));
			var looks = Boot.Looks(output);
			Assert.Contains("PopupLevelCompleteSlide(Clone)", looks[0]);
			Assert.Contains("tfCoin \"500\"", looks[0]);
			// the finale: the two moves left become specials on the board, 20 coins each
			var finale = looks.Skip(1).Take(5).ToArray();
			// The finale specials can show up in any of the five snapshots, so the check accepts
			// any of them.
			Assert.Contains(finale, l => Regex.IsMatch(l, "BOMB_SPINE\\(Clone\\) @\\S+ spine=BOMB2MAKE"));
			Assert.Contains("textMove \"1\"", string.Concat(finale));
			Assert.Contains("PopupLevelReward(Clone)", looks[6]);
			// The 540 is the 500 from the slide plus 40 from the finale: of 3 moves the red swap
			// spent 1, and the 2 moves left give 2 × 20.
			Assert.Contains("tfCoinAmount \"540\"", looks[6]);
			Assert.Contains("textMove \"0\"", looks[6]);

			var lobby = looks[7];
			Assert.Contains("[scene Lobby]", lobby);
			// The lobby total is the 540 earned plus the coins the save already held, so 1,040
			// means the save started with 500.
			Assert.Contains("txt \"1,040\"", lobby);
			Assert.Contains("levelTxt \"#15\"", lobby);
			// Clearing leaves the save's 5 lives as they were.
			Assert.Contains("tfLifeCount \"5\"", lobby);
			Assert.Matches("PopupItemUnlocked\\(Clone\\)[\\s\\S]*item22[\\s\\S]*tfTitle \"Booster Unlocked!\"", lobby);
			Assert.Contains("LEVEL_CLEARED 1 {LEVEL_RANGE_50=1-50, LEVEL_NUMBER=14, COIN_EARNED_TOTAL=540, COIN_BONUS=40", output);
			Assert.Contains("\"gid\":15", Prefs(save));
			Assert.Contains("\"coin\":1040", Prefs(save));
			// the next level starts from the lobby
			Assert.Contains("LEVEL_STARTED 1 {LEVEL_RANGE_50=1-50, LEVEL_NUMBER=15", output);
			// A full 16 pieces shows that level 15 really started from the lobby.
			Assert.Equal(16, Blocks(looks[8]));
		}

		[Fact]
		public void OutOfMoves_FiveMoreMovesForTheirPrice_AForbiddenItemStaysLocked()
		{
			var save = SaveAt(15);
			var output = Boot.Play(save, Boot.Cmds(Start, new[] { "look" }, YellowSwap, new[] { "look", "click btnAddMoves", "run 5", "look" }));
			var looks = Boot.Looks(output);
			// The cross hammer is forbidden on level 15, so its slot shows locked and its button
			// is off.
			Assert.Matches("slot1\\s+goLocked", looks[0]);
			Assert.Contains("button1 [button off]", looks[0]);

			Assert.Contains("PopupIngameOutOfMoves(Clone)", looks[1]);
			Assert.Contains("tfPrice \"90\"", looks[1]);
			Assert.Contains("textMove \"0\"", looks[1]);
			Assert.DoesNotContain("PopupIngameOutOfMoves", looks[2]);
			Assert.Contains("textMove \"5\"", looks[2]);
			Assert.Contains("INGAME_ITEM_USED 1 {ITEM_TYPE=FIVE_MOVES", output);
			// The save starts with 200 jewels, and five more moves cost 90, which leaves 110.
			Assert.Contains("\"credit\":110", Prefs(save));
		}

		[Fact]
		public void OutOfMovesWithTooFewJewels_OpensTheJewelShop()
		{
			var server = ServerTests.StartServer();
			// 50 jewels is less than the price of 90 for five more moves.
			var save = SaveAt(15, p => p["bud"] = Regex.Replace((string)p["bud"], "\"credit\":\\d+", "\"credit\":50"));
			var output = ServerTests.Play(server, save, new string[0], Boot.Cmds(ServerTests.ToLobby, new[] { "click playBtn", "run 2", "click buttonPlay", "run 6" },
				YellowSwap, new[] { "click btnAddMoves", "run 3", "look" }));
			// The server is stopped before the asserts run, so a failing assert does not leave it
			// running.
			server.Stop();
			var looks = Boot.Looks(output);
			Assert.Contains("PopupJewelShop(Clone)", looks[0]);
			Assert.Contains("tfJewelCount \"50\"", looks[0]);
			// With the jewel shop open the move count stays at 0, which shows that no moves were
			// bought.
			Assert.Contains("textMove \"0\"", looks[0]);
		}

		[Fact]
		public void GivingUp_TheRetryBoardRetriesWithAnotherLife_OrGoesBackWithTheLifeLost_TheLastLifeLeadsToTheLifeShop()
		{
			var save = SaveAt(15);
			var output = Boot.Play(save, Boot.Cmds(Start, YellowSwap, new[] { "click PopupIngameOutOfMoves(Clone)/btnClose", "click PopupIngameOutOfMoves(Clone)/btnClose", "run 3", "look",
				"click btnRetry", "run 8", "look" },
				YellowSwap, new[] { "click PopupIngameOutOfMoves(Clone)/btnClose", "run 3", "click GameRetryBoard(Clone)/btnClose", "run 6", "look" }));
			var looks = Boot.Looks(output);
			Assert.Matches("GameRetryBoard\\(Clone\\)[\\s\\S]*btnRetry \\[button\\][\\s\\S]*tfTitle \"Scene #15\"", looks[0]);
			Assert.Single(Regex.Matches(looks[0], "GameRetryBoard\\(Clone\\)"));	// a second tap on the closing popup does nothing
			Assert.Contains("LIFE_SPENT 1 {PLAYER_ACTION=Game Over", output);
			Assert.Contains("LEVEL_FAILED 1 {LEVEL_RANGE_50=1-50, LEVEL_NUMBER=15", output);
			// the retry: the same level again, another life spent
			Assert.Contains("LEVEL_NUMBER=15, TRAILER_STAGE_NUMBER=1, TRAILER_STAGE_PROGRESS=0, NUMBER_OF_BOOSTERS_USED=0, DEVICE_PLATFORM=Android, PREVIOUSLY_FAIL_COUNT=1, PLAYER_LIFE_REMAINS=3", output);
			Assert.Equal(16, Blocks(looks[1]));
			// The retried level is back at its single move.
			Assert.Contains("textMove \"1\"", looks[1]);
			// giving up: back in the lobby, the life lost
			Assert.Contains("[scene Lobby]", looks[2]);
			// Going back from the second give-up leaves the count the retry had.
			Assert.Contains("tfLifeCount \"3\"", looks[2]);

			// the last life: a retry finds none left and goes back to the lobby with the life shop
			var last = SaveAt(15, p => p["life_count"] = 1);
			var timers = Path.Combine(last, "LocalData");
			Directory.CreateDirectory(timers);
			// The "o" format writes a round-trip timestamp of the current UTC time.
			File.WriteAllText(Path.Combine(timers, "DateTime.xml"), "<dateTime>" + DateTime.UtcNow.ToString("o") + "</dateTime>");
			// The timer item is given 1800 seconds remaining.
			File.WriteAllText(Path.Combine(timers, "SerializableList.TimerItem.xml"), "<ArrayOfTimerItem><TimerItem><id>1999999997</id><remainSeconds>1800</remainSeconds></TimerItem></ArrayOfTimerItem>");
			var none = Boot.Play(last, Boot.Cmds(Start, YellowSwap, new[] { "click PopupIngameOutOfMoves(Clone)/btnClose", "run 3", "click btnRetry", "run 6", "look" }));
			Assert.Contains("LIFE_NO_MORE_LIVES", none);
			Assert.Contains("[scene Lobby]", Boot.Screen(none));
			Assert.Contains("PopupLifeShop(Clone)", Boot.Screen(none));
			Assert.Contains("tfLifeCount \"0\"", Boot.Screen(none));
		}

		[Fact]
		public void QuittingMidLevel_FromTheQuitButtonOrTheSettings_TheQuitPopupThenTheFailPopup_ARetryTakesTheBoostersPicked()
		{
			// Fire bombs (item 21) are set to 0, so tapping booster0 on the retry board opens the
			// shop rather than picking it.
			var save = SaveAt(14, Items(21, 0));
			var output = Boot.Play(save, Boot.Cmds(Start, new[] {
				"click buttonQuit", "run 2", "look", "click PopupGameQuit(Clone)/btnClose", "run 2", "look",
				"click buttonQuit", "run 2", "click PopupGameQuit(Clone)/btnQuit", "run 4", "look", "click GameRetryBoard(Clone)/booster1/btnItem", "click btnRetry", "run 8", "look",
				"click btnMain", "run 1", "click mainPanel/btnQuit", "run 2", "look", "click PopupGameQuit(Clone)/btnQuit", "run 4",
				"click GameRetryBoard(Clone)/booster0/btnItem", "run 2", "click PopupItemShop(Clone)/btnClose", "run 2", "look",
				"click GameRetryBoard(Clone)/btnClose", "run 6", "look" }));
			var looks = Boot.Looks(output);
			Assert.Contains("PopupGameQuit(Clone)", looks[0]);
			// closed: play goes on, nothing spent
			Assert.DoesNotContain("PopupGameQuit", looks[1]);
			// Closing the quit popup leaves all 3 moves and keeps the quit button active.
			Assert.Contains("textMove \"3\"", looks[1]);
			Assert.Contains("buttonQuit [button]", looks[1]);
			Assert.Matches("PopupGameFail\\(Clone\\)[\\s\\S]*GameRetryBoard\\(Clone\\)[\\s\\S]*tfTitle \"Scene #14\"", looks[2]);
			// the retry with the TV booster picked: a life and the booster spent, its rainbow on the board
			Assert.Contains("NUMBER_OF_BOOSTERS_USED=1, DEVICE_PLATFORM=Android, PREVIOUSLY_FAIL_COUNT=1, PLAYER_LIFE_REMAINS=3", output);
			// Booster1 was picked before the retry, and its rainbow piece is on the new board.
			Assert.Contains("WILD_SPINE(Clone)", looks[3]);
			Assert.Contains("textMove \"3\"", looks[3]);
			// from the ingame settings
			Assert.Contains("PopupGameQuit(Clone)", looks[4]);
			// Both quits, one from the quit button and one from the settings panel, spend a life.
			Assert.Equal(2, Regex.Matches(output, "LIFE_SPENT 1 \\{PLAYER_ACTION=Player Did Quit").Count);
			// the fail popup shown again: out of fire bombs, the shop, closed, and the actress is back at her place
			Assert.Contains("PopupGameFail(Clone)", looks[5]);
			Assert.Matches("\n +actressContainer\n +Jennifer\\(Clone\\)", looks[5]);
			Assert.Contains("[scene Lobby]", looks[6]);
			Assert.Contains("tfLifeCount \"3\"", looks[6]);
			// Item 22 started at 3, and the one retry that used it leaves 2.
			Assert.Contains("\"item_idx\":22,\"item_type\":2,\"item_cnt\":2", Prefs(save));
		}

		[Fact]
		public void NoPossibleMoveAndNoShuffle_FailsTheLevel()
		{
			var output = Boot.Play(SaveAt(16), Boot.Cmds(Start, new[] { "run 3", "look", "run 6", "look" }));
			var looks = Boot.Looks(output);
			Assert.Contains("PopupIngameNoPossibleMoves(Clone)", looks[0]);
			Assert.Contains("PopupGameFail(Clone)", looks[1]);
			Assert.Contains("LEVEL_FAILED 1 {LEVEL_RANGE_50=1-50, LEVEL_NUMBER=16", output);
			// The level fails without a move made, so all 5 moves are still shown.
			Assert.Contains("textMove \"5\"", looks[1]);
		}

		[Fact]
		public void Hammers_NoneLeftOpensTheShop_SingleClearsOneBlock_CrossARowAndAColumn_NoMoveSpent_TappedAgainCancels()
		{
			// Single hammers (item 11) are set to 0, so the first tap opens the shop.
			var save = SaveAt(14, Items(11, 0));
			var output = Boot.Play(save, Boot.Cmds(Start, new[] {
				"click slot0/btnItem", "run 1", "look", "click btnBuy", "run 3", "look",
				"click slot0/btnItem", "run 0.5", "press 126 105", "release 126 105", "run 4", "look",
				"click slot1/btnItem", "run 0.5", "click slot1/btnItem", "run 0.5", "look",
				"click slot1/btnItem", "run 0.5", "press 56 -35", "release 56 -35", "run 5", "look" }));
			var looks = Boot.Looks(output);
			Assert.Matches("PopupItemShop\\(Clone\\)[\\s\\S]*item11[\\s\\S]*tfPrice \"60\"", looks[0]);
			// Buying adds 3 single hammers to the count of 0.
			Assert.Matches("slot0\\s+btnItem \\[button\\]\\s+goInfo\\s+count \"3\"", looks[1]);
			Assert.Contains("INGAME_ITEM_EARNED 1 {HOW_MANY_ITEMS=3, EARNED_BY=Purchased with Jewels, ITEM_TYPE=SINGLE_HAMMER", output);

			// the single hammer: the block tapped is gone, one hammer less, the move count kept
			Assert.Equal(15, Blocks(looks[2]));
			// The single hammer was tapped on (126,105), and that piece is gone: 16 becomes 15.
			Assert.DoesNotContain("NORMAL_SPINE(Clone) @(126,105)", looks[2]);
			Assert.Matches("slot0\\s+btnItem \\[button\\]\\s+goInfo\\s+count \"2\"", looks[2]);
			Assert.Contains("textMove \"3\"", looks[2]);
			// the cross hammer picked and put back: nothing used
			Assert.Matches("slot1\\s+btnItem \\[button\\]\\s+goInfo\\s+count \"3\"", looks[3]);
			Assert.DoesNotContain("SCISSORS", looks[3]);
			// the cross hammer: row y=-35 and column x=56 cleared
			Assert.Equal(8, Blocks(looks[4]));
			Assert.Matches("slot1\\s+btnItem \\[button\\]\\s+goInfo\\s+count \"2\"", looks[4]);
			Assert.Contains("textMove \"3\"", looks[4]);
			var prefs = Prefs(save);
			Assert.Contains("\"item_idx\":11,\"item_type\":1,\"item_cnt\":2", prefs);
			Assert.Contains("\"item_idx\":12,\"item_type\":1,\"item_cnt\":2", prefs);
			// One shop purchase of 60 from 200 jewels leaves 140, and hammer use costs no jewels.
			Assert.Contains("\"credit\":140", prefs);
		}

		[Fact]
		public void ABoosterBoughtInThePreLevelPopup_CanBePickedAndIsSpent()
		{
			var save = SaveAt(14, Items(21, 0));
			// Start is not used here, because the booster is bought and picked in the pre-level
			// popup before buttonPlay.
			var output = Boot.Play(save, "run 8", "click goPlay", "run 6", "click playBtn", "run 2", "click booster0/btnItem", "run 1", "look",
				"click btnBuy", "run 3", "click playBtn", "run 2", "look", "click booster0/btnItem", "click buttonPlay", "run 8", "look");
			var looks = Boot.Looks(output);
			Assert.Matches("PopupItemShop\\(Clone\\)[\\s\\S]*item21", looks[0]);
			// The purchase lifts the fire bomb count from 0 to 3.
			Assert.Matches("booster0\\s+btnItem \\[button\\]\\s+goInfo\\s+count \"3\"", looks[1]);
			Assert.Contains("NUMBER_OF_BOOSTERS_USED=1", output);
			Assert.Contains("BOMB_SPINE(Clone)", looks[2]);
			var prefs = Prefs(save);
			// Picking the booster and starting the level spends one of the 3, and its bomb appears
			// on the board.
			Assert.Contains("\"item_idx\":21,\"item_type\":2,\"item_cnt\":2", prefs);
			Assert.Contains("\"credit\":140", prefs);
		}
	}
}
