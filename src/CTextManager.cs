using System;
using UnityEngine;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A management class for internationalization of text contents. 
/// Searches for XML database files containing output strings and selects the appropriate one according to the language identifier.
/// Prints key contents if no resource can be found for the given translations.
/// </summary>
public class CTextManager
{
	/// <summary>
	/// Encapsules text output requests for the CTextManager.
	/// </summary>
	public struct TextRequest
	{
		private string strID;
		
		public string strPlayername;
		public int iLevel;
		public string strLevelName;
		public int iPack;
		public string strPackName;
		public int iScorePercent;
		public StarRating eLevelRating;
		public StarRating ePackRating;

		/// <summary>
		/// Initializes a new request with the given ID.
		/// All members may be populated by constant or additional
		/// to fit any occurring placeholder in the reference string.
		/// IDs are crossreferenced with the database; if the ID is not found, or
		/// the translation is not available, the raw ID string is printed instead.
		/// </summary>
		/// <param name="ID">ID.</param>
		public TextRequest(string ID)
		{
			strID = ID;
			strPlayername = null;
			// -1 marks an unset level or pack number; it is printed as is if the text still has
			// the placeholder.
			iLevel = -1;
			strLevelName = null;
			iPack = -1;
			strPackName = null;
			iScorePercent = 0;
			eLevelRating = StarRating.none;
			ePackRating = StarRating.none;
		}
		
		public string ID
		{
			get{ return strID; }
		}
	}

    /// <summary>
    /// Search path for language XML files.
    /// </summary>
    private const string c_strPath = "Localization/";
	/// <summary>
	/// Active XML text element/text element.
	/// </summary>
	private const string c_strTextNode = "text";
	/// <summary>
	/// Mandatory text element attribute for ID cross-referencing.
	/// </summary>
	private const string c_strAttID = "id";
	/// <summary>
	/// Text node for localized language translation (must match C# language enum, like at apple-store item listing, etc.. )
	/// </summary>
	private const string c_strAttLoca = "txt";
	/// <summary>
	/// Read-only script constant containing the configurable default output.
	/// </summary>
	private const string c_strError = "<Error: Could not load text \"%id\" in language \"%lang\">";
	
	/// <summary>
	/// Generic placeholder to be filled with a package's numerical value.
	/// </summary>
	private const string c_strTagPack = "[PACKAGE]";
	/// <summary>
	/// Generic placeholder to be filled with a package's string name.
	/// </summary>
	private const string c_strTagPackName = "[PACKAGE NAME]";
	/// <summary>
	/// Generic placeholder to be filled with the package's string representation of the player's star rating.
	/// </summary>
	private const string c_strTagPackRating = "[PACKAGE STAR RATING]";
	/// <summary>
	/// Generic placeholder to be filled with a level's numerical value.
	/// </summary>
	private const string c_strTagLevel = "[LEVEL]";
	/// <summary>
	/// Generic placeholder to be filled with a level's name.
	/// </summary>
	private const string c_strTagLevelName = "[LEVEL NAME]";
	/// <summary>
	/// Generic placeholder to be filled with the level's string representation of the player's star rating.
	/// </summary>
	private const string c_strTagLevelRating = "[LEVEL STAR RATING]";
	/// <summary>
	/// Generic placeholder to be filled with the player's current score percentage.
	/// </summary>
	private const string c_strTagPercentage = "[Score percentage]";
	/// <summary>
	/// Generic place holder to be replaced with the player's Twitter/Facebook username.
	/// </summary>
	private const string c_strTagName =	"[FACEBOOK NAME]";

	/// <summary>
	/// String representation of number of stars.
	/// </summary>
	private const string c_strLevelNoStar = "";
	/// <summary>
	/// String representation of number of stars.
	/// </summary>
	private const string c_strLevelOneStar = "0151_LevelOneStar";
	/// <summary>
	/// String representation of number of stars.
	/// </summary>
	private const string c_strLevelTwoStars = "0152_LevelTwoStars";
	/// <summary>
	/// String representation of number of stars.
	/// </summary>
	private const string c_strLevelThreeStars = "0153_LevelThreeStars";
	/// <summary>
	/// String representation of number of stars.
	/// </summary>
	private const string c_strPackNoStar = "";
	/// <summary>
	/// String representation of number of stars.
	/// </summary>
	private const string c_strPackOneStar = "0151_LevelOneStar";
	/// <summary>
	/// String representation of number of stars.
	/// </summary>
	private const string c_strPackTwoStars = "0152_LevelTwoStars";
	/// <summary>
	/// String representation of number of stars.
	/// </summary>
	private const string c_strPackThreeStars = "0153_LevelThreeStars";
	
	
    private Dictionary<string, string> m_dictTexts;  // dictionary containing all texts
    private string m_strLanguageID;

    // singleton design pattern
    private CTextManager() {}
    private static CTextManager s_cInstance = null;
    public static CTextManager fetch()
    {
        if (s_cInstance == null)
        {
            s_cInstance = new CTextManager();
        }
        return s_cInstance;
    }
    #region security
    public void load(string languageID)
    {
        m_strLanguageID = languageID;
        m_dictTexts = new Dictionary<string, string>();
        TextAsset asset;
        try
        {
            // Only the first text asset found under Localization/ is read; with no asset the
            // dictionary stays empty, so every lookup returns the error string.
            asset = Resources.LoadAll<TextAsset>(c_strPath)[0];
        }
        catch (IndexOutOfRangeException)
        {
            return;
        }
        XDocument xDoc = XDocument.Parse(asset.text); //Timeconsuming!
        var descendants = xDoc.Descendants(c_strTextNode).ToList();
        for (int i = 0; i < descendants.Count; i++)
        {
            XElement languageElement;
            // Enumerables have to be 'if'-cast, since localized versions MAY be omitted and then default to english
            var languageElements = descendants[i].Descendants(languageID);
            try
            {
                // When several elements match, the last one wins.
                languageElement = languageElements.Last();
            }
            catch (InvalidOperationException) // if no localized version was found, default to english
            {
                languageElements = descendants[i].Descendants("English");
                // If the English element is missing too, Last throws InvalidOperationException and
                // load stops with texts only partly filled in.
                languageElement = languageElements.Last();
            }
            var val = languageElement.Attribute(c_strAttLoca);
            if (val != null)
            {
                // A text node without an id attribute throws here; a duplicate id replaces the
                // earlier text.
                m_dictTexts[descendants[i].Attribute(c_strAttID).Value] = val.Value;
            }
        }
    }
    #endregion
    // Process the text request according to parameters, add correct line breaks,
    // escape characters, prefixes, star ratings and replace tags.
    public string getText(TextRequest request)
    {
        #region construction
        string strOutput;
            try
        {
			strOutput = m_dictTexts[request.ID];
            // Replace throws ArgumentNullException when its first argument is longer than empty
            // and the search text is found, so null fields are only safe when their tag is absent.
            strOutput = strOutput.Replace(c_strTagName, request.strPlayername);
            strOutput = strOutput.Replace(c_strTagPercentage, "" + request.iScorePercent);
            strOutput = strOutput.Replace(c_strTagLevel, "" + request.iLevel);
            // [LEVEL] is replaced before [LEVEL NAME]; they do not overlap because the closing
            // bracket follows LEVEL directly.
            strOutput = strOutput.Replace(c_strTagLevelName, request.strLevelName);
            strOutput = strOutput.Replace(c_strTagPack, "" + request.iPack);
            strOutput = strOutput.Replace(c_strTagPackName, request.strPackName);
            strOutput = strOutput.Replace("[br]", "\n");

            switch (request.eLevelRating)
            {
                case StarRating.stars_0:
                    // No stars has no text to look up; the tag gives way to the empty string.
                    strOutput = strOutput.Replace(c_strTagLevelRating, c_strLevelNoStar);
                break;
            case StarRating.stars_1:
                    strOutput = strOutput.Replace(c_strTagLevelRating, getText(c_strLevelOneStar));
                break;
            case StarRating.stars_2:
                    strOutput = strOutput.Replace(c_strTagLevelRating, getText(c_strLevelTwoStars));
                break;
            case StarRating.stars_3:
                    strOutput = strOutput.Replace(c_strTagLevelRating, getText(c_strLevelThreeStars));
                break;
            default:
                break;
            }

            switch (request.ePackRating)
            {
                case StarRating.stars_0:
                    strOutput = strOutput.Replace(c_strTagPackRating, c_strPackNoStar);
                    break;
                case StarRating.stars_1:
                    strOutput = strOutput.Replace(c_strTagPackRating, getText(c_strPackOneStar));
                    break;
                case StarRating.stars_2:
                    strOutput = strOutput.Replace(c_strTagPackRating, getText(c_strPackTwoStars));
                    break;
                case StarRating.stars_3:
                    strOutput = strOutput.Replace(c_strTagPackRating, getText(c_strPackThreeStars));
                    break;
                default:
                    break;
            }
        }
        catch (KeyNotFoundException) // if the text cant be found, replace ID and language, then return the generic error string.
        {
            strOutput = c_strError;
            strOutput = strOutput.Replace("%id", request.ID);
            strOutput = strOutput.Replace("%lang", m_strLanguageID);
            return strOutput;
        }
        #endregion
        // Turns a literal backslash-n from the XML into a newline, in addition to the [br] tag.
        strOutput = strOutput.Replace("\\n", "\n");
        return strOutput;
    }

	/// <summary>
	/// Gets the text.
	/// </summary>
	/// <returns>
	/// The text.
	/// </returns>
	/// <param name='strID'>
	/// Requested ID reference.
	/// </param>
	public string getText(string strID)
	{
		return getText(new TextRequest(strID));
	}
}
