using Xunit;

/// J21: texts from the localization file in the system language, English where missing,
/// placeholders filled.
public class LanguageTests
{
	[Fact]
	public void MissingLanguageFallsBackToEnglishAndPlaceholdersAreFilled()
	{
		CTextManager texts = CTextManager.fetch();
		texts.load("German");
		Assert.Equal("Music off", texts.getText("0148_MusicOff"));

		CTextManager.TextRequest request = new CTextManager.TextRequest("0157_PostCompletedLevel1Star");
		request.strPlayername = "Ann";
		request.strLevelName = "Half";
		request.iScorePercent = 80;
		request.eLevelRating = StarRating.stars_1;
		Assert.Equal("Ann folded Half with 80% for 1 star.", texts.getText(request));

		Assert.Equal("<Error: Could not load text \"0999_None\" in language \"German\">", texts.getText("0999_None"));
	}
}
