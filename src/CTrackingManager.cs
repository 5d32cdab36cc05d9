/*
 * Sends gameplay, menu, sound, shop, social and progress analytics to GameAnalytics through a
 * stateless singleton. Each method builds an event id by wrapping name parts in angle brackets and
 * joining them with colons, as in "<level>:<started>", and attaches one number: usually a global
 * level index, an enum cast to int, or a 0/1 flag. Ratings and unlock states are read from the
 * unlock manager at send time, so the progress snapshot reflects whatever PlayerPrefs holds when
 * it is called.
 */
using System;
using UnityEngine;

// Tracking Singleton Handler
public class CTrackingManager
{
	#region events
	
	// events
	private const string c_tagPack = "[pck]";
	/// <summary>
	/// The tags are placeholders that string.Replace fills with a number in the progress events, so
	/// "pack_[pck]" becomes "pack_4" for pack 4.
	/// </summary>
	private const string c_tagLevel = "[lvl]";
	private const string c_tagProduct = "[prdct]";
	private const string c_eventLevel = "level";
	private const string c_eventStarted = "started";
	private const string c_eventCompleted = "completed";
	private const string c_eventAborted = "aborted";
	private const string c_eventMenu = "menu";
	private const string c_eventEnterPackView = "enter_pack_view";
	private const string c_eventEnterLevelView = "enter_level_view";
	private const string c_eventSelectLevel = "select_level";
	private const string c_eventSound = "sound";
	private const string c_eventOpen = "open";
	private const string c_eventClose = "close";
	private const string c_eventMuteMusic = "mute_music";
	private const string c_eventMuteSFX = "mute_sfx";
	private const string c_eventShop = "shop";
	private const string c_event = "completed";
	private const string c_eventBuyProduct = "buy_product";
	private const string c_eventSocialPost = "social_post";
	private const string c_eventNetwork = "network";
	private const string c_eventProgress = "progress";
	private const string c_eventPackRating = "pack_[pck]";
	private const string c_eventLevelRating = "level_[lvl]";
	private const string c_eventUnlock = "unlock";
	private const string c_eventAction = "action";
	private const string c_eventFold = "fold";
	private const string c_eventUndo = "undo";
	private const string c_eventRedo = "redo";
	private const string c_eventFinish = "finish";

	/// <summary>
	/// Param names are appended as a third id part for an event's extra values, for example
	/// "&lt;level&gt;:&lt;started&gt;:&lt;stars&gt;".
	/// </summary>
	private const string c_paramStars = "stars";
	private const string c_paramKnown = "known";
	private const string c_paramResponse = "response";
	private const string c_paramSocialBonus = "social_bonus";
	private const string c_paramRatingBonus = "rating_bonus";
	private const string c_paramCodeBonus = "code_bonus";
	private const string c_paramProduct = "product_[prdct]";
	private const string c_eventProductSold = "product_sold";
	
	#endregion
	
	#region fields
	
	private CTrackingManager() { }
	
	// singleton
	private static CTrackingManager s_cInstance = null;
	public static CTrackingManager fetch()
	{
		if( s_cInstance == null )
		{
			s_cInstance = new CTrackingManager();
		}
		
		return s_cInstance;
	}
	#endregion
	
	#region funcs
	
	#region ingame
	
	public void sendLevelStartEvent( int iPack, int iLevel, bool bLevelIsKnown )
	{
		// The star count comes from the stored rating, so at level start it is the best result
		// from earlier attempts.
		int iStars = CRatingUtility.star2int( CUnlockManager.fetch().getLevelRating( iPack, iLevel ) );
		// A level counts as known only if this key exists and holds 1; for pack 2, level 3 the key
		// is "PlayedLevel2.3".
		string strPlayedKey = "PlayedLevel" + iPack + "." + iLevel;
		bool bReallyKnown = PlayerPrefs.HasKey( strPlayedKey ) && ( PlayerPrefs.GetInt( strPlayedKey ) == 1 );
			
		// Level X started
		GA.API.Design.NewEvent( "<" + c_eventLevel + ">:<" + c_eventStarted + ">", iPack * 6 + iLevel );
		GA.API.Design.NewEvent( "<" + c_eventLevel + ">:<" + c_eventStarted + ">:<" + c_paramStars + ">", iStars );
		GA.API.Design.NewEvent( "<" + c_eventLevel + ">:<" + c_eventStarted + ">:<" + c_paramKnown + ">", (bReallyKnown ? 1 : 0) );
	}
	
	public void sendLevelCompletedEvent( int iPack, int iLevel, StarRating eFinalRating )
	{		
		// Level X completed - rated 0-3 stars
		int iStars = CRatingUtility.star2int( eFinalRating );
		// The value is the global level index at six levels per pack: pack 2, level 3 gives 15.
		// The start, abort and action events use the same formula.
		GA.API.Design.NewEvent( "<" + c_eventLevel + ">:<" + c_eventCompleted + ">", iPack * 6 + iLevel );
		GA.API.Design.NewEvent( "<" + c_eventLevel + ">:<" + c_eventCompleted + ">:<" + c_paramStars + ">", iStars );
	}

	public void sendLevelAbortedEvent( int iPack, int iLevel )
	{
		// Level X aborted
		GA.API.Design.NewEvent( "<" + c_eventLevel + ">:<" + c_eventAborted + ">", iPack * 6 + iLevel );
	}
	
	public void sendActionFoldEvent( int iPack, int iLevel )
	{
		GA.API.Design.NewEvent( "<" + c_eventAction + ">:<" + c_eventFold + ">", iPack * 6 + iLevel );
	}

	public void sendActionUndoEvent( int iPack, int iLevel )
	{
		GA.API.Design.NewEvent( "<" + c_eventAction + ">:<" + c_eventUndo + ">", iPack * 6 + iLevel );
	}

	public void sendActionRedoEvent( int iPack, int iLevel )
	{
		GA.API.Design.NewEvent( "<" + c_eventAction + ">:<" + c_eventRedo + ">", iPack * 6 + iLevel );
	}

	public void sendActionFinishEvent( int iPack, int iLevel )
	{
		GA.API.Design.NewEvent( "<" + c_eventAction + ">:<" + c_eventFinish + ">", iPack * 6 + iLevel );
	}
	#endregion
	
	#region menu
	
	public void sendMenuEnterEvent()
	{
		// Star Screen entered
		GA.API.Design.NewEvent( "<" + c_eventMenu + ">:<" + c_eventEnterPackView + ">" );
	}

	public void sendMenuLevelScreenEvent( int iPack )
	{
		GA.API.Design.NewEvent( "<" + c_eventMenu + ">:<" + c_eventEnterLevelView + ">", iPack );
	}

	public void sendSelectLevelEvent( CTrackingManager.Screen eCalledFrom )
	{
		// The value is the Screen member's position: PackView 0, PackView_Overview 1, LevelView 2,
		// LevelView_Overview 3, Ingame 4.
		GA.API.Design.NewEvent( "<" + c_eventMenu + ">:<" + c_eventSelectLevel + ">", (int)eCalledFrom );
	}
	#endregion
	
	public void sendSoundMenuEnterEvent( CTrackingManager.Screen eCalledFrom )
	{
		GA.API.Design.NewEvent( "<" + c_eventSound + ">:<" + c_eventOpen + ">", (int)eCalledFrom );
	}

	public void sendSoundMenuCloseEvent( CTrackingManager.Screen eCalledFrom )
	{
		GA.API.Design.NewEvent( "<" + c_eventSound + ">:<" + c_eventClose + ">", (int)eCalledFrom );
	}

	public void sendSoundMusicEvent( bool bMute )
	{
		// The value is inverted relative to the argument: muted sends 0 and unmuted sends 1.
		// sendSoundEffectsEvent follows the same rule.
		GA.API.Design.NewEvent( "<" + c_eventSound + ">:<" + c_eventMuteMusic + ">", (bMute ? 0 : 1) );
	}

	public void sendSoundEffectsEvent( bool bMute )
	{
		GA.API.Design.NewEvent( "<" + c_eventSound + ">:<" + c_eventMuteSFX + ">", (bMute ? 0 : 1) );
	}

	public void sendShopEnterEvent( int iResponseCode )
	{
		GA.API.Design.NewEvent( "<" + c_eventShop + ">:<" + c_eventOpen + ">", iResponseCode );
	}

	public void sendShopCloseEvent()
	{
		GA.API.Design.NewEvent( "<" + c_eventShop + ">:<" + c_eventClose + ">" );
	}

	public void sendShopBuyEvent( CTrackingManager.Product eProduct, int iResponseCode )
	{
		// Two events are sent: the product as its enum position (Product01 0, Product02 1,
		// ProductCombo 2), then the store response code.
		GA.API.Design.NewEvent( "<" + c_eventShop + ">:<" + c_eventBuyProduct + ">", (int)eProduct );
		GA.API.Design.NewEvent( "<" + c_eventShop + ">:<" + c_eventBuyProduct + ">:<" + c_paramResponse + ">", iResponseCode );
	}

	public void sendShopSuccessfulPurchaseEvent( string name, string currency, int price )
	{
		// This is a business event rather than a design event and carries the currency code and an
		// integer price; orderBundle passes the price in cents, or -1 when it could not be parsed.
		GA.API.Business.NewEvent( "<" + c_eventProductSold + ">:<" + name + ">", currency, price );
	}

	public void socialPostEvent( CTrackingManager.SocialNetwork eNetwork, SocialPostResult eResponse )
	{
		// User posted something to a social network (facebook, twitter)
		// param: network social network id (see SocialNetwork)
		// param: response response code (see SocialPostResult, 0 = success)
		GA.API.Design.NewEvent( "<" + c_eventSocialPost + ">:<" + c_eventNetwork + ">", (int)eNetwork );
		// SocialPostResult sends success as 0 and cancelled as 1.
		GA.API.Design.NewEvent( "<" + c_eventSocialPost + ">:<" + c_paramResponse + ">", (int)eResponse );
	}
	
	public void sendUserProgressEvent()
	{
		// Walks 13 packs of six levels each, sending one pack rating and six level ratings per
		// pack, 91 events in all before the bonus and bundle flags.
		for ( int pack = 0; pack < 13; pack++ )
		{
			string strPackRating = c_eventPackRating.Replace( c_tagPack, "" + pack );
			int iPackRating = CRatingUtility.star2int( CUnlockManager.fetch().getPackRating( pack ) );
			GA.API.Design.NewEvent( "<" + c_eventProgress + ">:<" + strPackRating + ">", iPackRating );
			
			for ( int level = 0; level < 6; level++ )
			{
				int globalLevel = pack * 6 + level;
				// Level keys use the global index, so pack 1, level 2 becomes "level_8", while
				// pack keys use the pack number.
				string strLevelRating = c_eventLevelRating.Replace( c_tagLevel, "" + globalLevel );
				int iLevelRating = CRatingUtility.star2int( CUnlockManager.fetch().getLevelRating( pack, level ) );
				GA.API.Design.NewEvent( "<" + c_eventProgress + ">:<" + strLevelRating + ">", iLevelRating );
			}
		}
		
		// social bonus
		GA.API.Design.NewEvent( "<" + c_eventProgress + ">:<" + c_eventUnlock + ">:<" + c_paramSocialBonus + ">", CUnlockManager.fetch().checkSocialBonusStatus() ? 1 : 0 );
		
		// rating bonus
		GA.API.Design.NewEvent( "<" + c_eventProgress + ">:<" + c_eventUnlock + ">:<" + c_paramRatingBonus + ">", CUnlockManager.fetch().checkRatingBonusStatus() ? 1 : 0 );
	
		// bonus code
		GA.API.Design.NewEvent( "<" + c_eventProgress + ">:<" + c_eventUnlock + ">:<" + c_paramCodeBonus + ">", CUnlockManager.fetch().checkBonusCodeStatus() ? 1 : 0 );
		
		// bundles
		for ( int i=1; i<=3; ++i )
		{
			// Bundle ids run from 1 to 3, as in checkBundleOrderStatus, giving "product_1" to
			// "product_3"; each event sends 1 if that bundle is paid, else 0.
			string strProduct = c_paramProduct.Replace( c_tagProduct, "" + i );		
			GA.API.Design.NewEvent( "<" + c_eventProgress + ">:<" + c_eventUnlock + ">:<" + strProduct + ">", CUnlockManager.fetch().checkBundleOrderStatus(i) ? 1 : 0 );
		}
	}
	#endregion
	
	#region enums
	
	/// <summary>
	/// Members are sent as their integer position, so reordering or inserting members changes the
	/// values already recorded for each screen.
	/// </summary>
	public enum Screen
	{
		PackView,
		PackView_Overview,
		LevelView,
		LevelView_Overview,
		Ingame
	}
	
	public enum SocialNetwork
	{
		Facebook,
		Twitter
	}
	
	public enum SocialPostResult
	{
		success,
		cancelled
	}
	
	/// <summary>
	/// orderBundle maps bundle id n to member n−1, so this order must stay aligned with bundles 1,
	/// 2 and 3.
	/// </summary>
	public enum Product
	{
		Product01,
		Product02,
		ProductCombo
	}
	
	#endregion
}
