/*
 * Plays the lobby's furniture rooms through Boot and checks the screens, the logged events and
 * what survives a restart. The tests share two lazily built saves. Owned plays a first run through
 * the start script and buys the Sofa. Cleared starts from Boot.Copy of Owned's save, buys the
 * other pieces and reaches the roadmap. Each Lazy runs its play once, on first use. Every test
 * plays on Boot.Copy of a shared save rather than on the save itself. The screen indexes in the
 * asserts follow the order of the look commands in each script.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Game.Tests
{
	// The lobby's meta game (issue 6): furniture bought with coins, styles, story scripts, episodes, the roadmap.
	public class MetaTests
	{
		/// <summary>
		/// Paths of the select buttons on the room's three icons. The Sofa, on icon_1, shows in the
		/// room as Furniture_1_1.
		/// </summary>
		const string Lamp = "icon_2/prefabIcon(Clone)/selectBtn", Sofa = "icon_1/prefabIcon(Clone)/selectBtn", Table = "icon_3/prefabIcon(Clone)/selectBtn";
		/// <summary>
		/// Boots and enters the lobby on an existing save, with no first-run steps.
		/// </summary>
		static readonly string[] Start = { "run 8", "click goPlay", "run 6" };

		// First run, through the start script, the Lamp tried with too few coins, the Sofa bought in style B.
		static readonly Lazy<(string save, string output)> Owned = new Lazy<(string, string)>(() => {
			var save = Boot.NewSave();
			// The looks, in order: the start script's first two lines, the room after the script,
			// the Lamp refused, the Sofa's style board, the Sofa placed in style B, and the room
			// after the closing line.
			var output = Boot.Play(save, Boot.FirstRun.Concat(new[] {
				"look", "click btnNext", "run 1", "look", "click btnNext", "run 1", "click btnNext", "run 5", "look",
				"click " + Lamp, "click infoBtn", "run 0.1", "look", "run 3",
				"click " + Sofa, "click infoBtn", "run 1", "look", "click btnTypeB", "click btnConfirm", "run 2", "look", "click btnNext", "run 2", "look",
			}).ToArray());
			return (save, output);
		});

		// From Owned: coins by the cheat, the Lamp and the Table bought, the complete popup, the end script, the roadmap.
		static readonly Lazy<(string save, string output)> Cleared = new Lazy<(string, string)>(() => {
			var save = Boot.Copy(Owned.Value.save);
			// The coin cheat sets 5000, shown on the first look. Buying the Table, the last piece,
			// brings the complete popup. btnOk then leads to the end script, and two btnNext taps
			// lead to the roadmap.
			var output = Boot.Play(save, Start.Concat(new[] {
				"type inputField coin 5000", "click btnEnter", "run 1.5", "look",
				"click " + Lamp, "click infoBtn", "run 1", "click btnConfirm", "run 2", "click btnNext", "run 2",
				"click " + Table, "click infoBtn", "run 1", "click btnConfirm", "run 2", "click btnNext", "run 8", "look",
				"click btnOk", "run 2", "look", "click btnNext", "run 1", "click btnNext", "run 12", "look",
			}).ToArray());
			return (save, output);
		});

		[Fact]
		public void StartScript_PlaysStepByStepWithThePlayersName_ThenTheRoomShowsLockedIcons()
		{
			var screens = Boot.Looks(Owned.Value.output);
			Assert.Contains("tfScript \"So this is my trailer...\\nIt looks so empty!\"", screens[0]);
			// The first line of the script shows while the room content is hidden at alpha 0.
			Assert.Contains("contentCanvasGroup alpha=0", screens[0]);
			Assert.Contains("tfScript \"Welcome to the studio, Alice!\\nLet's make it feel like home.\"", screens[1]);
			Assert.Contains("Partner_001(Clone) spine=POSITIVE", screens[1]);
			Assert.DoesNotContain("tfScript \"", screens[2]);
			// Once the script ends, each piece shows its icon with name and price.
			foreach (var piece in new[] { "tfName \"Sofa\"", "tfPrice \"500\"", "tfName \"Lamp\"", "tfName \"Table\"", "tfPrice \"1000\"" })
				Assert.Contains(piece, screens[2]);
		}

		[Fact]
		public void BuyingAPiece_TooFewCoinsLocksIt_ElseStyleIsPickedAndCoinsGoDown_AndItStaysAfterARestart()
		{
			var screens = Boot.Looks(Owned.Value.output);
			// With too few coins, tapping the Lamp's info shows the lock, and the coin counter
			// reads 500.
			Assert.Contains("anim=IC_LOCK", screens[3]);
			Assert.Contains("guideTxt \"Clear this level to earn coins!\"", screens[3]);
			Assert.Contains("txt \"500\"", screens[3]);
			Assert.Contains("btnTypeA [button off]", screens[4]);	// the board opens on style A, shown in the room
			Assert.Contains("Furniture_1_1(Clone) @(-300,-200) anim=FT_APPEAR\n            A", screens[4].Replace("\r", ""));
			Assert.Contains("tfScript \"A comfy sofa at last!\"", screens[5]);
			// 500 coins less the Sofa's price of 500 leaves 0.
			Assert.Contains("txt \"0\"", screens[6]);
			// Exactly one purchase event is logged, because the refused Lamp logs none.
			Assert.Single(Owned.Value.output.Split('\n'), l => l.StartsWith("[FB.LogAppEvent] META_BUY_FURNITURE "));

			// After a restart, the Sofa keeps style B without the appear animation and counts as 1
			// of 3 pieces, and its icon is gone.
			var later = Boot.Screen(Boot.Play(Boot.Copy(Owned.Value.save), Start.Append("look").ToArray())).Replace("\r", "");
			Assert.Contains("Furniture_1_1(Clone) @(-300,-200)\n            B", later);
			Assert.Contains("tfProgress \"1/3\"", later);
			Assert.Contains("txt \"0\"", later);
			Assert.DoesNotContain("tfName \"Sofa\"", later);
		}

		[Fact]
		public void HoldingAnOwnedPiece_ChangesItsStyle_ATapDoesNot()
		{
			// A press and a release with no run between is a tap. The second press is held through
			// run 1, which opens the style board.
			var output = Boot.Play(Boot.Copy(Owned.Value.save), Start.Concat(new[] {
				"press -300 -200", "release -300 -200", "run 1", "look",
				"press -300 -200", "run 1", "release -300 -200", "run 1", "look", "click btnTypeC", "click btnConfirm", "run 1", "look" }).ToArray());
			var screens = Boot.Looks(output);
			Assert.DoesNotContain("tfName \"Sofa\"", screens[0]);	// a tap is not a long click
			Assert.Contains("tfName \"Sofa\"", screens[1]);
			Assert.Contains("btnTypeB [button off]", screens[1]);
			Assert.Contains("META_CHANGE_FURNITURE 1 {TRAILER_STAGE_NUMBER=1, TRAILER_FURNITURE_ID=1, TRAILER_FRUNITURE_ORDER=3,", output);
			Assert.Contains("Furniture_1_1(Clone) @(-300,-200) anim=FT_APPEAR\n            C", screens[2].Replace("\r", ""));
			// Changing the style of an owned piece leaves the coins at 0.
			Assert.Contains("txt \"0\"", screens[2]);
		}

		[Fact]
		public void CancellingTheBoard_BuysNothing_AndKeepsTheOwnedStyle()
		{
			// With 900 coins the Lamp's board opens. Cancel after picking style C leaves the Lamp
			// unbought and the coins at 900. Cancel on the held Sofa's board after picking A keeps
			// style B.
			var output = Boot.Play(Boot.Copy(Owned.Value.save), Start.Concat(new[] {
				"type inputField coin 900", "click btnEnter", "click " + Lamp, "click infoBtn", "run 1", "click btnTypeC", "click btnCancel", "run 1", "look",
				"press -300 -200", "run 1", "release -300 -200", "run 1", "click btnTypeA", "click btnCancel", "run 1", "look" }).ToArray());
			var screens = Boot.Looks(output).Select(s => s.Replace("\r", "")).ToArray();
			Assert.DoesNotContain("Furniture_1_2", screens[0]);
			Assert.Contains("tfName \"Lamp\"", screens[0]);
			Assert.Contains("txt \"900\"", screens[0]);
			Assert.Contains("Furniture_1_1(Clone) @(-300,-200) anim=FT_CHANGE\n            B", screens[1]);
			Assert.DoesNotContain("META_BUY_FURNITURE", output);
			Assert.DoesNotContain("META_CHANGE_FURNITURE", output);
		}

		[Fact]
		public void BuyingTheLastPiece_CompletesTheEpisode_EndScriptThenRoadmapWithTheNextEpisodeOpen()
		{
			var output = Cleared.Value.output;
			var screens = Boot.Looks(output);
			// The 5000 from the coin cheat, shown with a group separator.
			Assert.Contains("txt \"5,000\"", screens[0]);
			Assert.Contains("tfTitle \"Episode 1 Complete!\"", screens[1]);
			Assert.Contains("tfProgress \"Complete!\"", screens[1]);
			Assert.Contains("META_STAGE_COMPLETED 1 {TRAILER_STAGE_NUMBER=1, LAST_BOUGHT_FURNITURE_ID=3,", output);
			Assert.Contains("tfScript \"Your trailer looks great, Alice!\"", screens[2]);
			Assert.DoesNotContain("PopupEpisodeComplete", screens[2]);
			Assert.Contains("EPISODE_COMPLETED 1 {TRAILER_STAGE_NUMBER=1, PLAYER_COIN_BALANCE=3200,", output);
			Assert.Contains("[scene Roadmap]", screens[3]);
			Assert.Contains("poster_ep001(Clone) @(-400,0)", screens[3]);
			Assert.Contains("goAward @(-400,0)", screens[3]);
			// On the roadmap, episode 1 sits at x -400 with its award, and episode 2's poster
			// offers btnWatch.
			Assert.Matches(@"poster_ep002\(Clone\)\s+btnWatch \[button\]", screens[3]);

			// the new episode's room opens with its start script
			var next = Boot.Screen(Boot.Play(Boot.Copy(Cleared.Value.save), Start.Append("look").ToArray()));
			Assert.Contains("Trailer_2(Clone)", next);
			Assert.Contains("tfScript \"Alice, a new film starts today.\"", next);
			Assert.Contains("lobbyBGImg sprite=lobby_bg_2", next);
		}

		[Fact]
		public void Roadmap_SwipeToAClearedEpisode_WatchItsRoom_ThenLeaveBackToTheCurrentOne()
		{
			// The drag from x 0 to 200 swipes the roadmap right and centres episode 1. btnWatch
			// opens that room for viewing, and btnQuit from the roadmap returns to the current
			// episode.
			var output = Boot.Play(Boot.Copy(Cleared.Value.save), Start.Concat(new[] {
				"click btnNext", "run 1", "click btnNext", "run 1", "click btnNext", "run 5",
				"click roadmapBtn", "run 8", "press 0 0", "move 100 0", "release 200 0", "run 1", "look",
				"click btnWatch", "run 6", "look", "click roadmapBtn", "run 8", "click btnQuit", "run 6", "look" }).ToArray());
			var screens = Boot.Looks(output);
			Assert.Matches(@"poster_ep001\(Clone\)\s+goAward\s+btnWatch \[button\]", screens[0]);	// centred after the swipe
			Assert.Contains("poster_ep002(Clone) @(400,0)", screens[0]);
			Assert.Contains("Trailer_1(Clone)", screens[1]);
			Assert.Contains("Furniture_1_3(Clone) @(300,-200)", screens[1]);
			Assert.Contains("lobbyBGImg sprite=lobby_bg_1", screens[1]);
			// The watched room shows no purchase icons.
			Assert.DoesNotContain("prefabIcon", screens[1]);
			Assert.Contains("Trailer_2(Clone)", screens[2]);
			// Back in episode 2, the Bed is offered.
			Assert.Contains("tfName \"Bed\"", screens[2]);
			Assert.Contains("lobbyBGImg sprite=lobby_bg_2", screens[2]);
		}

		[Fact]
		public void LobbyCheat_ANumberPlaysThatLevel()
		{
			// A plain number in the cheat field, unlike "coin N", starts that level.
			var output = Boot.Play(Boot.Copy(Owned.Value.save), Start.Concat(new[] { "type inputField 2", "click btnEnter", "run 6", "look" }).ToArray());
			Assert.Contains("[scene IngameScene]", Boot.Screen(output));
		}
	}
}
