using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DorteRia;
using Xunit;

namespace Game.Tests
{
	// Playing a level from the lobby's Play button, through the host. Runs repeat exactly, so the boards are known.
	public class PlayTests
	{
		// The blocks of the last `look`, by screen position: the skin's colour for normal blocks, else the animation.
		static Dictionary<(int, int), string> Board(string output)
		{
			// If either marker is missing, IndexOf gives -1 and Substring throws, so a screen
			// without a board fails the test instead of yielding an empty board.
			var screen = Boot.Screen(output);
			var blocks = screen.Substring(screen.IndexOf("BLOCK_CONTAINER", StringComparison.Ordinal));
			blocks = blocks.Substring(0, blocks.IndexOf("OUTEREFFECT_CONTAINER", StringComparison.Ordinal));
			var board = new Dictionary<(int, int), string>();
			// Key is the (x, y) in the dump. For "NORMAL_SPINE(Clone) @(-189,210) spine=IDLE
			// skin=block_red" the value is "red"; with no skin it is the spine name. A later block
			// at the same position overwrites an earlier one.
			foreach (Match m in Regex.Matches(blocks, @"(\w+)\(Clone\) @\((-?\d+),(-?\d+)\) spine=(\w+)(?: skin=block_(\w+))?"))
				board[(int.Parse(m.Groups[2].Value), int.Parse(m.Groups[3].Value))] = m.Groups[5].Success ? m.Groups[5].Value : m.Groups[4].Value;
			return board;
		}

		/// <summary>
		/// Only the last move counter on the screen counts; Last() throws if there is none.
		/// </summary>
		static string Moves(string output) => Regex.Matches(Boot.Screen(output), "textMove \"(\\d+)\"").Last().Groups[1].Value;

		static string[] Tap(int x, int y) => new[] { $"press {x} {y}", $"release {x} {y}" };
		static string[] Drag(int x, int y, int x2, int y2) => new[] { $"press {x} {y}", $"move {x2} {y2}", $"release {x2} {y2}" };

		// Commands from the lobby to the player's turn of the level (no boosters; the tutorial paged through when shown).
		static readonly string[] Play = { "click playBtn", "run 2", "click buttonPlay", "run 8", "click btnNext", "click btnNext", "run 3" };

		// A save that has reached the lobby, set at level gid.
		static string SaveAt(int gid)
		{
			var save = Boot.NewSave();
			Boot.Play(save, Boot.FirstRun);
			var file = Path.Combine(save, "playerprefs.json");
			var prefs = File.ReadAllText(file);
			// The gid sits inside a JSON string in the prefs, so its quotes are stored escaped:
			// this matches \"gid\": plus digits and writes \"gid\":3 for gid 3. The replacement
			// text has no '$', so the backslashes go in literally.
			File.WriteAllText(file, Regex.Replace(prefs, "\\\\\"gid\\\\\":\\d+", "\\\"gid\\\":" + gid));
			return save;
		}

		/// <summary>
		/// A later boot from a save that has already reached the lobby, then the level start, then
		/// the given commands flattened in order.
		/// </summary>
		static string[] Lobby(params string[][] commands) => new[] { "run 8", "click goPlay", "run 6" }.Concat(Play).Concat(commands.SelectMany(c => c)).ToArray();

		[Fact]
		public void StartingALevel_SpendsALife_ConsumesAndAppliesTheBoosters_AfterTheStartSlideAndTutorial()
		{
			var save = Boot.NewSave();
			var output = Boot.Play(save, Boot.FirstRun.Concat(new[] {
				"click playBtn", "run 2", "look",
				"click booster0/btnItem", "click booster1/btnItem", "click booster2/btnItem", "click buttonPlay", "run 4", "look",
				"run 3", "look", "click btnNext", "click btnNext", "run 4", "look" }).ToArray());
			// Piece 0 is everything before the first look, so looks[1]..looks[4] are the four
			// looks in order.
			var looks = output.Split("> look");
			Assert.Contains("PopupGamePlay(Clone)", looks[1]);
			Assert.Contains("txtTitle \"Scene #1\"", looks[1]);
			Assert.Contains("[scene IngameScene]", looks[2]);
			Assert.Contains("PopupIngameStartSlide(Clone)", looks[2]);
			Assert.Contains("PopupTutorial(Clone)", looks[3]);
			Assert.Contains("LEVEL_STARTED", output);

			// the player's turn: moves and goals shown; booster_1 a line and a bomb, booster_2 a rainbow, booster_3 two boomerangs
			var board = Board(output);
			// A full board of 49: the boosters replace blocks, they don't add any.
			Assert.Equal(49, board.Count);
			Assert.Equal(1, board.Values.Count(v => v == "BOMBIDLE"));
			Assert.Equal(1, board.Values.Count(v => v.StartsWith("BOMB2IDLE")));
			Assert.Equal(1, board.Values.Count(v => v.StartsWith("WILD")));
			Assert.Equal(2, board.Values.Count(v => v == "PLANEIDLE"));
			Assert.Equal("20", Moves(output));
			Assert.Contains("textLevel \"Scene #1\"", looks[4]);

			var prefs = File.ReadAllText(Path.Combine(save, "playerprefs.json"));
			// One life taken for starting the level.
			Assert.Contains("\"life_count\": 4", prefs);
			foreach (var booster in new[] { 21, 22, 23 })
				Assert.Contains($"\\\"item_idx\\\":{booster},\\\"item_type\\\":2,\\\"item_cnt\\\":2", prefs);
		}

		[Fact]
		public void Swapping_MatchesPopFallAndRefill_AMissSwapsBackFree_ANonNeighbourDoesNothing()
		{
			// level 1 as laid out: row y=140 is Y Y M M G M M; (91,140) G with (161,140) M makes M M M
			var output = Boot.Play(Boot.NewSave(), Boot.FirstRun.Concat(Play).Concat(new[] { "look" })
				.Concat(Drag(-189, 210, -119, 210)).Concat(new[] { "run 2", "look" })
				.Concat(Tap(-189, 210)).Concat(Tap(21, 210)).Concat(Tap(91, 140)).Concat(Tap(161, 140)).Concat(new[] { "run 0.2", "look", "run 4", "look" })
				.Concat(Drag(21, 210, -49, 210)).Concat(new[] { "run 4", "look" }).ToArray());
			// Skip drops the text before the first look and puts back the marker Split removed, so
			// each piece reads as one look's output.
			var looks = output.Split("> look").Skip(1).Select(l => "> look" + l).ToArray();
			var start = Board(looks[0]);
			Assert.Equal("red", start[(-189, 210)]);
			Assert.Equal("navy", start[(-119, 210)]);
			Assert.Equal("20", Moves(looks[0]));

			// no match: swapped back, no move spent
			Assert.Equal(start, Board(looks[1]));
			Assert.Equal("20", Moves(looks[1]));

			// tap a far cell: nothing; then tap-tap two neighbours: swapped, the three magentas pop
			var swapped = Board(looks[2]);
			Assert.Equal("green", swapped[(161, 140)]);
			Assert.Equal("19", Moves(looks[2]));
			var refilled = Board(looks[3]);
			Assert.Equal(49, refilled.Count);
			// Column -189 lost nothing and stays as it was. Column 21 lost a magenta at y=140, so
			// (21,210) changes.
			Assert.Equal(start[(-189, 70)], refilled[(-189, 70)]);
			Assert.NotEqual(start[(21, 210)], refilled[(21, 210)]);

			// a drag: the refill brought row y=210 to R N R G R R M; G to the left makes R R R
			Assert.Equal("18", Moves(looks[4]));
		}

		[Fact]
		public void Specials_TwoSwappedTogetherCombine_ADoubleTapSetsOneOff()
		{
			// level 3: a bomb at (-119,140) beside a boomerang at (-49,140)
			var output = Boot.Play(SaveAt(3), Lobby(new[] { "look" }, Drag(-119, 140, -49, 140), new[] { "run 0.5", "look", "run 6", "look" }));
			var looks = output.Split("> look").Skip(1).Select(l => "> look" + l).ToArray();
			Assert.StartsWith("BOMB", Board(looks[0])[(-119, 140)]);
			Assert.StartsWith("PLANE", Board(looks[0])[(-49, 140)]);
			Assert.Contains("SPECIALBLOCKCOMBINE(Clone)", looks[1]);
			Assert.Equal("24", Moves(looks[2]));
			Assert.Equal(49, Board(looks[2]).Count);

			// The special left on the board once the combine has settled.
			var special = Board(looks[2]).First(kv => kv.Value.StartsWith("BOMB")).Key;
			// Runs repeat exactly, so the same drag gives the same board and the same special at
			// the same position. The two taps make the double-tap.
			var after = Boot.Play(SaveAt(3), Lobby(Drag(-119, 140, -49, 140), new[] { "run 6" }, Tap(special.Item1, special.Item2), Tap(special.Item1, special.Item2), new[] { "run 6", "look" }));
			// One move for the combine and one for setting off the special: 25, then 24, then 23.
			Assert.Equal("23", Moves(after));
			Assert.DoesNotContain(Board(after), kv => kv.Key == special && kv.Value.StartsWith("BOMB"));
		}

		[Fact]
		public void IdleShowsAHint_ABoardWithNoMoveIsShuffled()
		{
			var hint = Boot.Play(Boot.NewSave(), Boot.FirstRun.Concat(Play).Concat(new[] { "look" }).ToArray());
			// The hint lights the three magentas of the level-1 match, the one the swap test uses.
			Assert.Equal(3, Regex.Matches(Boot.Screen(hint), "NORMAL_SPINE\\(Clone\\) @\\S+ spine=HINT skin=block_magenta").Count);

			// level 13: diagonal stripes of three colours, no swap matches
			var output = Boot.Play(SaveAt(13), "run 8", "click goPlay", "run 6", "click playBtn", "run 2", "click buttonPlay", "run 6", "look", "run 4", "look");
			var looks = output.Split("> look").Skip(1).Select(l => "> look" + l).ToArray();
			Assert.Contains("TOAST_SHUFFLE(Clone) anim=PLAY", looks[0]);
			var shuffled = Board(looks[1]);
			Assert.Equal(49, shuffled.Count);
			// Ordered by position so only the layout is compared, not the dictionary order.
			Assert.NotEqual(Board(looks[0]).OrderBy(kv => kv.Key).Select(kv => kv.Value), shuffled.OrderBy(kv => kv.Key).Select(kv => kv.Value));
			Assert.Equal("25", Moves(looks[1]));
		}

		[Fact]
		public void MatchShapes_MakeTheirSpecials()
		{
			// Only the count of the square bucket is read here, so nulls stand in for blocks.
			E_MATCHTYPE Shape(int row, int col, int square) {
				var m = new MatchInfo { rowMatch = row, colMatch = col };
				for (int i = 0; i < square; i++) m.squareBucket.Add(null);
				return m.GetMatchResultType();
			}
			Assert.Equal(E_MATCHTYPE.NORMAL, Shape(3, 1, 0));
			Assert.Equal(E_MATCHTYPE.NORMAL_LINE, Shape(4, 1, 0));
			Assert.Equal(E_MATCHTYPE.NORMAL_LINE, Shape(1, 4, 0));
			Assert.Equal(E_MATCHTYPE.NORMAL_BOMB, Shape(3, 3, 0));
			Assert.Equal(E_MATCHTYPE.NROMAL_PLANE, Shape(2, 2, 4));
			Assert.Equal(E_MATCHTYPE.NORMAL_WILD, Shape(5, 1, 0));
			// Five in a line outranks the L or T shape that also qualifies for a bomb.
			Assert.Equal(E_MATCHTYPE.NORMAL_WILD, Shape(5, 3, 0));
		}

		// Every kind the board code allocates from level data appears in a shipped level, and MAX_LEVEL is what ships.
		[Fact]
		public void ShippedLevels_CoverEveryKind_AndMaxLevelIsWhatShips()
		{
			var dir = Path.Combine(AppContext.BaseDirectory, "Data", "Levels");
			int count = Directory.GetFiles(dir, "*.json").Length;
			// The \r removal lets a CRLF copy of config.json match too. Config entry 3 must hold
			// the number of level files.
			Assert.Contains("\"id\": 3,\n   \"value\": " + count + "\n", File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "config.json")).Replace("\r", ""));

			var seen = new HashSet<string>();
			for (int gid = 1; gid <= count; gid++) {
				var level = Singleton<JsonManager>.Instance.Load<PacketGameInfo>(gid.ToString());
				Assert.Equal(gid, level.gid);
				// Only the first '^' section of board_data holds the cells.
				var cells = level.board_data.Split('^')[0].Split('-');
				Assert.Equal(108, cells.Length);
				foreach (var token in cells) {
					var cell = new BoardCellData();
					cell.ParseData(token);
					// Unused cells carry no kinds and are not counted.
					if (cell.isNotUsing) continue;
					Assert.NotEqual(E_Tiletype.NONE, cell.tiletype);
					seen.Add("T" + cell.tiletype); seen.Add("Y" + cell.tilelayeredtype); seen.Add("B" + cell.blocktype); seen.Add("L" + cell.blocklayeredtype);
					seen.Add("D" + cell.tileparam.D);
				}
				foreach (var goal in level.clear_condition.Split('-')) seen.Add("goal " + goal[0]);
				// Empty system or mission data joins to "^" or a trailing '^'. RemoveEmptyEntries
				// keeps it from adding anything.
				foreach (var system in (level.system_data + "^" + level.mission_data).Split('^', StringSplitOptions.RemoveEmptyEntries)) seen.Add("system " + system[0]);
			}
			var expected = Enum.GetNames(typeof(E_Tiletype)).Select(n => "T" + n)
				.Concat(Enum.GetNames(typeof(E_TileLayeredType)).Select(n => "Y" + n))
				.Concat(Enum.GetNames(typeof(E_Blocktype)).Except(new[] { "BONUSBOMB", "BIGBONUSBOMB", "TOYBALL" }).Select(n => "B" + n))
				.Concat(Enum.GetNames(typeof(E_BlockLayeredType)).Select(n => "L" + n))
				.Concat(new[] { "D-1", "D1", "D2", "D3", "goal B", "goal L", "goal Y", "goal M", "system B", "system G", "system C" })
				.Where(k => k != "TNONE");
			Assert.Empty(expected.Except(seen));
		}
	}
}
