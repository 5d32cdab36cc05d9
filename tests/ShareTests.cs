using System;
using System.IO;
using UnityEngine;
using Xunit;

/// J17: share from the victory and reward popups through the host. Sign-in succeeds as the local
/// user; each post is printed, then its result is tracked (GA network 0 = Facebook, 1 = Twitter).
/// The trackers' own test reads and writes PlayerPrefs in a fresh directory.
[Collection("PlayerPrefs")]
public class ShareTests
{
	const string c_level0 = "wait 1\ntap PackViewElement0Border\nwait 1\ntap LevelViewElement0\nwait 1\ndrag 134 787 525 396\nwait 3\n";
	// Levels 1-5 of pack 0 after level 0, one star or more each: pack 1 unlocks, Next opens the reward.
	const string c_restOfPack0 = "tap FoldVictoryNext\nwait 1\ndrag 384 787 384 454\nwait 3\n"
		+ "tap FoldVictoryNext\nwait 1\ndrag 634 787 467 620\nwait 3\n"
		+ "tap FoldVictoryNext\nwait 1\ndrag 384 787 384 454\nwait 0.5\ndrag 634 412 301 412\nwait 3\n"
		+ "tap FoldVictoryNext\nwait 1\ndrag 134 787 301 620\nwait 0.5\ndrag 634 787 467 620\nwait 3\n"
		+ "tap FoldVictoryNext\nwait 1\ndrag 134 787 525 396\nwait 0.5\ndrag 634 787 250 404\nwait 3\n"
		+ "tap FoldVictoryNext\nwait 1\n";
	static readonly string s_user = Environment.UserName;

	static int count(string text, string part)
	{
		return text.Split(part).Length - 1;
	}

	[Fact]
	public void VictoryFacebookLogsInThenPostsTheLevelResult()
	{
		string output = HostRun.Run(c_level0 + "tap FoldVictoryFacebook\nwait 1\ntap FoldVictoryFacebook\nwait 1\n");
		Assert.Equal(2, count(output, "Facebook post: link=https://play.google.com/store/apps/details?id=com.example.papercraft, name=PaperCraft, caption=3 stars, description=" + s_user + " folded Triangle perfectly: 99% for 3 stars!"));
		Assert.Equal(2, count(output, "GA <social_post>:<network> 0\nGA <social_post>:<response> 0"));
	}

	[Fact]
	public void VictoryTwitterShowsThePostPopupConfirmPostsDeclineCloses()
	{
		string message = s_user + " folded Triangle perfectly: 99% for 3 stars!";
		string output = HostRun.Run(c_level0 + "tap FoldVictoryTwitter\nwait 1\nscreen\ntap FoldTwitterPostConfirm\nwait 1\n"
			+ "tap FoldVictoryTwitter\nwait 1\ntap FoldTwitterPostDecline\nwait 1\nscreen\n");
		string[] screens = output.Split("--- screen ---");
		Assert.Contains("FoldTwitterPostContent \"" + message + "\"", screens[1]);
		Assert.DoesNotContain("FoldTwitterPost", screens[2]);
		Assert.Equal(1, count(output, "Twitter post: PaperCraft: " + message));
		Assert.Equal(1, count(output, "GA <social_post>:<network> 1\nGA <social_post>:<response> 0"));
	}

	[Fact]
	public void RewardPopupSharesThePackMessage()
	{
		// Level 0 at 85%, two stars, and the last level at three: the pack has two stars.
		string output = HostRun.Run(c_level0.Replace("525 396", "480 440") + c_restOfPack0 + "screen\ntap FoldRewardRatingTwitter\nwait 1\ntap FoldTwitterPostConfirm\nwait 1\n"
			+ "tap FoldRewardRatingFacebook\nwait 1\n");
		Assert.Contains("FoldRewardHeader \"New pack unlocked!\"", output);
		Assert.Contains("Twitter post: PaperCraft: " + s_user + " finished the Snail pack with 2 stars! [image http://example.com/icons/pack00_2star.png]", output);
		Assert.Contains("GA <social_post>:<network> 1\nGA <social_post>:<response> 0", output);
		Assert.Contains("caption=2 stars, description=" + s_user + " finished the Snail pack with 2 stars!, picture=http://example.com/icons/pack00_2star.png", output);
		Assert.Contains("GA <social_post>:<network> 0\nGA <social_post>:<response> 0", output);
	}

	[Fact]
	public void TrackersHearSignInsUntilTheirObjectIsDestroyed()
	{
		Directory.SetCurrentDirectory(HostRun.NewDir());
		CFacebookTracker[] facebook = { new GameObject().AddComponent<CFacebookTracker>(), new GameObject().AddComponent<CFacebookTracker>() };
		CTwitterTracker[] twitter = { new GameObject().AddComponent<CTwitterTracker>(), new GameObject().AddComponent<CTwitterTracker>() };
		UnityEngine.Object.Destroy(facebook[0].gameObject);
		UnityEngine.Object.Destroy(twitter[0].gameObject);
		EngineLoop.Step();
		FacebookCombo.loginWithReadPermissions(new[] { "public_profile" });
		TwitterCombo.showLoginDialog();
		for (int i = 0; i < 4; i++) EngineLoop.Step();
		Assert.Equal(new[] { false, true }, Array.ConvertAll(facebook, t => t.LastLoginSucceeded));
		Assert.Equal(new[] { false, true }, Array.ConvertAll(twitter, t => t.LastLoginSucceeded));
	}
}

/// The PlayerPrefs tests run alone: besides the working directory, the trackers' test runs the
/// engine loop, which the "Engine objects" tests would otherwise change under it.
[CollectionDefinition("PlayerPrefs", DisableParallelization = true)]
public class PlayerPrefsCollection
{
}
