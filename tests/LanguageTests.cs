/*
 * Checks CTextManager lookups with German loaded, and the level data read under de-DE. The
 * collection keeps these tests from running alongside other classes that use PlayerPrefs.
 */
using System.Globalization;
using UnityEngine;
using Xunit;

/// J21: texts from the localization file in the system language, English where missing,
/// placeholders filled; the level data read under a comma-decimal locale. Loading the data
/// reads PlayerPrefs.
[Collection("PlayerPrefs")]
public class LanguageTests
{
	[Fact]
	public void MissingLanguageFallsBackToEnglishAndPlaceholdersAreFilled()
	{
		CTextManager texts = CTextManager.fetch();
		texts.load("German");
		// German has no text for this key, so the English one comes back.
		Assert.Equal("Music off", texts.getText("0148_MusicOff"));

		CTextManager.TextRequest request = new CTextManager.TextRequest("0157_PostCompletedLevel1Star");
		request.strPlayername = "Ann";
		request.strLevelName = "Half";
		request.iScorePercent = 80;
		request.eLevelRating = StarRating.stars_1;
		Assert.Equal("Ann folded Half with 80% for 1 star.", texts.getText(request));
		// With no stars the rating placeholder is left empty, leaving "for .".
		request.eLevelRating = StarRating.stars_0;
		Assert.Equal("Ann folded Half with 80% for .", texts.getText(request));

		// A key found in no language yields this error text instead of throwing.
		Assert.Equal("<Error: Could not load text \"0999_None\" in language \"German\">", texts.getText("0999_None"));
	}

	[Fact]
	public void LevelDataKeepsItsDecimalPointsUnderACommaCulture()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		// de-DE writes a comma as decimal separator; the first assert shows the switch took.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			Assert.Equal(",", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
			CTextManager.fetch().load("English");
			CDataManager.fetch().loadGameData();
			CDataManager.fetch().loadLevelData();
		}
		finally
		{
			// Restored in finally, so a failing load cannot leave later tests under de-DE.
			CultureInfo.CurrentCulture = culture;
		}
		// The third point of the first polygon returned for (1, 0) must read as (1, -0.5), its
		// decimal point kept.
		Assert.Equal(new Vector2(1, -0.5f), CDataManager.fetch().getLevelTargetShape(1, 0)[0][2]);
	}
}
