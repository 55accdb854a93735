using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
	// The obstacles of levels 2-12, each by its own rule, read off the board with `look` before and after a move.
	// The boards are 7x7: cell (c,r) is at screen (-189+70c, -350+70r), row 8 the top. Runs repeat exactly.
	public class ObstacleTests
	{
		// The looks of a run of level gid, from the player's first turn.
		static string[] Play(int gid, params string[] commands)
		{
			var save = Boot.Copy(Boot.Lobby.Value);
			var prefs = Path.Combine(save, "playerprefs.json");
			// The gid sits inside a JSON string in the prefs, so its quotes are backslash-escaped.
			// The pattern matches \"gid\":N, and every match is rewritten.
			File.WriteAllText(prefs, Regex.Replace(File.ReadAllText(prefs), "\\\\\"gid\\\\\":\\d+", "\\\"gid\\\":" + gid));
			// The two btnNext clicks close the tutorial pages, so the board takes input.
			var start = new[] { "run 8", "click goPlay", "run 6", "click playBtn", "run 2", "click buttonPlay", "run 8", "click btnNext", "click btnNext", "run 3" };
			var output = Boot.Play(save, start.Concat(commands).ToArray());
			return Boot.Looks(output);
		}

		/// <summary>
		/// Cell to screen: X(0) = -189 and X(6) = 231, Y(2) = -210 and Y(8) = 210. Rows 2-8 make up
		/// the board.
		/// </summary>
		static int X(int c) => -189 + 70 * c;
		static int Y(int r) => -350 + 70 * r;
		/// <summary>
		/// The 5 s lets the matches, falls and obstacle turns settle before the look.
		/// </summary>
		static string[] Swap(int c, int r, int c2, int r2) => new[] { $"press {X(c)} {Y(r)}", $"move {X(c2)} {Y(r2)}", $"release {X(c2)} {Y(r2)}", "run 5", "look" };
		/// <summary>
		/// Two taps on one cell fire the special there, and the 6 s covers its line and the refill.
		/// </summary>
		static string[] DoubleTap(int c, int r) => new[] { $"press {X(c)} {Y(r)}", $"release {X(c)} {Y(r)}", $"press {X(c)} {Y(r)}", $"release {X(c)} {Y(r)}", "run 6", "look" };

		// What lies on each cell: the tile layers and blocks, a normal block by its colour, others as NAME:animation.
		static Dictionary<(int, int), string> Board(string look)
		{
			var board = new Dictionary<(int, int), string>();
			// Only the part between the two containers is read. If either marker is missing,
			// IndexOf gives -1 and Substring throws.
			var from = look.IndexOf("TILE_CONTAINER", StringComparison.Ordinal);
			var part = look.Substring(from, look.IndexOf("OUTEREFFECT_CONTAINER", StringComparison.Ordinal) - from);
			foreach (Match m in Regex.Matches(part, @"(\w+)\(Clone\) @\((-?\d+),(-?\d+)\) (?:spine|anim)=(\w+)(?: skin=block_(\w+))?")) {
				if (m.Groups[4].Value.StartsWith("BGTILE") || m.Groups[4].Value == "HIGHLIGHTTILE") continue;
				int x = int.Parse(m.Groups[2].Value) + 189, y = int.Parse(m.Groups[3].Value) + 350;
				// Pieces off the 70-unit grid are skipped. For example, the big plate at (-84,105)
				// gives x = 105, and 105 % 70 = 35. Tests check such pieces in the raw look.
				if (x % 70 != 0 || y % 70 != 0) continue;
				var what = m.Groups[1].Value == "NORMAL_SPINE" ? m.Groups[5].Value : m.Groups[1].Value + ":" + m.Groups[4].Value;
				var key = (x / 70, y / 70);
				// The layers on one cell are joined with '+' in ordinal order, so the text does
				// not depend on the order of the look. Upper-case obstacle names sort before the
				// lower-case colour, e.g. "ICE:ICEIDLE_2+yellow".
				board[key] = board.TryGetValue(key, out var had) ? string.Join("+", had.Split('+').Append(what).OrderBy(w => w, StringComparer.Ordinal)) : what;
			}
			return board;
		}

		/// <summary>
		/// An empty cell gives "".
		/// </summary>
		static string At(string look, int c, int r) => Board(look).TryGetValue((c, r), out var v) ? v : "";
		/// <summary>
		/// This counts cells, not pieces, so a cell holding the name twice still counts once.
		/// </summary>
		static int Count(string look, string what) => Board(look).Values.Count(v => v.Contains(what));
		// The goals left, in order: the count, or "done" where the check shows.
		static string Goals(string look) => string.Join(",", Regex.Matches(look, "ClearCondition\\(Clone\\)\\s+(?:textCount \"(-?\\d+)\"|iconCheck)")
			.Select(m => m.Groups[1].Success ? m.Groups[1].Value : "done"));

		[Fact]
		public void IceRopeAndSlimeLayers_LoseALayerWhenHit_TheBlockUnderStays()
		{
			// level 2: the vertical line at (5,6) hits the 2-layer ice on (5,4); the iced block falls with its ice;
			// then a match through it takes the last layer, the block stays and the ice goal counts down
			var looks = Play(2, new[] { "look" }.Concat(DoubleTap(5, 6)).Concat(Swap(2, 2, 3, 2)).ToArray());
			Assert.Equal("ICE:ICEIDLE_2+yellow", At(looks[0], 5, 4));
			Assert.Equal("7", Goals(looks[0]));
			Assert.Equal("ICE:ICEIDLE_1+yellow", At(looks[1], 5, 2));
			Assert.DoesNotContain("ICE", At(looks[1], 5, 4));
			Assert.Equal("7", Goals(looks[1]));
			Assert.Equal("yellow", At(looks[2], 5, 2));
			Assert.Equal("6", Goals(looks[2]));

			// level 5: a match next to two slimes pops them (slime counts by its neighbours), the roped block in the
			// match keeps its place and loses the rope
			looks = Play(5, new[] { "look" }.Concat(Swap(5, 4, 5, 5)).ToArray());
			Assert.Equal("ROPE:ROPEIDLE_1+yellow", At(looks[0], 3, 5));
			Assert.Equal("4,3", Goals(looks[0]));
			Assert.Equal("yellow", At(looks[1], 3, 5));
			Assert.Equal(2, Count(looks[1], "JELLY:JELLYIDLE"));
			Assert.Equal(2, Count(looks[1], "ROPE:ROPEIDLE"));
			Assert.Equal("2,2", Goals(looks[1]));
		}

		[Fact]
		public void BoxesWoodAndShields_BreakByTheMatchesBesideThem()
		{
			// level 4: red three on row 6 between the boxes (the 2-layer one is hit again by a cascade); the wood beside
			// the next match breaks, the other wood, not beside it, stays; the shields beside the matches break
			var looks = Play(4, new[] { "look" }.Concat(Swap(2, 6, 2, 7)).Concat(Swap(5, 5, 5, 6)).ToArray());
			Assert.Equal("JELLY:JELLYRINGIDLE_2", At(looks[0], 1, 6));
			Assert.Equal("JELLY:JELLYRINGIDLE_1", At(looks[0], 5, 6));
			Assert.Equal("CUSION:CUSIONIDLE_1", At(looks[0], 3, 5));
			Assert.Equal("2,2", Goals(looks[0]));
			Assert.Equal(0, Count(looks[1], "JELLY"));
			Assert.DoesNotContain("CUSION", At(looks[1], 3, 5));
			Assert.Equal("done,2", Goals(looks[1]));
			Assert.Equal("WOODBOX:WOODBOXIDLE_1", At(looks[1], 6, 5));
			Assert.DoesNotContain("WOODBOX", At(looks[2], 6, 5));
			Assert.Equal("WOODBOX:WOODBOXIDLE_2", At(looks[2], 0, 5));
			Assert.DoesNotContain("CUSION", At(looks[2], 4, 3));
			Assert.Equal("done,1", Goals(looks[2]));
		}

		[Fact]
		public void Bubbles_SpreadInATurnNoneIsHit_Trucks_DriveOnePerHit_AndAreCollectedAtTheEnd()
		{
			// level 6: the truck at (6,5) faces the edge and is collected when hit; the bubbles, not hit, spread;
			// then a match beside the bubble at (6,3) pops it and none spreads; then the truck at (1,7) is hit once
			var looks = Play(6, new[] { "look" }.Concat(Swap(2, 5, 3, 5)).Concat(Swap(5, 4, 6, 4)).Concat(Swap(0, 6, 1, 6)).ToArray());
			Assert.Equal("TRUCK:TRUCKLEFTIDLE", At(looks[0], 6, 5));
			Assert.Equal("TRUCK:TRUCKDOWNIDLE", At(looks[0], 1, 7));
			Assert.Equal(2, Count(looks[0], "SAND"));
			Assert.Equal("2,2", Goals(looks[0]));

			Assert.DoesNotContain("TRUCK", At(looks[1], 6, 5));
			Assert.Equal(3, Count(looks[1], "SAND"));
			Assert.Equal("3,1", Goals(looks[1]));

			Assert.DoesNotContain("SAND", At(looks[2], 6, 3));
			Assert.Equal(2, Count(looks[2], "SAND"));
			Assert.Equal("2,1", Goals(looks[2]));

			Assert.Equal("TRUCK:TRUCKDOWNIDLE", At(looks[3], 1, 6));
			// Only lower-case letters means a plain block now lies on (1,7), after the truck moved
			// down a row.
			Assert.Matches("^[a-z]+$", At(looks[3], 1, 7));
			Assert.Equal(3, Count(looks[3], "SAND"));
		}

		[Fact]
		public void BigPlate_LosesOnePerHit_Gamcho_ReleasesItsGroup()
		{
			// level 7: magenta three down column 3, beside the 3-layer plate (two cells) and a gamcho of group 1,
			// which pops and releases the other gamcho of its group
			var looks = Play(7, new[] { "look" }.Concat(Swap(2, 8, 3, 8)).ToArray());
			Assert.Contains("BIGPLATE(Clone) @(-84,105) spine=IDLE_3", looks[0]);
			Assert.Equal("GAMCHO:IDLE_1", At(looks[0], 4, 7));
			Assert.Equal("GAMCHO:IDLE_1", At(looks[0], 6, 6));
			Assert.Equal("3,1", Goals(looks[0]));
			Assert.Contains("BIGPLATE(Clone) @(-84,105) spine=IDLE_1", looks[1]);
			Assert.Equal(0, Count(looks[1], "GAMCHO"));
			// each hit on the plate counts; the gamcho group counts once, by the one that was hit
			Assert.Equal("1,done", Goals(looks[1]));
		}

		[Fact]
		public void BringDown_FallsToTheBottomAndIsCollected_ItsGeneratorMakesTheNext()
		{
			// level 8: the vertical line above it clears column 1; the bring-down, not poppable, falls to the bottom
			var looks = Play(8, new[] { "look" }.Concat(DoubleTap(1, 4)).Concat(Swap(3, 4, 3, 5)).ToArray());
			Assert.StartsWith("BRINGDOWN:BRINGDOWN_", At(looks[0], 1, 3));
			Assert.Equal("2", Goals(looks[0]));
			Assert.Equal(0, Count(looks[1], "BRINGDOWN:BRINGDOWN_"));
			Assert.Equal("1", Goals(looks[1]));
			// a refill of column 3 passes its generator, which makes the next one
			Assert.StartsWith("BRINGDOWN:BRINGDOWN_", At(looks[2], 3, 6));
		}

		[Fact]
		public void Belts_MoveTheirBlocksEachTurn_Carpet_SpreadsOverTheMatchesItIsIn()
		{
			var looks = Play(9, new[] { "look" }.Concat(Swap(4, 7, 5, 7)).Concat(Swap(2, 2, 2, 3)).ToArray());
			// the closed belt from (1,6) right, down, left and up: each block one cell on
			var path = new[] { (1, 6), (2, 6), (3, 6), (4, 6), (5, 6), (5, 5), (5, 4), (4, 4), (3, 4), (2, 4), (1, 4), (1, 5) };
			for (int i = 0; i < path.Length; i++) {
				var (c, r) = path[i];
				// The modulo closes the loop, so the last cell, (1,5), feeds (1,6).
				var (c2, r2) = path[(i + 1) % path.Length];
				// The block is the last part, because a colour sorts after any upper-case belt or
				// tile name.
				Assert.Equal(At(looks[0], c, r).Split('+').Last(), At(looks[1], c2, r2).Split('+').Last());
			}
			// carpet goal: every normal tile; the match through the carpet at (2,2) lays it on the whole match
			Assert.Equal("47", Goals(looks[0]));
			Assert.Equal("47", Goals(looks[1]));
			Assert.DoesNotContain("CARPET", At(looks[1], 1, 2));
			foreach (var c in new[] { 1, 2, 3 }) Assert.Contains("CARPET:CARPETIDLE", At(looks[2], c, 2));
			// The carpet spread onto at least two more cells of the match, taking the goal from 47
			// to 45 or less.
			Assert.True(int.Parse(Goals(looks[2])) <= 45);
		}

		[Fact]
		public void Grass_GoesWithTheBlockOnIt_AGoldBarIsCollectedWhenUncovered()
		{
			// level 11: the 2x2 gold bar on cells (1..2, 6..7) lies under grass
			var looks = Play(11, new[] { "look" }.Concat(Swap(1, 7, 1, 8)).Concat(Swap(3, 6, 4, 6)).Concat(Swap(3, 7, 3, 8)).ToArray());
			Assert.Equal(8, Count(looks[0], "HIDDEN:HIDDENTILEIDLE_1"));
			// The 2x2 bar sits between cells, off the grid, so Board skips it and the raw look is
			// checked instead.
			Assert.Contains("HIDDEN(Clone) @(-84,105) spine=HIDDENIDLE_2X2", looks[0]);
			Assert.Equal("2", Goals(looks[0]));
			Assert.DoesNotContain("HIDDEN", At(looks[1], 1, 7));
			Assert.DoesNotContain("HIDDEN", At(looks[1], 1, 6));
			Assert.Contains("HIDDEN", At(looks[1], 2, 7));
			Assert.Contains("HIDDEN(Clone) @(-84,105) spine=HIDDENIDLE_2X2", looks[1]);
			Assert.Equal("2", Goals(looks[1]));
			Assert.Equal(5, Count(looks[2], "HIDDEN:HIDDENTILEIDLE_1"));
			Assert.Equal("2", Goals(looks[2]));
			// the last grass on it goes: the bar is collected, the other stays
			Assert.Equal(4, Count(looks[3], "HIDDEN:HIDDENTILEIDLE_1"));
			Assert.DoesNotContain("HIDDEN(Clone) @(-84,105)", looks[3]);
			Assert.Contains("HIDDEN(Clone) @(196,105) spine=HIDDENIDLE_2X2", looks[3]);
			Assert.Equal("1", Goals(looks[3]));
		}

		[Fact]
		public void GravityDirections_AndPipes_RouteTheFalls_GeneratorsProduceTheirBlocks()
		{
			// level 10: row 2 of columns 0-3 falls west, fed by column 3, which falls through the pipe at (3,5);
			// columns 5-6 fall up from their generators at the bottom
			var looks = Play(10, new[] { "look" }.Concat(Swap(2, 2, 3, 2)).Concat(Swap(4, 4, 5, 4)).ToArray());
			Assert.Equal("red", At(looks[0], 3, 2));
			Assert.Contains("PIPE(Clone) @(21,0) spine=PIPE_1", looks[0]);
			// the magenta swapped into (3,2) runs west to the end of the row
			Assert.Equal("magenta", At(looks[1], 0, 2));
			// Rows 2-8 of column 5, so column5[i] is row i + 2.
			var column5 = Enumerable.Range(2, 7).Select(r => At(looks[1], 5, r)).ToArray();
			// Column 5 falls up: row 6 gets what was in row 3, row 5 what was in row 2, and rows 7
			// and 8 keep theirs.
			Assert.Equal(new[] { column5[1], column5[0], column5[5], column5[6] }, new[] { At(looks[2], 5, 6), At(looks[2], 5, 5), At(looks[2], 5, 7), At(looks[2], 5, 8) });

			// a match under the pipe: the block above it comes through
			looks = Play(10, new[] { "look" }.Concat(Swap(3, 3, 3, 4)).ToArray());
			Assert.Equal(At(looks[0], 3, 6), At(looks[1], 3, 4));
			Assert.Equal(At(looks[0], 3, 7), At(looks[1], 3, 6));

			// level 17: row 2 falls east, fed by column 0; the magenta swapped into (3,2) runs east to the end of the row
			looks = Play(17, new[] { "look" }.Concat(Swap(4, 2, 3, 2)).ToArray());
			Assert.Equal("magenta", At(looks[0], 4, 2));
			Assert.Equal("magenta", At(looks[1], 6, 2));
			Assert.Equal(At(looks[0], 0, 2), At(looks[1], 3, 2));

			// level 12: the generator on top of column 3 makes iced blocks (3 layers) and reds
			looks = Play(12, Swap(2, 4, 3, 4));
			// The iced block can land anywhere in column 3 after the refill, so the whole column
			// is searched.
			Assert.Contains(Enumerable.Range(2, 7).Select(r => At(looks[0], 3, r)), v => Regex.IsMatch(v, "ICE:ICE[A-Z]+_3"));
			Assert.Equal("red", At(looks[0], 3, 8));
		}
	}
}
