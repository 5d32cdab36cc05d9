using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// J2-J9, J20: a level played from the pack view through the host. The fold screen maps level
/// point (x, y) to screen pixel (384 + 249.6 x, 537 + 249.6 y); a release lands the fold half the
/// drag further on (15 world units at most), so each drag below stops short of its drop point.
public class PlayTests
{
	const string c_pack0 = "wait 1\ntap PackViewElement0Border\nwait 1\n";
	// One solution a level of pack 0, three stars each.
	static readonly string[] s_solutions =
	{
		"drag 134 787 525 396\n",
		"drag 384 787 384 441\n",
		"drag 634 787 467 620\n",
		"drag 384 787 384 441\ndrag 634 412 288 412\n",
		"drag 134 787 301 620\ndrag 634 787 467 620\n",
		"drag 134 787 525 396\ndrag 634 787 243 396\n",
	};
	// Swipes on the turn bar, below the folding box: left takes a fold back, right brings it again.
	const string c_undo = "drag FoldTurnbar 184 34\n";
	const string c_redo = "drag FoldTurnbar 584 34\n";

	static string level(int l)
	{
		return c_pack0 + "tap LevelViewElement" + l + "\nwait 1\n";
	}

	/// The printed screens, in order, after a run without exceptions; output holds all it printed.
	static string[] screens(string script, string dir, out string output)
	{
		output = HostRun.Run(script, dir: dir);
		string[] parts = output.Split("--- screen ---");
		for (int i = 1; i < parts.Length; i++) parts[i - 1] = parts[i].Substring(0, parts[i].IndexOf("--- end ---"));
		return parts[..^1];
	}

	static string[] screens(string script, string dir = null)
	{
		string output;
		return screens(script, dir, out output);
	}

	[Fact]
	public void J2_PackTileOpensTheLevelViewOfItsSixLevels()
	{
		string s = screens(c_pack0 + "screen\n")[0];
		Assert.DoesNotContain("PackViewRoot", s);
		for (int l = 0; l < 6; l++)
		{
			Assert.Contains("LevelViewElement" + l + " <level-selection_not-played_pacr_reh_01> [tap]", s);
			Assert.Contains("LevelViewStarScoreRight" + l + " <leveloverview_star-empty_pacr_juf_00>", s);
		}
		Assert.Contains("LevelViewElementLevelLabel3 \"Quarter\"", s);
	}

	[Fact]
	public void J3_GridOverviewAndScrolledOverviewOpenTheLevelUnderThePointer()
	{
		string output;
		string[] s = screens(c_pack0 + "tap LevelViewElement2\nwait 1\nscreen\nkey Escape\nwait 1\n"
			// Pack view: swipe to the overview; level 0_0 then lies at the screen's centre.
			+ "drag 700 500 100 500\nwait 1\ntap 384 494\nwait 1\nscreen\nkey Escape\nwait 1\n"
			// Level view: swipe, scroll up; level 0_3 then lies near the bottom (level 0_1 without the scroll).
			+ "tap PackViewElement0Border\nwait 1\ndrag 700 500 100 500\nwait 1\ndrag 384 200 384 600\nwait 2\ntap 384 102\nwait 1\nscreen\nkey Escape\nwait 1\n"
			// Swipe there and back, then once with the options open, which holds the page: the grid's
			// level 1 box is under the pointer again; a press beside it released on it is no tap.
			+ "tap PackViewElement0Border\nwait 1\ndrag 700 500 100 500\nwait 1\ndrag 100 500 700 500\nwait 1\ntap LevelViewOptions\ndrag 700 500 100 500\nkey Escape\n"
			+ "drag 463 712 473 712 2\nwait 1\ntap 550 712\nwait 1\nscreen\n", null, out output);
		// Tracked: the pack view and pack 0's level view entered, and a level chosen on each page.
		Assert.Contains("GA <menu>:<enter_pack_view>\n", output);
		Assert.Contains("GA <menu>:<enter_level_view> 0\n", output);
		for (int screen = 1; screen <= 3; screen++) Assert.Contains("GA <menu>:<select_level> " + screen + "\n", output);
		Assert.Contains("FoldHeader \"Corner\"", s[0]);
		Assert.Contains("FoldHeader \"Triangle\"", s[1]);
		Assert.Contains("FoldHeader \"Quarter\"", s[2]);
		Assert.Contains("FoldHeader \"Half\"", s[3]);
	}

	[Fact]
	public void J4_ReleasedDragsFoldThePaperAndTheLastFoldOpensTheVictoryAfterThreeQuartersOfASecond()
	{
		string output;
		string[] s = screens(level(3) + "hold 384 787 384 441\nscreen\nrelease\nscreen\nwait 1\nscreen\ndrag 634 412 288 412\nscreen\nwait 0.7\nscreen\nwait 0.1\nscreen\n", null, out output);
		// While held: the preview line across the box and the folded paper; the release commits it.
		Assert.Contains("FoldLine  line 768,536.98 0,536.98", s[0]);
		Assert.Contains("PaperCraft2D mesh -24.38,-21.94 .. 24.38,2.44", s[0]);
		s = s.Skip(1).ToArray();
		Assert.Equal(3, output.Split("GA <action>:<fold> 3").Length);
		Assert.Contains("PaperCraft2D mesh -24.38,-21.94 .. 24.38,2.44", s[0]);
		Assert.Contains("FoldPaperband offset 0.9", s[0]);
		Assert.Contains("sound fold00", output);
		Assert.DoesNotContain("FoldVictory", s[1]);
		Assert.Contains("PaperCraft2D mesh -24.38,-21.94 .. 0,2.44", s[2]);
		Assert.DoesNotContain("FoldVictory", s[3]);
		Assert.Contains("FoldVictoryScore \"Score: 99%\"", s[4]);
	}

	[Fact]
	public void J5_SwipesAcrossTheTurnBarUndoAndRedoTheFold()
	{
		string output;
		string[] s = screens(level(3) + "drag 384 787 384 441\n" + c_undo + "screen\n" + c_redo + "screen\n", null, out output);
		Assert.Contains("PaperCraft2D mesh -24.38,-21.94 .. 24.38,26.81", s[0]);
		Assert.Contains("PaperCraft2D mesh -24.38,-21.94 .. 24.38,2.44", s[1]);
		Assert.Contains("GA <action>:<undo> 3", output);
		Assert.Contains("GA <action>:<redo> 3", output);
	}

	[Fact]
	public void J6_FinishScoresOnlyCommittedFoldsAndResetStartsTheLevelAnew()
	{
		// Fold the bottom half up; then drag from the top edge past the paper, so no fold is made.
		string output;
		string[] s = screens(level(3) + "drag 384 287 384 633\ndrag 384 787 384 100\ntap FoldFinish\nwait 1\nscreen\n"
			+ "tap FoldVictoryReset\nwait 1\nscreen\ndrag 384 787 384 441\ntap FoldResetFolds\nwait 1\nscreen\ntap FoldFinish\nwait 1\nscreen\n", null, out output);
		// The top half against the bottom-left quarter: 1/3 * 2/3, tracked as no star.
		Assert.Contains("FoldVictoryScore \"Score: 22%\"", s[0]);
		Assert.Contains("GA <level>:<completed>:<stars> 0\n", output);
		Assert.Contains("FoldVictoryReset <", s[0]);
		Assert.DoesNotContain("FoldVictory", s[1]);
		Assert.Contains("PaperCraft2D mesh -24.38,-21.94 .. 24.38,26.81", s[1]);
		Assert.Contains("PaperCraft2D mesh -24.38,-21.94 .. 24.38,26.81", s[2]);
		Assert.Contains("FoldVictoryHeader \"Not quite\"", s[3]);
		Assert.Contains("FoldVictoryScore \"Score: 0%\"", s[3]);
		Assert.Contains("FoldVictoryReset <", s[3]);
	}

	[Fact]
	public void J7_VictoryRevealsStarsSavesTheBestAndItsButtonsLeadOn()
	{
		string dir = HostRun.NewDir();
		// Five level exits already made: Return is the sixth, and Replay comes at the invitation's limit.
		File.WriteAllText(Path.Combine(dir, "playerprefs.txt"), "BuyBundleCounter\ti\t5\n");
		string[] s = screens(level(5) + s_solutions[5] + "wait 1\nscreen\nwait 1.2\nscreen\nwait 0.5\nscreen\nwait 0.5\nscreen\n"
			// Pack 1 is still locked, so Return stands in for Next.
			+ "tap FoldVictoryReturn\nwait 1\ntap FoldBuyInvitationReturn\nwait 1\nscreen\ntap LevelViewElement1\nwait 1\n" + s_solutions[1] + "wait 3\n"
			+ "tap FoldVictoryReplay\nwait 1\nscreen\n" + s_solutions[1] + "wait 3\ntap FoldVictoryNext\nwait 1\nscreen\n"
			+ "tap FoldFinish\nwait 3\ntap FoldVictoryMenu\nwait 1\nscreen\n", dir);
		Assert.Contains("FoldVictoryHeader \"Perfect fold!\"", s[0]);
		Assert.Contains("FoldVictoryScore \"Score: 99%\"", s[0]);
		Assert.DoesNotContain("FoldVictoryNext", s[0]);
		string[] stars = { "StarLeft", "StarMiddle", "StarRight" };
		for (int shown = 0; shown <= 3; shown++)
		{
			for (int i = 0; i < 3; i++)
			{
				Assert.Contains("FoldVictory" + stars[i] + (i < shown ? " <winlose_star_pacr_juf_00>" : " <winlose_star-empty_pacr_juf_00>"), s[shown]);
			}
		}
		Assert.Contains("LevelViewStarScoreRight5 <leveloverview_star_pacr_juf_00>", s[4]);
		Assert.Contains("Mini_level_5 mesh", s[4]);
		Assert.Contains("LevelViewElement0 <level-selection_not-played_pacr_reh_01>", s[4]);
		Assert.DoesNotContain("FoldVictory", s[5]);
		Assert.Contains("PaperCraft2D mesh -24.38,-21.94 .. 24.38,26.81", s[5]);
		Assert.Contains("FoldPaperband offset 1\n", s[5]);
		Assert.Contains("FoldHeader \"Corner\"", s[6]);
		Assert.Contains("PackViewTitle <", s[7]);
		string prefs = File.ReadAllText(Path.Combine(dir, "playerprefs.txt"));
		Assert.Matches("ScoreLevel0.5\tf\t99[.]", prefs);
		Assert.Contains("RATING_LVL_0_5\ti\t3", prefs);
	}

	[Fact]
	public void J8_PackZeroWithOneStarSomewhereUnlocksPackOneAtOneStarARestartKeepsItAndTheLastGoldLevelShowsTheBonusPack()
	{
		string dir = HostRun.NewDir();
		// Level 0's corner folded only to (0.5, -0.5): 69%, one star.
		string play = level(0) + "drag 134 787 400 521\nwait 3\n";
		for (int l = 1; l < 6; l++) play += "tap FoldVictoryNext\nwait 1\n" + s_solutions[l] + "wait 3\n";
		string[] s = screens(play + "tap FoldVictoryNext\nwait 1\nscreen\ntap FoldRewardCancel\nwait 1\nscreen\nkey Escape\nwait 1\nscreen\n", dir);
		Assert.Contains("FoldRewardHeader \"New pack unlocked!\"", s[0]);
		Assert.Contains("FoldRewardDescription \"You finished Snail with 1 star. A new pack is waiting for you!\"", s[0]);
		Assert.Contains("FoldHeader \"Strip\"", s[1]);
		Assert.Contains("PackViewElement0Border <packageoverview_lockstate_frame-1-star_pacr_juf_01>", s[2]);
		Assert.Contains("PackViewElement1Border <", s[2]);
		Assert.Contains("PackViewLocked2Border <", s[2]);

		// A restart keeps the stars; three stars on level 0 raise the pack to three.
		s = screens("wait 1\nscreen\n" + c_pack0 + "screen\ntap LevelViewElement0\nwait 1\n" + s_solutions[0] + "wait 3\ntap FoldVictoryNext\nwait 1\nscreen\n"
			+ "tap FoldRewardCancel\nwait 1\nkey Escape\nwait 1\nscreen\n", dir);
		Assert.Contains("PackViewElement0Border <packageoverview_lockstate_frame-1-star_pacr_juf_01>", s[0]);
		Assert.Contains("PackViewElement1Border <", s[0]);
		Assert.Contains("LevelViewStarScoreLeft0 <leveloverview_star_pacr_juf_00>", s[1]);
		Assert.Contains("LevelViewStarScoreMiddle0 <leveloverview_star-empty_pacr_juf_00>", s[1]);
		Assert.Contains("LevelViewStarScoreRight5 <leveloverview_star_pacr_juf_00>", s[1]);
		Assert.Contains("FoldRewardHeader \"Three stars reached!\"", s[2]);
		Assert.Contains("PackViewElement0Border <packageoverview_lockstate_frame-3-star_pacr_juf_01>", s[3]);

		// Every other level of packs 0-11 at three stars: level 0's third star opens pack 12, and the popup shows it.
		dir = HostRun.NewDir();
		File.WriteAllText(Path.Combine(dir, "playerprefs.txt"), string.Concat(Enumerable.Range(1, 71).Select(i => "RATING_LVL_" + i / 6 + "_" + i % 6 + "\ti\t3\n")));
		s = screens(level(0) + s_solutions[0] + "wait 3\ntap FoldVictoryNext\nwait 1\nscreen\n", dir);
		Assert.Contains("FoldRewardPackSymbol <pack-symbol-dark-lion_pacr_00>", s[0]);
		Assert.Contains("FoldRewardName \"Lion\"", s[0]);
	}

	[Fact]
	public void J9_ContinueOpensTheLastPlayedLevelAfterARestart()
	{
		string dir = HostRun.NewDir();
		screens(level(4) + "key Escape\nwait 1\n", dir);
		string[] s = screens("wait 1\ntap PackViewContinue\nwait 1\nscreen\n", dir);
		Assert.Contains("FoldHeader \"Roof\"", s[0]);
	}

	[Fact]
	public void J20_FirstThreeLevelsOfPackZeroShowTheirHint()
	{
		string back = "key Escape\nwait 1\n";
		string[] s = screens(level(0) + "screen\n" + back + level(1) + "screen\n" + back + level(2) + "screen\n" + back + level(3) + "screen\n");
		Assert.Contains("FoldTutorialMessage \"Drag a corner to fold\"", s[0]);
		Assert.Contains("FoldTutorialMessage \"Drag from the edge of the paper and let go to fold it.", s[1]);
		Assert.Contains("FoldTutorialMessage \"Swipe the bar below to undo or redo a fold.", s[2]);
		Assert.DoesNotContain("Tutorial", s[3]);
	}
}

/// CUnlockManager's unlock and rating rules. PlayerPrefs live in playerprefs.txt in the current
/// directory, so each test starts in a fresh one, with a fresh manager.
[Collection("PlayerPrefs")]
public class UnlockRuleTests
{
	public UnlockRuleTests()
	{
		Directory.SetCurrentDirectory(HostRun.NewDir());
		CUnlockManager.delete();
	}

	[Fact]
	public void SixLevelsWithAStarUnlockTheNextPackWhoseRatingIsTheLowestLevelRating()
	{
		CUnlockManager unlocks = CUnlockManager.fetch();
		Assert.True(unlocks.checkPackUnlock(0));
		for (int l = 0; l < 5; l++) unlocks.unlockLevelStars(0, l, StarRating.stars_3);
		Assert.False(unlocks.checkPackUnlock(1));
		Assert.Equal(StarRating.stars_0, unlocks.getPackRating(0));
		unlocks.unlockLevelStars(0, 5, StarRating.stars_1);
		Assert.True(unlocks.checkPackUnlock(1));
		Assert.False(unlocks.checkPackUnlock(2));
		Assert.Equal(StarRating.stars_1, unlocks.getPackRating(0));
		unlocks.unlockLevelStars(0, 5, StarRating.stars_2);
		Assert.Equal(StarRating.stars_2, unlocks.getPackRating(0));
		// A lower rating is kept out unless it overrides.
		unlocks.unlockLevelStars(0, 5, StarRating.stars_1);
		Assert.Equal(StarRating.stars_2, unlocks.getLevelRating(0, 5));
		unlocks.unlockLevelStars(0, 5, StarRating.stars_1, true);
		Assert.Equal(StarRating.stars_1, unlocks.getPackRating(0));
	}

	[Fact]
	public void AGroupsLastPackOpensNothingAndLaterGroupsNeedTheirGate()
	{
		CUnlockManager unlocks = CUnlockManager.fetch();
		for (int l = 0; l < 6; l++) unlocks.unlockLevelStars(2, l, StarRating.stars_3);
		Assert.False(unlocks.checkPackUnlock(3));
		unlocks.unlockSocialBonus();
		Assert.True(unlocks.checkPackUnlock(3));
		Assert.False(unlocks.checkPackUnlock(6));
		unlocks.registerOrderResult(1, 0);
		Assert.True(unlocks.checkPackUnlock(6));
		Assert.False(unlocks.checkPackUnlock(7));
		Assert.False(unlocks.checkPackUnlock(9));
		for (int l = 0; l < 6; l++) unlocks.unlockLevelStars(6, l, StarRating.stars_1);
		Assert.True(unlocks.checkPackUnlock(7));
	}

	[Fact]
	public void BonusPackOpensOnlyWhenPacksZeroToElevenAreAllGold()
	{
		CUnlockManager unlocks = CUnlockManager.fetch();
		for (int p = 0; p < 12; p++)
		{
			for (int l = 0; l < 6; l++) unlocks.unlockLevelStars(p, l, p == 11 && l == 5 ? StarRating.stars_2 : StarRating.stars_3);
		}
		Assert.False(unlocks.checkPackUnlock(12));
		unlocks.unlockLevelStars(11, 5, StarRating.stars_3);
		Assert.True(unlocks.checkPackUnlock(12));
	}
}

/// Edge cases of PaperCraft2D's score, (target / union) x (paper / union).
[Collection("Engine objects")]
public class ScoreEdgeTests
{
	static readonly Vector2[] s_square = { new Vector2(-1, -1), new Vector2(1, -1), new Vector2(1, 1), new Vector2(-1, 1) };
	static readonly Vector2[][] s_leftHalf = { new[] { new Vector2(-1, -1), new Vector2(0, -1), new Vector2(0, 1), new Vector2(-1, 1) } };

	[Fact]
	public void PaperBesideTheTargetScoresBothSharesOfTheirUnion()
	{
		// The right half touches the left-half target only along x = 0: 2/4 * 2/4.
		PaperCraft2D craft = new PaperCraft2D(s_leftHalf, s_square);
		craft.fold(new Vector2(-1, 0), new Vector2(1, 0));
		Assert.Equal(0.25f, craft.Percent, 3);
	}

	[Fact]
	public void PaperInsideTheTargetScoresItsShareOfTheTarget()
	{
		PaperCraft2D craft = new PaperCraft2D(new[] { s_square }, s_square);
		craft.fold(new Vector2(1, 0), new Vector2(-1, 0));
		Assert.Equal(0.5f, craft.Percent, 3);
	}

	[Fact]
	public void UndoAndRedoRescoreTheSheetTheyRestoreAndAClickKeepsTheScore()
	{
		PaperCraft2D craft = new PaperCraft2D(s_leftHalf, s_square);
		craft.fold(new Vector2(1, 0), new Vector2(-1, 0));
		craft.finalizeFold();
		Assert.True(craft.undo());
		Assert.Equal(0.5f, craft.Percent, 3);
		Assert.True(craft.redo());
		Assert.Equal(1f, craft.Percent, 3);
		Assert.False(craft.fold(new Vector2(1, 0), new Vector2(1.05f, 0)));
		Assert.Equal(1f, craft.Percent, 3);
	}
}
