/*
 * Drives the game through the host program with text scripts, then checks the printed screens, the
 * tracking lines and the saved preferences; a second class calls the unlock rules directly.
 * PackViewTests builds its scripts from the shared constant pieces. run splits the host output at
 * each screen marker, so s[i] holds the i-th printed screen plus whatever the host printed before
 * the next one, and s[0] holds what came before the first. Tests that read saved values create one
 * directory, pass it to each run and then read playerprefs.txt from it. PackViewRuleTests resets
 * the working directory and the unlock manager before every test.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

/// J10-J16, J18, J19 through the host: options, locked tiles, the social, rate and code bonuses,
/// the shop, the buy invitation, the like links and the back key.
public class PackViewTests
{
	/// <summary>
	/// Every script begins with this one-second wait before its first command.
	/// </summary>
	const string c_start = "wait 1\n";
	// The standard page scrolled up, so the bottom rows (tiles 9 and 12) are on the screen.
	const string c_scrollDown = "drag 384 200 384 700\nwait 1\n";
	// Pack 0 level 0 solved in one fold, and level 5 in two; the victory opens 0.75 s after.
	const string c_fold0 = "drag 134 787 525 396\nwait 1\n";
	/// <summary>
	/// The second drag mirrors the first across x 384 (134 and 634, 525 and 243 each sum to 768),
	/// with half a second between the two folds.
	/// </summary>
	const string c_fold5 = "drag 134 787 525 396\nwait 0.5\ndrag 634 787 243 396\nwait 1\n";
	// One level exit each: Menu from level 0 then Continue back to it; Return from level 5 then
	// level 5 again from the level view.
	const string c_menuExit0 = c_fold0 + "tap FoldVictoryMenu\nwait 0.2\ntap PackViewContinue\nwait 0.2\n";
	/// <summary>
	/// Both exits end back inside the same level, so repeat can chain them: five copies play the
	/// level five times in a row.
	/// </summary>
	const string c_returnExit5 = c_fold5 + "tap FoldVictoryReturn\nwait 0.2\ntap LevelViewElement5\nwait 0.2\n";

	/// <summary>
	/// Nothing printed before the first screen command lands in s[0], so a script that prints k
	/// screens yields k + 1 parts.
	/// </summary>
	static string[] run(string script, string dir = null)
	{
		return HostRun.Run(script, dir: dir).Split("--- screen ---");
	}

	/// <summary>
	/// J16 uses five repeats to make five exits before the sixth one, which it checks.
	/// </summary>
	static string repeat(string part, int times)
	{
		return string.Concat(Enumerable.Repeat(part, times));
	}

	/// The screen line of the named object, without its indent.
	static string line(string screen, string name)
	{
		// The trailing space stops the name from matching a longer one that starts with it. First
		// throws if no line matches, which fails the test.
		return screen.Split('\n').Select(l => l.Trim()).First(l => l.StartsWith(name + " "));
	}

	/// <summary>
	/// The assertions match whole lines of the form key, tab, type letter, tab, value, such as
	/// muteMusic\ti\t1.
	/// </summary>
	static string prefs(string dir)
	{
		return File.ReadAllText(Path.Combine(dir, "playerprefs.txt"));
	}

	[Fact]
	public void J10_OptionsTogglesAreSavedAndShownOnEveryScreenHomeAndConfirmClose()
	{
		string dir = HostRun.NewDir();
		// The screens are: s[1] the options after both toggles; s[2] after Confirm; s[3] the level
		// view options; s[4] after Home; s[5] the fold options; s[6] after Confirm; s[7] after the
		// fold screen's Home.
		string[] s = run(c_start + "tap PackViewOptions\ntap PackViewOptionsMusicIcon\ntap PackViewOptionsSoundIcon\nscreen\n"
			+ "tap PackViewOptionsConfirm\nscreen\ntap PackViewElement0Border\nwait 0.5\ntap LevelViewOptions\nscreen\n"
			+ "drag 384 950 LevelViewOptionsHome 2\ntap LevelViewOptionsHome\nwait 0.5\nscreen\ntap PackViewElement0Border\nwait 0.5\ntap LevelViewElement0\nwait 0.5\n"
			+ "tap FoldOptions\nscreen\ntap FoldOptionsConfirm\nscreen\ntap FoldOptions\ntap FoldOptionsHome\nwait 0.5\nscreen\n", dir);
		Assert.Contains("PackViewOptionsMusicIcon <button_music-off_pacr_juf_00>", s[1]);
		Assert.Contains("PackViewOptionsSoundIcon <button_sound-off_pacr_juf_00>", s[1]);
		Assert.Contains("PackViewOptionsMusicText \"Music off\"", s[1]);
		Assert.Contains("PackViewOptionsSoundText \"Sound off\"", s[1]);
		Assert.DoesNotContain("PackViewOptionsRoot", s[2]);
		Assert.Contains("LevelViewOptionsMusicIcon <button_music-off_pacr_juf_00>", s[3]);
		Assert.Contains("PackViewRoot", s[4]);
		Assert.DoesNotContain("LevelViewRoot", s[4]);
		Assert.Contains("FoldOptionsSoundText \"Sound off\"", s[5]);
		Assert.DoesNotContain("FoldOptionsRoot", s[6]);
		Assert.Contains("FoldRoot", s[6]);
		Assert.Contains("PackViewRoot", s[7]);
		Assert.DoesNotContain("FoldRoot", s[7]);
		Assert.Contains("muteMusic\ti\t1", prefs(dir));
		Assert.Contains("muteSFX\ti\t1", prefs(dir));
		// Tracked: opened and closed on the pack view (0), opened on the level view (2) and the fold screen (4).
		string all = string.Concat(s);
		// Matching the trailing newline keeps a screen number such as 0 from matching a longer one
		// that starts with the same digit.
		foreach (string screen in new[] { "open> 0", "close> 0", "open> 2", "open> 4", "close> 4" }) Assert.Contains("GA <sound>:<" + screen + "\n", all);

		// After a restart in the same directory the options still show both off.
		s = run(c_start + "tap PackViewOptions\nscreen\n", dir);
		Assert.Contains("PackViewOptionsMusicIcon <button_music-off_pacr_juf_00>", s[1]);
		Assert.Contains("PackViewOptionsSoundText \"Sound off\"", s[1]);
	}

	[Fact]
	public void J11_LockedTilesAskForThePackBeforeOrAllGoldConfirmCloses()
	{
		// Tile 2's Confirm is followed by no screen. Tile 12 is tapped only after c_scrollDown,
		// and its notice is s[4].
		string[] s = run(c_start + "tap PackViewLocked1Border\nscreen\ntap PackViewNotificationConfirm\nscreen\n"
			+ "tap PackViewLocked2Border\nscreen\ntap PackViewNotificationConfirm\n" + c_scrollDown + "tap PackViewLocked12Border\nscreen\n");
		Assert.Contains("PackViewNotificationContent \"Complete all levels of Snail to unlock this pack.\"", s[1]);
		Assert.DoesNotContain("PackViewNotification", s[2]);
		Assert.Contains("PackViewNotificationContent \"Complete all levels of Butterfly to unlock this pack.\"", s[3]);
		Assert.Contains("PackViewNotificationContent \"Earn three stars in every pack to unlock this bonus pack.\"", s[4]);
		Assert.Contains("PackViewNotificationConfirm <", s[4]);
	}

	[Fact]
	public void J12_FacebookLoginFromTile3SavesTheSocialBonusAndOpensPack3()
	{
		string dir = HostRun.NewDir();
		// The half-second wait lets the login run: loginWithReadPermissions only queues it through
		// FacebookManager.later, and P31Manager.Update runs it in a later frame, raising the
		// session-opened event.
		string[] s = run(c_start + "tap PackViewLocked3Border\nscreen\ntap PackViewNotificationFacebook\nwait 0.5\nscreen\n", dir);
		Assert.Contains("PackViewNotificationContent \"Log in with Facebook to unlock this pack.\\nIt is free!\"", s[1]);
		Assert.Contains("PackViewElement3Border <", s[2]);
		Assert.DoesNotContain("PackViewLocked3Border", s[2]);
		Assert.DoesNotContain("PackViewNotification", s[2]);
		Assert.Contains("UNLOCK_SOCIALBONUS\ti\t1", prefs(dir));
	}

	[Fact]
	public void J13_RateFromTile4OpensTheStorePageAndPack4()
	{
		string dir = HostRun.NewDir();
		// The store URL is printed by the Rate tap, which comes after the first screen, so it
		// lands in s[1].
		string[] s = run(c_start + "tap PackViewLocked4Border\nscreen\ntap PackViewNotificationRate\nwait 0.5\nscreen\n", dir);
		Assert.Contains("PackViewNotificationContent \"Rate the game in the store to unlock this pack.\"", s[1]);
		Assert.Contains("open URL market://details?id=com.nordero.papercraft", s[1]);
		Assert.Contains("PackViewElement4Border <", s[2]);
		Assert.DoesNotContain("PackViewLocked4Border", s[2]);
		Assert.Contains("UNLOCK_RATEBONUS\ti\t1", prefs(dir));
	}

	[Fact]
	public void J14_WrongCodeShowsTheInvalidMessageRightCodeOpensPack5()
	{
		// Cancel closes the notice so that tile 5 is opened afresh before the right code is typed.
		// s[2] still shows the tile locked, with the check label reading Invalid code.
		string[] s = run(c_start + "tap PackViewLocked5Border\nscreen\ntap PackViewNotificationContentSymbol\ntype wrong\n"
			+ "tap PackViewNotificationConfirm\nscreen\ntap PackViewNotificationCancel\ntap PackViewLocked5Border\n"
			+ "tap PackViewNotificationContentSymbol\ntype MorePaper\ntap PackViewNotificationConfirm\nwait 0.5\nscreen\n");
		Assert.Contains("PackViewNotificationContent \"Enter a bonus code to unlock this pack.\"", s[1]);
		Assert.EndsWith("hidden", line(s[1], "PackViewNotificationCheckLabel"));
		Assert.Equal("PackViewNotificationCheckLabel \"Invalid code\"", line(s[2], "PackViewNotificationCheckLabel"));
		Assert.Contains("PackViewLocked5Border", s[2]);
		Assert.Contains("PackViewElement5Border <", s[3]);
		Assert.DoesNotContain("PackViewNotification", s[3]);
	}

	[Fact]
	public void J15_ShopListsTheBundlesABuyGetsTheBillingErrorExitCloses()
	{
		// With blank 1 x 1 art the three bundle frames are taller than the screen: bundle 1's
		// centre lies above it, so the buy taps its visible lower part.
		string[] s = run(c_start + "tap PackViewLocked6Border\nwait 0.2\nscreen\ntap 384 900\nwait 0.5\nscreen\n"
			+ "tap PackViewNotificationConfirm\n" + c_scrollDown + "tap PackViewLocked9Border\nwait 0.2\nscreen\ntap PackViewShopExit\nwait 0.2\nscreen\n");
		// The price indicators are empty because IAP.requestProductData gives every product an
		// empty price.
		foreach (string part in new[] { "BundleHeader1 \"Bundle One\"", "BundleHeader2 \"Bundle Two\"",
			"BundleHeader3 \"Bundles One and Two\"", "PriceIndicator1 \"\"", "PriceIndicator2 \"\"", "PriceIndicator3 \"\"" })
		{
			Assert.Contains("PackViewShop" + part, s[1]);
		}
		// The buy tap comes after the first screen, so its tracking line is in s[1]. The -4
		// follows from IAP failing every unbought purchase.
		Assert.Contains("GA <shop>:<buy_product>:<response> -4", s[1]);
		Assert.DoesNotContain("PackViewShop", s[2]);
		Assert.Contains("PackViewNotificationContent \"Payment is not available. Please check your store settings.\"", s[2]);
		Assert.Contains("PackViewShopExit <", s[3]);
		Assert.DoesNotContain("PackViewShop", s[4]);
		// Tile 9 opens the same shop as tile 6, and Exit leaves tile 6 still locked.
		Assert.Contains("PackViewLocked6Border", s[4]);
	}

	[Fact]
	public void J16_EverySixthExitInvitesCancelPlaysOnReturnGoesToTheLevelViewLinkOpensTheShop()
	{
		// Each block makes five exits and then checks the sixth. In the first, Next on level 0
		// shows the invitation in s[1], and Cancel goes on to the next level in s[2]. In the
		// second, Menu on level 5 followed by Cancel stays on that level in s[3]. In the third,
		// Return shows the invitation's Return button in s[4], and tapping it reaches the level
		// view in s[5]. In the last, the Link opens the shop in s[6].
		string[] s = run(c_start + "tap PackViewContinue\nwait 0.2\n" + repeat(c_menuExit0, 5) + c_fold0 + "tap FoldVictoryNext\nwait 0.2\nscreen\n"
			+ "tap FoldBuyInvitationCancel\nwait 0.2\nscreen\n"
			+ "key Escape\ntap PackViewElement0Border\nwait 0.2\ntap LevelViewElement5\nwait 0.2\n" + repeat(c_returnExit5, 5)
			+ c_fold5 + "tap FoldVictoryMenu\nwait 0.2\ntap FoldBuyInvitationCancel\nwait 0.2\nscreen\n"
			+ repeat(c_returnExit5, 5) + c_fold5 + "tap FoldVictoryReturn\nwait 0.2\nscreen\ntap FoldBuyInvitationReturn\nwait 0.2\nscreen\n"
			+ "tap LevelViewElement5\nwait 0.2\n" + repeat(c_returnExit5, 5) + c_fold5 + "tap FoldVictoryReturn\nwait 0.2\n"
			+ "tap FoldBuyInvitationLink\nwait 0.5\nscreen\n");
		Assert.Contains("FoldBuyInvitationBundle <", s[1]);
		Assert.Contains("FoldBuyInvitationLink <", s[1]);
		Assert.Contains("FoldBuyInvitationCancel <", s[1]);
		Assert.Contains("FoldHeader \"Half\"", s[2]);
		Assert.DoesNotContain("FoldBuyInvitation", s[2]);
		Assert.Contains("FoldHeader \"Small Triangle\"", s[3]);
		Assert.DoesNotContain("FoldBuyInvitation", s[3]);
		Assert.Contains("FoldBuyInvitationReturn <", s[4]);
		Assert.Contains("LevelViewRoot", s[5]);
		Assert.DoesNotContain("FoldRoot", s[5]);
		Assert.Contains("PackViewShopExit <", s[6]);
	}

	[Fact]
	public void J18_LikeButtonsOpenThePages()
	{
		// No screens are needed here, so the raw output is checked. The two URLs appear on
		// consecutive lines, in the order of the taps.
		string output = HostRun.Run(c_start + "tap PackViewFacebookLike\ntap PackViewTwitterLike\n");
		Assert.Contains("open URL https://www.facebook.com/PaperCraftGame\nopen URL https://twitter.com/PaperCraftGame", output);
	}

	[Fact]
	public void J19_EscapeClosesTheTopPopupThenLeavesEachScreen()
	{
		// This script has nine screen commands. Each Escape either closes the top popup (options,
		// notice, shop) or leaves the current screen for the one before it.
		string[] s = run(c_start + "tap PackViewOptions\nkey Escape\nscreen\ntap PackViewLocked1Border\nkey Escape\nscreen\n"
			+ "tap PackViewLocked6Border\nwait 0.2\nscreen\nkey Escape\nwait 0.2\nscreen\n"
			+ "tap PackViewElement0Border\nwait 0.5\ntap LevelViewOptions\nkey Escape\nscreen\nkey Escape\nwait 0.5\nscreen\n"
			+ "tap PackViewElement0Border\nwait 0.5\ntap LevelViewElement0\nwait 0.5\ntap FoldOptions\nkey Escape\nscreen\nkey Escape\nwait 0.5\nscreen\n"
			+ "key Escape\nscreen\n");
		Assert.DoesNotContain("PackViewOptionsRoot", s[1]);
		Assert.DoesNotContain("PackViewNotification", s[2]);
		Assert.Contains("PackViewShopExit", s[3]);
		Assert.DoesNotContain("PackViewShop", s[4]);
		Assert.Contains("LevelViewRoot", s[5]);
		Assert.DoesNotContain("LevelViewOptionsRoot", s[5]);
		Assert.Contains("PackViewRoot", s[6]);
		Assert.Contains("FoldRoot", s[7]);
		Assert.DoesNotContain("FoldOptionsRoot", s[7]);
		// The Escape that leaves the fold screen comes after the seventh screen, so its aborted
		// event for level 0 lands in s[7].
		Assert.Contains("GA <level>:<aborted> 0", s[7]);
		Assert.Contains("PackViewRoot", s[8]);
		Assert.DoesNotContain("FoldRoot", s[8]);
		Assert.EndsWith("quit\n", s[8]);
		// Nine parts means eight screens. The final Escape on the pack view quits before the last
		// screen command can print, and the quit line ends s[8].
		Assert.Equal(9, s.Length);
	}
}

/// Rules called directly: which key opens each pack group, the bonus code's answers and the
/// purchase response codes. PlayerPrefs (playerprefs.txt in the working directory) and the unlock
/// manager are process-wide, so each test runs in a fresh directory with a fresh manager.
[Collection("PlayerPrefs")]
public class PackViewRuleTests
{
	/// <summary>
	/// xUnit builds a new instance for each test, so every Fact starts with its own working
	/// directory and a new unlock manager.
	/// </summary>
	public PackViewRuleTests()
	{
		Directory.SetCurrentDirectory(HostRun.NewDir());
		CUnlockManager.delete();
	}

	static bool[] open(int from, int to)
	{
		// Both ends are included: open(3, 5) asks about packs 3, 4 and 5. Each call goes through
		// fetch, so it reads whichever manager is current.
		return Enumerable.Range(from, to - from + 1).Select(p => CUnlockManager.fetch().checkPackUnlock(p)).ToArray();
	}

	[Fact]
	public void CheckPackUnlockOpensEachGroupByItsOwnKey()
	{
		CUnlockManager unlock = CUnlockManager.fetch();
		// Thirteen entries cover packs 0 to 12. At the start only pack 0 is open.
		Assert.Equal(new[] { true, false, false, false, false, false, false, false, false, false, false, false, false }, open(0, 12));

		// Viral packs 3-5: the social bonus opens 3; 4 and 5 also need progress, or the rate bonus
		// and the bonus code.
		unlock.unlockSocialBonus();
		Assert.Equal(new[] { true, false, false }, open(3, 5));
		unlock.unlockRateBonus();
		Assert.Equal(new[] { true, true, false }, open(3, 5));
		unlock.enterBonusCode("morepaper");
		Assert.Equal(new[] { true, true, true }, open(3, 5));

		// Bundle rows: bundle 1 opens pack 6, bundle 2 pack 9, bundle 3 both; the packs after
		// them also need progress.
		unlock.registerOrderResult(1, 1);
		Assert.Equal(new[] { true, false, false, false, false, false }, open(6, 11));
		// Fetching again after delete gives a manager without bundle 1, so the next check shows
		// bundle 3's effect on its own.
		CUnlockManager.delete();
		unlock = CUnlockManager.fetch();
		unlock.registerOrderResult(3, 1);
		Assert.Equal(new[] { true, false, false, true, false, false }, open(6, 11));
		// Six levels at one star in pack 6 supply the progress that, together with the bundle,
		// opens pack 7.
		for (int level = 0; level < 6; ++level)
		{
			unlock.unlockLevelStars(6, level, StarRating.stars_1);
		}
		Assert.True(unlock.checkPackUnlock(7));

		// Progress packs and the bonus pack open by neither bonuses nor bundles; pack 7's progress
		// does not open it without a bundle.
		Assert.Equal(new[] { false, false }, open(1, 2));
		Assert.False(unlock.checkPackUnlock(12));
		CUnlockManager.delete();
		Assert.False(CUnlockManager.fetch().checkPackUnlock(7));
	}

	[Fact]
	public void EnterBonusCodeAnswersWrongRightAndAlreadyUnlocked()
	{
		CUnlockManager unlock = CUnlockManager.fetch();
		Assert.Equal(-1, unlock.enterBonusCode("lesspaper"));
		Assert.False(unlock.checkBonusCodeStatus());
		Assert.Equal(0, unlock.enterBonusCode("MorePaper"));
		Assert.True(unlock.checkBonusCodeStatus());
		Assert.Equal(1, unlock.enterBonusCode("lesspaper"));
	}

	[Fact]
	public void ProductResponseCodesAndOnlyABoughtOrOwnedBundleCounts()
	{
		CProduct waiting = new CProduct(1, "papercraft.bundle.01", CTrackingManager.Product.Product01);
		Assert.False(waiting.Status);
		// Status stays false until a response is registered; reading Response before then throws.
		Assert.Throws<Exception>(() => waiting.Response);

		// The store stand-in answers unpaid: billing error, nothing bought.
		CProduct refused = CUnlockManager.fetch().orderBundle(1);
		// IAP calls the purchase handler at once, so the order is answered as soon as orderBundle
		// returns.
		Assert.True(refused.Status);
		Assert.Equal(-4, refused.Response);
		Assert.False(CUnlockManager.fetch().checkBundleOrderStatus(1));

		// Each error string goes to a fresh product 2. Connection loss maps to -3 and cancellation
		// to -2; an already-owned item maps to 0 and counts as bought, as the next check shows.
		int[] codes = new[] { "connection lost", "User cancelled", "Item Already Owned" }.Select(error =>
		{
			CProduct product = new CProduct(2, "papercraft.bundle.02", CTrackingManager.Product.Product02);
			product.registerResponse(false, error);
			return product.Response;
		}).ToArray();
		Assert.Equal(new[] { -3, -2, 0 }, codes);
		Assert.True(CUnlockManager.fetch().checkBundleOrderStatus(2));

		CProduct bought = new CProduct(3, "papercraft.bundle.03", CTrackingManager.Product.ProductCombo);
		Assert.False(CUnlockManager.fetch().checkBundleOrderStatus(3));
		// This is the same success call that IAP.purchaseNonconsumableProduct makes for an owned
		// product. It gives Response 1 and makes bundle 3 count.
		bought.registerResponse(true, null);
		Assert.Equal(1, bought.Response);
		Assert.True(CUnlockManager.fetch().checkBundleOrderStatus(3));
	}
}
